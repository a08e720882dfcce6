/*
 * Starts the continue text once the driving value reaches 1 and resets it when the value falls to
 * 0; values in between change nothing. The animating check keeps each transition from restarting.
 */
using UnityEngine;

public class UIContinueText : MonoBehaviour {
	[Header("Properties")]
	[SerializeField]
	private UIModifier textModifier;

	public void DoUpdate(float value) {
		if (value >= 1f && !textModifier.IsAnimating) {
			Show();
		}
		else if (value <= 0f && textModifier.IsAnimating) {
			Hide();
		}
	}

	public void Show() {
		textModifier.Go();
	}

	public void Hide() {
		textModifier.Reset(false);
	}
}
