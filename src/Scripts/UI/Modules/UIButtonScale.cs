/*
 * Shrinks the object uniformly to pressDownScale while pressed and restores it on release. Leaving
 * the object while pressed restores its scale, and entering it again shrinks it again. With
 * isEnabled false, all four handlers do nothing.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class UIButtonScale : MonoBehaviour, IPointerDownHandler, IPointerEnterHandler, IPointerUpHandler, IPointerExitHandler
{
    [SerializeField] private float pressDownScale = 0.9f;

    private RectTransform rectTransform;
    private bool isPressed;

    public bool isEnabled = true;

    private void Awake()
    {
        rectTransform = GetComponent<RectTransform>();
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if (!isEnabled) return;

        rectTransform.localScale = new Vector3(pressDownScale, pressDownScale, pressDownScale);
        isPressed = true;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (!isEnabled) return;

        rectTransform.localScale = Vector3.one;
        isPressed = false;
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (!isEnabled) return;

        // isPressed stays set on exit, so entering again before release shrinks the object again.
        if (isPressed)
            rectTransform.localScale = Vector3.one;
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (!isEnabled) return;

        if (isPressed)
            rectTransform.localScale = new Vector3(pressDownScale, pressDownScale, pressDownScale);
    }
}
