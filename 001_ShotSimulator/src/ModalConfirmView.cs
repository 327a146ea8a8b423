/*
 * Shows a one-button confirmation dialog. Show instantiates the prefab and attaches this
 * component, and the caller fills the public fields before the next frame, since Start reads them
 * once to set the message and wire the button. A click runs onConfirm if it is set and then
 * destroys the dialog unless willDestroyAfterClick was cleared.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ModalConfirmView : MonoBehaviour
{
	public static ModalConfirmView Show()
	{
		GameObject ModalConfirmView_Prefab = Resources.Load<GameObject>("Prefabs/Views/ModalConfirmView");
		return Instantiate(ModalConfirmView_Prefab).AddComponent<ModalConfirmView>();
	}

	public string text;
	public string textKey;
	public object[] textFormatArgs = new object[0];
	public bool willDestroyAfterClick = true;
	public UnityEngine.Events.UnityAction onConfirm;
	public string onConfirmTextKey;

	private void Start()
	{
		// A non-null textKey takes priority over text. The format arguments are assigned before
		// SetTextKey so they are already in place when the key is applied.
		if (textKey != null)
		{
			var textAutoLanguage2 = transform.Find("Frame/Text").gameObject.AddComponent<TextAutoLanguage2>();
			textAutoLanguage2.textFormatArgs = textFormatArgs;
			textAutoLanguage2.SetTextKey(textKey);
		}
		else
		{
			transform.Find("Frame/Text").GetComponent<Text>().text = text;
		}

		Transform BtnConfirm = transform.Find("Frame/BtnConfirm");
		BtnConfirm.GetComponent<Button>().onClick.AddListener(() =>
		{
			if (onConfirm != null) { onConfirm(); }
			if (willDestroyAfterClick)
			{
				Destroy(gameObject);
			}
		});

		if (!string.IsNullOrEmpty(onConfirmTextKey))
		{
			BtnConfirm.GetComponentInChildren<TextAutoLanguage2>().SetTextKey(onConfirmTextKey);
		}
	}
}
