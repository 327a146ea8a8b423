using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// The control under the simulated mouse (or picked by KeyBoardSelector): it is shown highlighted,
/// and a confirm (a shot or Enter) clicks it.
/// </summary>
public class MouseConfirm : MonoBehaviour
{
    Selectable target;

    public Selectable GetSelectable()
    {
        return target;
    }

    public void SetSelectable(Selectable selectable)
    {
        if (target == selectable) return;
        PointerEventData eventData = new PointerEventData(EventSystem.current);
        if (target) target.OnPointerExit(eventData);
        target = selectable;
        if (target) target.OnPointerEnter(eventData);
    }

    /// <summary>
    /// Clicks the current control if it is still active and interactable; with keepSelected false
    /// the highlight is dropped afterwards.
    /// </summary>
    public void OnClikc_Confirm(bool keepSelected)
    {
        if (!target || !target.gameObject.activeInHierarchy || !target.interactable) return;
        Selectable clicked = target;
        clicked.GetComponent<IPointerClickHandler>()?.OnPointerClick(new PointerEventData(EventSystem.current) { button = PointerEventData.InputButton.Left });
        if (!keepSelected && target == clicked) SetSelectable(null);
    }
}
