/*
 * Lets a UI handle be dragged with the pointer and reports its index and local position through
 * three UnityEvents: at drag begin, on each drag step and at drag end. The transform that moves
 * and gets reported is the assigned parent if one is set, otherwise this object's own
 * RectTransform.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

public class DraggablePolygonPoint : MonoBehaviour, IBeginDragHandler, IEndDragHandler, IDragHandler
{
    private bool dragging = false;
    /// <summary>
    /// Screen-space gap between the grab point and rect's position, kept for the whole drag so the
    /// handle does not jump to centre itself on the pointer.
    /// </summary>
    private Vector2 pointerOffset;
    
    [SerializeField]
    private int index;
    public UnityEvent<int, Vector3> OnBeginDragEvent;
    public UnityEvent<int, Vector3> OnEndDragEvent;
    public UnityEvent<int, Vector3> OnDragEvent;

    [SerializeField] private RectTransform parent ;
    private RectTransform rect;
    private void Awake()
    {
        rect = parent?parent:(RectTransform)transform;
        

    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        dragging = true;
        pointerOffset = eventData.position - (Vector2)rect.position;
        OnBeginDragEvent.Invoke(index,rect.localPosition);
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (dragging)
        {
            // Moves rect, so with a separate parent the reported position follows the drag.
            rect.position = eventData.position - pointerOffset;
            OnDragEvent.Invoke(index,rect.localPosition);
        }
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        dragging = false;
        pointerOffset = Vector2.zero;
        OnEndDragEvent.Invoke(index,rect.localPosition);
    }
}
