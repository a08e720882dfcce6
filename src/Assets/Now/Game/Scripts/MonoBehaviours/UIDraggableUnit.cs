/*
 * Lets a player drag a unit icon out of a UI bar and reports each drag stage through onDrag.
 * OnBeginDrag records the icon's start position, OnDrag moves the icon with the pointer, and
 * OnEndDrag snaps it back. If the icon travelled far enough, OnEndDrag also spends one of the
 * unit's count and fires Ended. Each callback receives the unit id and the mouse position in
 * main-camera world space. A count of zero greys the image and makes the canvas group
 * non-interactable, which blocks all three drag stages.
 */
using UnityEngine.UI;
using UnityEngine;
using UnityEngine.EventSystems;
using System;

public class UIDraggableUnit : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    public enum EDrag : byte { Started, Moved, Ended }
    
    [SerializeField]
    [PAUnit]
    [Header("Unit")]
    private int _unitId;
    [SerializeField]
    [Header("UI")]
    private Text labelCount;
    [SerializeField]
    private Image image;
    [SerializeField]
    private CanvasGroup group;

    public Action<EDrag, int, Vector2> onDrag;

    [SerializeField]
    [Header("Drag Behaviour")]
    private float dragDistance = 16f;

    private Vector2 originalPosition = Vector2.zero;

    public int UnitId { get { return _unitId; } }

    public int Count { get; private set; }

    void Awake()
    {
        // Every instance starts with a count of three until SetValue is called again.
        SetValue(3);
    }

    public void SetValue(int value)
    {
        labelCount.text = value.ToString();
        if (image != null)
            image.color = (value == 0) ? Color.gray : Color.white;
        if (group != null)
            group.interactable = value != 0;
        Count = value;
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        if (group != null && group.interactable == false)
            return;
        RectTransform tr = GetComponent<RectTransform>();
        originalPosition = tr.position;

        eventData.Use();

        if (onDrag != null)
            onDrag.Invoke(EDrag.Started, _unitId, Camera.main.ScreenToWorldPoint(Input.mousePosition));
    }

    public void OnDrag(PointerEventData eventData)
    {
        if (group != null && group.interactable == false)
            return;
        RectTransform canvas = GetComponentInParent<Canvas>().GetComponent<RectTransform>();
        RectTransform tr = GetComponent<RectTransform>();
        Vector2 delta = eventData.position - eventData.pressPosition;
        Vector3 pos = tr.position;
        // Scales the pointer's pixel offset into canvas world units; e.g. a 1920-wide canvas on a
        // 960-pixel screen at scale 0.01 turns 100 pixels into 2 units.
        pos.x = originalPosition.x + delta.x * (canvas.rect.width / Screen.width) * canvas.localScale.x;
        pos.y = originalPosition.y + delta.y * (canvas.rect.height / Screen.height) * canvas.localScale.y;
        tr.position = pos;

        eventData.Use();

        if (onDrag != null)
            onDrag.Invoke(EDrag.Moved, _unitId, Camera.main.ScreenToWorldPoint(Input.mousePosition));
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        if (group != null && group.interactable == false)
            return;
        RectTransform tr = GetComponent<RectTransform>();
        float distance = ((Vector2)tr.position - originalPosition).magnitude;
        tr.position = originalPosition;

        eventData.Use();

        // The distance was measured before the snap back; a drop counts only if it moved more than
        // dragDistance world units and a listener is set, and then the count drops by one, never
        // below zero.
        if (dragDistance < distance && onDrag != null)
        {
            SetValue(Mathf.Clamp(Count - 1, 0, int.MaxValue));
            onDrag.Invoke(EDrag.Ended, _unitId, Camera.main.ScreenToWorldPoint(Input.mousePosition));
        }
    }
}
