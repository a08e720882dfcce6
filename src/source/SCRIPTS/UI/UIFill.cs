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
		RectTransform component = GetComponent<RectTransform>();
		component.sizeDelta = size;
		RectTransform component2 = canvas.GetComponent<RectTransform>();
		float num = size.x / size.y;
		float num2 = component2.sizeDelta.x / component2.sizeDelta.y;
		if (num < num2) {
			component.sizeDelta *= component2.sizeDelta.x / size.x;
		}
		else {
			component.sizeDelta *= component2.sizeDelta.y / size.y;
		}
	}
}
