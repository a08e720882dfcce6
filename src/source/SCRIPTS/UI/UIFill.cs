/*
 * Scales an element of a fixed design size so it covers the whole canvas while keeping its aspect
 * ratio.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(RectTransform))]
[RequireComponent(typeof(Image))]
public class UIFill : MonoBehaviour {
	[SerializeField]
	[Header("Canvas")]
	private Canvas canvas;

	[SerializeField]
	[Header("Original")]
	private Vector2 size = Vector2.zero;

	private void Start() {
		Refresh();
	}

	public void Refresh() {
		RectTransform rectTransform = GetComponent<RectTransform>();
		rectTransform.sizeDelta = size;
		RectTransform canvasRect = canvas.GetComponent<RectTransform>();
		// For a 100x100 size on a 200x100 canvas, aspect 1 is below 2, so the element scales by
		// 200/100 to 200x200; it fills the width and overflows the height.
		float aspect = size.x / size.y;
		float canvasAspect = canvasRect.sizeDelta.x / canvasRect.sizeDelta.y;
		if (aspect < canvasAspect) {
			rectTransform.sizeDelta *= canvasRect.sizeDelta.x / size.x;
		}
		else {
			rectTransform.sizeDelta *= canvasRect.sizeDelta.y / size.y;
		}
	}
}
