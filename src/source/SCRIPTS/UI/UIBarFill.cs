/*
 * Drives a progress bar whose width is set from outside and which plays a one-shot highlight when
 * it first reaches full width. Setup must run first: it caches the RectTransform, stores the full
 * width, and hides the highlight object and collects its modifiers. SetSizeDelta updates the width
 * and the full flag, and IsFilled then fires the highlight at most once per Setup.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIBarFill : MonoBehaviour {
	[Header("Bling Animation")]
	[SerializeField]
	private GameObject blingObject;

	[SerializeField]
	private Transform barRootObject;

	[SerializeField]
	private UIImageBrightnessModifier brightnessModifier;

	[SerializeField]
	private UIRawImageFitter rawImageFitter;

	private RectTransform rectTransform;

	private bool hasFilled;

	private bool isFilled;

	private UIModifier[] modifiers = new UIModifier[0];

	private float filledWidth = 100f;

	public void Setup(float newFilledWidth) {
		filledWidth = newFilledWidth;
		rectTransform = GetComponent<RectTransform>();
		blingObject.transform.SetParent(base.transform);
		blingObject.SetActive(false);
		modifiers = blingObject.GetComponents<UIModifier>();
		hasFilled = false;
		isFilled = false;
		ResetProgress();
	}

	public void SetSizeDelta(Vector2 size) {
		rectTransform.sizeDelta = size;
		// The fitter receives the fill fraction, so a width of 50 against a full width of 100
		// passes 0.5.
		rawImageFitter.Set(size.x / filledWidth);
		isFilled = (rectTransform.sizeDelta.x >= filledWidth);
	}

	public Vector2 GetSizeDelta() {
		return rectTransform.sizeDelta;
	}

	public bool IsFilled() {
		if (isFilled && !hasFilled) {
			blingObject.SetActive(true);
			blingObject.transform.SetParent(barRootObject);
			for (int i = 0; i < modifiers.Length; i++) {
				modifiers[i].Go();
			}
			brightnessModifier.Go();
			hasFilled = true;
			return true;
		}
		return false;
	}

	public void ResetProgress() {
		brightnessModifier.Reset(false);
	}

	public void StartModifiers() {
		brightnessModifier.Go();
	}
}
