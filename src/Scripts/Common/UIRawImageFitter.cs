/*
 * Sizes this RawImage's RectTransform to an assigned RectTransform's sizeDelta, optionally keeping
 * its own height, and narrows its UV rect by a fraction. Awake caches the starting uvRect, and Set
 * always scales from that copy, so repeated calls don't compound.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// UV Rect Fit
/// </summary>
[RequireComponent(typeof(RawImage))]
public class UIRawImageFitter : MonoBehaviour
{		
	[HeaderAttribute("To resize after")]
	[SerializeField]
	private RectTransform 	rectTransformParent;
    private RawImage image;
    private RectTransform rectTransform;

	[SerializeField]
	private bool includeHeight = true;
	
	private Rect uvRect;
	
    void Awake()
    {                
        image = GetComponent<RawImage>();
        uvRect = image.uvRect;
        rectTransform = GetComponent<RectTransform>();
    }
	
    public void Set(float normalizedValue)
    {
        // These checks let Set work when it is called before Awake has run.
        if (rectTransform == null)
        {
            rectTransform = GetComponent<RectTransform>();
        }

        if (image == null)
        {
            image = GetComponent<RawImage>();
            uvRect = image.uvRect;
        }

        Vector2 sizeDelta = rectTransformParent.sizeDelta;

        if (!includeHeight)
        {
            sizeDelta.y = rectTransform.sizeDelta.y;
        }

        rectTransform.sizeDelta = sizeDelta;

        Rect rect = new Rect(uvRect);
        // Only the width changes, from the same x: width 1 and value 0.25 show the leftmost
        // quarter.
        rect.width *= normalizedValue;
        image.uvRect = rect;
    }
}
