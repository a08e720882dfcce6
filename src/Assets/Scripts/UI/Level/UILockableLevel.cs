/*
 * Displays a level button as locked, unlocked but unplayed, played, or played with three stars,
 * driven by the level data looked up from world and level ids. The two-argument Set builds a
 * display-only, non-interactive button without lock, glow or notification, while the
 * three-argument Set builds the interactive map button. Unlock plays a coroutine that opens and
 * removes the lock, swaps to the unlocked background, pops in the label and finally turns on the
 * notification glow. Update animates the glow every frame from the flag that SetNotification sets:
 * a sine pulse while it is on, and a shrink to zero followed by deactivation while it is off.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class UILockableLevel : UIButton
{
	[Header("Backgrounds")]
	[SerializeField]
	private Sprite backgroundUnlocked;
	[SerializeField]
	private Sprite backgroundUnlockedPlayed;
	[SerializeField]
	private Sprite backgroundUnlockedStars;
	[Header("Stars")]
	[SerializeField]
	private GameObject[] stars = new GameObject[3];
	[Header("Text Colors")]
	[SerializeField]
	private Color textColorNormal = Color.white;
	[SerializeField]
	private Color textColorGold = Color.white;
	[Header("Locks")]
	[SerializeField]
	private Sprite locked;
	[SerializeField]
	private Sprite unlocked;
	[Header("Animation")]
	[SerializeField]
	private float durationLock = 1f;
	[SerializeField]
	private float durationUnlock = 1f;
	[SerializeField]
	private float durationUnlockWait = 0.5f;
	[SerializeField]
	private float durationRemoveLock = 0.25f;
	/// <summary>
	/// Sampled over 0..1 as a uniform scale. The last frame can pass 1, so DoUnlock snaps the scale
	/// to one afterwards.
	/// </summary>
	[SerializeField]
	private AnimationCurve unlockCurve = new AnimationCurve();
	[Header("Button Animation")]
	[SerializeField]
	private UIButtonScale buttonScale;
	[Header("Glow")]
	[SerializeField]
	private RectTransform glowTransform;
	[SerializeField]
	private float glowSpeed = 1f;
	/// <summary>
	/// Amplitude of the pulse around scale 1. For example, 0.1 gives a target that swings between
	/// 0.9 and 1.1.
	/// </summary>
	[SerializeField]
	private float glowSize = 0.1f;
	[SerializeField]
	private float glowRemoveSpeed = 1f;
	[Header("Notification")]
	[SerializeField]
	private GameObject notificationObj;
	[Header("References")]
	[SerializeField]
	private Image background;
	[SerializeField]
	private GameObject backgroundGray;
	[SerializeField]
	private Image frameBackground;
	[SerializeField]
	private Text labelUp;
	[SerializeField]
	private Text labelCenter;
	[SerializeField]
	private Image lockImage;

	/// <summary>
	/// Written only by SetNotification. It is true only when the notification is visible and glow
	/// was requested.
	/// </summary>
	private bool isGlowAnimating;
	private float glowTime;

	/// <summary>
	/// Set true by Unlock and cleared at the end of DoUnlock.
	/// </summary>
	public bool IsAnimating { get; private set; }

	private void Update()
	{
		if (glowTransform == null)
		{ return; }

		// Captured before branching. Only the shrink branch uses it.
		var currentScale = glowTransform.localScale;

		if (isGlowAnimating)
		{
			if (!glowTransform.gameObject.activeSelf)
			{
				glowTransform.gameObject.SetActive(true);
			}

			// glowTime is a sine phase in radians advancing at glowSpeed per second, so one pulse
			// lasts 2π / glowSpeed seconds, about 6.3 s at speed 1.
			glowTime += Time.deltaTime * glowSpeed;

			var size = 1f + Mathf.Sin(glowTime) * glowSize;
			var target = new Vector3(size, size, size);
			// Easing toward the target with factor deltaTime * 10 makes the glow grow smoothly
			// from its current scale. This covers the case where it starts at zero after a
			// non-forced SetNotification.
			glowTransform.localScale = Vector3.Lerp(glowTransform.localScale, target, Time.deltaTime * 10f);
		}
		else
		{
			if (glowTransform.gameObject.activeSelf)
			{
				// Shrinks uniformly from the x component at glowRemoveSpeed units per second,
				// clamped at 0. From scale 1 at speed 1 this takes one second.
				var scale = Mathf.Clamp(currentScale.x - Time.deltaTime * glowRemoveSpeed, 0f, float.MaxValue);

				currentScale.x = currentScale.y = currentScale.z = scale;
				glowTransform.localScale = currentScale;

				// The exact comparison works because the clamp returns exactly 0 once the scale
				// would go negative.
				if (scale == 0f)
				{
					glowTransform.gameObject.SetActive(false);
				}
			}
		}
	}

	#region Set
	/// <summary>
	/// Display-only variant: the button is made non-interactive and its scale effect is disabled.
	/// </summary>
	public void Set(int worldId, int levelId)
	{
		interactable = false;

		// World information
		var world = DataStorage.Worlds.Get(worldId);
		// levelId is an index into the world. The label below shows GetAbsoluteLevelNumber instead
		// of this index.
		var level = world.GetAt(levelId);

		// Stars
		var starCount = Mathf.Clamp(level.Stars, 0, 3);

		// Stars follow the clamped count. The powder frame after this is shown only when the level
		// has exactly four objectives and the one at index 3 has been collected.
		for (int i = 0; i < stars.Length; i++)
		{ stars[i].SetActive(i < starCount); }

		// Powder
		frameBackground.gameObject.SetActive(level.ObjectiveInfo.Length == 4 && Prefs.GetObjectiveCollected(level.WorldId, level.Id, 3));

		// Label
		SetLabel(level.GetAbsoluteLevelNumber().ToString(), true, level.IsUnlocked, starCount == 3 ? textColorGold : textColorNormal);

		// Background
		SetBackground(level.IsUnlocked, true, starCount);

		// Lock
		if (lockImage != null)
		{
			lockImage.gameObject.SetActive(false);
		}

		// Glow
		if (glowTransform != null)
		{ glowTransform.gameObject.SetActive(false); }

		// Hides the notification without forcing the glow scale. The glow object itself was
		// already deactivated above.
		SetNotification(false, false, true);

		// Scale
		buttonScale.isEnabled = false;
	}

	/// <summary>
	/// Interactive variant: isPlayed chooses between the top and center label and between the
	/// played and unplayed backgrounds.
	/// </summary>
	public void Set(int worldId, int levelId, bool isPlayed)
	{
		SetParameters(worldId, levelId);

		// Resets local z to 0 while keeping x and y.
		var rt = GetComponent<RectTransform>();
		var pos = rt.localPosition;
		pos.z = 0f;
		rt.localPosition = pos;

		// World information
		var world = DataStorage.Worlds.Get(worldId);
		// The label shows level.Id + 1, so Id 0 reads "1". It turns gold only at three stars.
		var level = world.GetAt(levelId);

		// Stars
		var starCount = Mathf.Clamp(level.Stars, 0, 3);

		for (int i = 0; i < stars.Length; i++)
		{ stars[i].SetActive(i < starCount); }

		// Powder
		frameBackground.gameObject.SetActive(level.ObjectiveInfo.Length == 4 && Prefs.GetObjectiveCollected(level.WorldId, level.Id, 3));

		// Label
		SetLabel((level.Id + 1).ToString(), isPlayed, level.IsUnlocked, starCount == 3 ? textColorGold : textColorNormal);

		// Background
		SetBackground(level.IsUnlocked, isPlayed, starCount);

		// Lock
		if (lockImage != null)
		{
			// Resets the lock to the closed sprite in case an earlier DoUnlock swapped it. The
			// coroutines are stopped next so a running unlock cannot overwrite this state.
			lockImage.sprite = locked;
			lockImage.gameObject.SetActive(!level.IsUnlocked);
		}

		// Stop all
		StopAllCoroutines();

		// Notification
		SetNotification(level.IsUnlocked && !isPlayed, true, true);

		// Scale
		buttonScale.isEnabled = level.IsUnlocked;
	}
	#endregion Set

	#region Notification
	/// <summary>
	/// visible toggles the notification object, and the glow animates only when visible and
	/// includeGlow are both true. isForced with includeGlow snaps the glow scale to 1 or 0 instead
	/// of letting Update ease it. Without a notification object, nothing changes.
	/// </summary>
	public void SetNotification(bool visible, bool includeGlow, bool isForced)
	{
		if (notificationObj == null)
		{ return; }

		notificationObj.SetActive(visible);
		isGlowAnimating = visible && includeGlow;
		// Restarting the phase at 0 makes the pulse start from scale 1, since sin(0) = 0.
		glowTime = 0f;

		if (isForced && includeGlow && glowTransform != null)
		{
			if (visible)
			{
				glowTransform.localScale = Vector3.one;
			}
			else
			{
				glowTransform.localScale = Vector3.zero;
			}
		}
	}
	#endregion Notification

	/// <summary>
	/// Shows the locked look while keeping the current label text. Both labels are hidden because
	/// isEnabled is false, and the glow is forced to zero scale.
	/// </summary>
	public void SetTemporaryLock()
	{
		SetLabel(labelUp.text, false, false, textColorNormal);
		SetBackground(false, false, 0);
		lockImage.sprite = locked;
		lockImage.gameObject.SetActive(true);
		SetNotification(false, true, true);
	}

	#region Background & Color
	/// <summary>
	/// A locked button shows only the gray object and leaves the sprite untouched. An unlocked
	/// button uses backgroundUnlocked when unplayed, and otherwise backgroundUnlockedStars at three
	/// stars or backgroundUnlockedPlayed below that.
	/// </summary>
	void SetBackground(bool isUnlocked, bool hasPlayed, int starCount)
	{
		if (isUnlocked)
		{
			if (hasPlayed)
			{
				background.sprite = starCount == 3 ? backgroundUnlockedStars : backgroundUnlockedPlayed;
			}
			else
			{
				background.sprite = backgroundUnlocked;
			}
		}

		background.gameObject.SetActive(isUnlocked);
		backgroundGray.gameObject.SetActive(!isUnlocked);
	}

	/// <summary>
	/// At most one label is active: the top one when hasStars is set, the center one otherwise, and
	/// neither when disabled. Both labels always receive the same text and color, so DoUnlock can
	/// later activate the center label with the right content.
	/// </summary>
	void SetLabel(string text, bool hasStars, bool isEnabled, Color color)
	{
		labelCenter.gameObject.SetActive(isEnabled && !hasStars);
		labelUp.gameObject.SetActive(isEnabled && hasStars);
		labelCenter.text = labelUp.text = text;
		labelCenter.color = labelUp.color = color;
	}
	#endregion Background & Color

	#region Unlock
	/// <summary>
	/// Starting by name lets StopAllCoroutines in Set halt the sequence.
	/// </summary>
	public void Unlock()
	{
		IsAnimating = true;
		StartCoroutine("DoUnlock");
	}

	IEnumerator DoUnlock()
	{
		yield return new WaitForSeconds(durationLock);
		lockImage.sprite = unlocked;

		var time = 0f;
		// mult is the reciprocal of the duration, so with durationUnlock = 1 the time reaches 1
		// after about one second.
		var mult = 1f / durationUnlock;
		var rt = lockImage.GetComponent<RectTransform>();

		while (time < 1f)
		{
			time += Time.deltaTime * mult;

			var s = unlockCurve.Evaluate(time);
			rt.localScale = new Vector3(s, s, s);

			yield return null;
		}

		rt.localScale = Vector3.one;

		yield return new WaitForSeconds(durationUnlockWait);

		time = 0f;
		mult = 1f / durationRemoveLock;

		while (time < 1f)
		{
			time += Time.deltaTime * mult;

			// Linear shrink from 1 toward 0. The final frame can go slightly negative before the
			// loop exits.
			var s = 1f - time;
			rt.localScale = new Vector3(s, s, s);

			yield return null;
		}

		lockImage.gameObject.SetActive(false);
		// Scale is restored after hiding so the lock appears at normal size the next time it is
		// shown.
		rt.localScale = Vector3.one;

		// Switches to the unlocked, unplayed background.
		SetBackground(true, false, 0);

		// The center label already holds the text from Set, because SetLabel writes both labels.
		// It pops in from zero scale.
		labelCenter.gameObject.SetActive(true);
		rt = labelCenter.GetComponent<RectTransform>();
		rt.localScale = Vector3.zero;

		time = 0f;
		mult = 1f / durationUnlock;

		while (time < 1f)
		{
			time += Time.deltaTime * mult;

			var s = unlockCurve.Evaluate(time);
			rt.localScale = new Vector3(s, s, s);

			yield return null;
		}

		rt.localScale = Vector3.one;

		// Not forced, so Update grows the glow from its current scale.
		SetNotification(true, true, false);
		IsAnimating = false;

		yield return null;
	}
	#endregion Unlock
}
