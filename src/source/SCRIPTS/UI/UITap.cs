/*
 * Places a tap hint beside an objective on a claim-reward screen. SetObjective positions the hint
 * on the given objective without showing it. While the hint is hidden, Update counts scaled time;
 * past maxInvisibleTime it moves to the first unlocked objective and shows itself. Claiming the
 * targeted objective removes that subscription, plays the hide modifiers and lets the hidden timer
 * run again.
 */
using UnityEngine;

public class UITap : MonoBehaviour {
	[SerializeField]
	[Header("Modifiers")]
	private UIModifier[] showModifiers;

	[SerializeField]
	private UIModifier[] hideModifiers;

	[SerializeField]
	private UIPingPongModifier movementModifier;

	[SerializeField]
	[Header("Offset")]
	private Vector2 offset;

	[SerializeField]
	[Header("Invisible time")]
	private float maxInvisibleTime;

	private float invisibleTime;

	private UISubClaimReward uiSubClaim;

	private bool isVisible;

	private void Update() {
		if (isVisible || uiSubClaim == null) {
			return;
		}
		// Scaling by GameTime.TimeScale makes the timer slow down or pause together with game
		// time.
		invisibleTime += Time.deltaTime * GameTime.TimeScale;
		if (invisibleTime > maxInvisibleTime) {
			UIObjectiveClaim[] objectives = uiSubClaim.Objectives;
			for (int i = 0; i < objectives.Length; i++) {
				UIObjectiveClaim uIObjectiveClaim = objectives[i];
				if (uIObjectiveClaim.CurrentState == UIObjectiveClaim.EState.Unlocked) {
					SetTarget(uIObjectiveClaim, true);
					break;
				}
			}
		}
	}

	public void SetObjective(UISubClaimReward subClaim, UIObjectiveClaim collected) {
		uiSubClaim = subClaim;
		SetTarget(collected, false);
	}

	private void SetTarget(UIObjectiveClaim collected, bool showInstant = false) {
		collected.onClaimed += OnClaimed;
		RectTransform component = collected.GetComponent<RectTransform>();
		// The hint's x comes from the target's width, not its position, while y comes from its
		// anchored y; the offset is then added.
		base.GetComponent<RectTransform>().position = new Vector3(component.sizeDelta.x, component.anchoredPosition.y, component.position.z) + (Vector3)offset;
		// The ping-pong motion runs between a point 10 units below the new position and the
		// position itself.
		movementModifier.SetFromAndTo(new Vector2(base.transform.position.x, base.transform.position.y - 10f), base.transform.position);
		for (int i = 0; i < showModifiers.Length; i++) {
			showModifiers[i].Reset(false);
		}
		if (!isVisible && showInstant) {
			Show();
		}
	}

	public void Show() {
		for (int i = 0; i < showModifiers.Length; i++) {
			showModifiers[i].Go();
		}
		isVisible = true;
		invisibleTime = 0f;
	}

	private void OnClaimed(UIObjectiveClaim ui, Data.Objective objective) {
		ui.onClaimed -= OnClaimed;
		for (int i = 0; i < showModifiers.Length; i++) {
			showModifiers[i].Reset(false);
		}
		for (int j = 0; j < hideModifiers.Length; j++) {
			hideModifiers[j].Go();
		}
		isVisible = false;
	}
}
