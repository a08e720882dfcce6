/*
 * A ContentSizeFitter that copies its fitted width into a LayoutElement's min and preferred width,
 * so a parent layout sees that width. The copy runs on every rect dimension change, but only when
 * sizeDelta differs from the value last copied.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIContentSizeFitter : ContentSizeFitter
{
	[SerializeField] private LayoutElement element;

	private Vector2 previousSizeDelta = Vector2.zero;

    protected override void OnRectTransformDimensionsChange()
	{
        base.OnRectTransformDimensionsChange();

		if(element == null)
			return;
			
		var rt = GetComponent<RectTransform>();

		var sizeDelta = rt.sizeDelta;

		// A change in height alone also passes this check and rewrites the same width.
		if(!Mathf.Approximately(sizeDelta.x, previousSizeDelta.x) ||
			!Mathf.Approximately(sizeDelta.y, previousSizeDelta.y))
		{
			element.minWidth = sizeDelta.x;
			element.preferredWidth = sizeDelta.x;
            
			previousSizeDelta = sizeDelta;
		}
	}
}
