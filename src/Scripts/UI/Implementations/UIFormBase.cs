/*
 * Shows the top bar's soft-currency and energy counters, keeps them in step with Prefs and Energy
 * events, and slides the bar in and out vertically. Start sets the shown values and subscribes to
 * change events, and OnDestroy removes those subscriptions. A currency change runs the
 * DoSetSoftCurrency coroutine, which counts the number up or down and plays coin clips when
 * currency is spent. Show and Hide only set the animation state, Update moves it forward each
 * frame, and the form is hidden once a hide reaches its end. A separate reposition form is shown,
 * hidden and input-toggled together with this one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UIFormBase : UIForm
{
	// Buttons
	[SerializeField][Header("Buttons")]
	UIButtonBehaviour currencyButton = null;

	[SerializeField]
	UIButtonBehaviour energyButton = null;

	// Reposition
	[Header("Reposition")]
	[SerializeField]
	UIForm repositionForm = null;

	[SerializeField]
	RectTransform repositionRect = null;

	// Currency
	[SerializeField][Header("Currency")]
	float currencySpeed = 1.0f;

	[SerializeField]
	UIModifierClip[] currencyClips = new UIModifierClip[0];

	[SerializeField]
	Text currencySoftText = null;

	[SerializeField]
	RectTransform currencyCoinTransform = null;

	// Currency - Audio
	[SerializeField][Header("Currency - Audio")]
	AudioController currencyAudioController = null;

	[SerializeField]
	int coinPerGoldUsed = 100;

	// Energy
	[SerializeField]
	string energyFullKey = string.Empty;

	[SerializeField][Header("Energy")]
	Text energyAmountText = null;

	[SerializeField]
	UILocalizedText energyTimeText = null;

	[SerializeField]
	Image energyImage = null;

	[SerializeField]
	UIModifier[] energyAmountModifiers = new UIModifier[0];

	// Energy - Audio
	[SerializeField][Header("Energy - Audio")]
	EAudioClip audioClipRefill = EAudioClip.EnergyPickup;

	[SerializeField]
	EAudioClip audioClipUsage = EAudioClip.EnergyUsage;

	// Animation
	[SerializeField][Header("Animation (Visibility)")]
	AnimationCurve visibilityAnimationCurve = new AnimationCurve();

	[SerializeField]
	float visibilityAnimationDuration = 1.0f;
	[SerializeField]
	float visibilityYOffset;

	/// <summary>
	/// Direction of the slide: true moves visibilityTime toward 0 (shown), false moves it toward 1
	/// (hidden).
	/// </summary>
	bool isAnimatingVisible = true;

	// Auxiliary
	int currentSoftValue;
	int currentEnergyValue;

	bool isVisibilityAnimating;
	/// <summary>
	/// Progress from 0 to 1 that is fed to visibilityAnimationCurve; visibilityDelay counts down in
	/// scaled seconds before this progress starts moving.
	/// </summary>
	float visibilityTime;
	float visibilityDelay;

	// Initialize
	protected override void Start()
	{
		// Set starting values for currencies
		SetCurrency(Prefs.GetSoftCurrency(), Prefs.GetHardCurrency(), false);

		// Energy is subscribed only if its instance exists at this point; OnDestroy unsubscribes
		// under the same check.
		if(Energy.Instance != null)
		{
			Energy.Instance.onEnergyCountChanged += OnEnergyCountChanged;
			currentEnergyValue = Energy.Instance.Value;
			energyAmountText.text = currentEnergyValue.ToString();
		}

		if(repositionRect != null)
		{
			// The energy button is moved under repositionRect; SetParent keeps world scale by
			// default, so local scale is reset to 1 afterwards.
			RectTransform energyRect = energyButton.GetComponent<RectTransform>();
			energyRect.SetParent(repositionRect);
			energyRect.localScale = Vector3.one;
		}

		// Auto events which need to be handled manually
		currencyButton.onClicked += OnCurrencyButtonClicked;
		energyButton.onClicked += OnEnergyButtonClicked;

		Prefs.onSoftCurrencyChanged += OnSoftCurrencyChanged;
		Prefs.onHardCurrencyChanged += OnHardCurrencyChanged;

		base.Start();
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();

		Prefs.onSoftCurrencyChanged -= OnSoftCurrencyChanged;
		Prefs.onHardCurrencyChanged -= OnHardCurrencyChanged;

		if(Energy.Instance != null)
		{
			Energy.Instance.onEnergyCountChanged -= OnEnergyCountChanged;
		}
	}

	void Update()
	{
		// Animation
		float deltaTime = 0.0f;

		if(isVisibilityAnimating)
		{
			// Delta
			deltaTime = Time.deltaTime * GameTime.TimeScale;

			// Delay
			visibilityDelay -= deltaTime;
			// While the delay lasts the method returns early, which also skips the energy timer
			// text for that frame.
			if(visibilityDelay > 0.0f)
			{
				return;
			}

			// Delta normalized
			deltaTime *= 1.0f / visibilityAnimationDuration;

			// Clamp to make sure we clamp between 0 and 1
			if(isAnimatingVisible)
			{
				// Progress is scaled by 1/duration: with a 0.5 s duration and a 0.016 s frame,
				// each step is 0.032, so a full slide takes about 31 frames. A show ends when
				// progress reaches exactly 0.
				visibilityTime = Mathf.Clamp01(visibilityTime - deltaTime);
				isVisibilityAnimating = !(visibilityTime == 0.0f);
			}
			else
			{
				visibilityTime = Mathf.Clamp01(visibilityTime + deltaTime);
				// A hide ends when progress reaches exactly 1, and the form is then switched off
				// through SetVisibility.
				isVisibilityAnimating = !(visibilityTime == 1.0f);

				if(!isVisibilityAnimating)
				{
					// Close form after animation
					SetVisibility(false);
				}
			}

			// Animate
			float a = visibilityAnimationCurve.Evaluate(visibilityTime); 
			RectTransform rect = GetComponent<RectTransform>();
			rect.anchoredPosition = new Vector2(0.0f, a * visibilityYOffset);
		}

		// Energy time
		if(energyButton != null && energyButton.gameObject.activeSelf && Energy.Instance != null)
		{
			// Runs only while the energy button is active; when energy is full it shows the
			// full-text key, otherwise the remaining time formatted by DateTimeHelper.
			if(Energy.Instance.IsFull)
			{
				// Full
				energyTimeText.Set(energyFullKey);
			}
			else
			{
				// Text
				int time = Energy.Instance.TimeLeft;
				energyTimeText.SetText(DateTimeHelper.Format(time, ':', false, true, true));
			}
		}
	}

	/// <summary>
	/// Makes the form visible and starts the slide toward 0 from the current progress after delay;
	/// immediate skips the slide and snaps to anchored position zero.
	/// </summary>
	public void Show(float delay = 0.0f, bool immediate = false)
	{
		SetVisibility(true);

		isVisibilityAnimating = !immediate;
		isAnimatingVisible = true;
		visibilityDelay = delay;

		if(immediate)
		{
			RectTransform rect = GetComponent<RectTransform>();
			rect.anchoredPosition = Vector2.zero;

			// Animation
			visibilityTime = 0.0f;
			isVisibilityAnimating = false;
		}
	}

	/// <summary>
	/// Starts the slide toward 1, and Update hides the form at the end; immediate hides at once.
	/// Unlike Show, visibility is only switched off when the slide ends.
	/// </summary>
	public void Hide(float delay = 0.0f, bool immediate = false)
	{
		isVisibilityAnimating = true;
		isAnimatingVisible = false;
		visibilityDelay = delay;

		if(immediate)
		{
			// Animation
			visibilityTime = 1.0f;
			isVisibilityAnimating = false;

			SetVisibility(false);
		}
	}

	/// <summary>
	/// Input state is forwarded to repositionForm, so both forms accept or block input together.
	/// </summary>
	public override void SetInputEnabled(bool enabled, bool disableButtonFade = false)
	{
		base.SetInputEnabled(enabled, disableButtonFade);

		if(repositionForm != null)
		{
			repositionForm.SetInputEnabled(enabled, disableButtonFade);
		}
	}

	public void EnableEnergyButton(bool enable)
	{
		if(energyButton != null)
		{
			energyButton.gameObject.SetActive(enable);
		}

		// Turning the button off also resets the energy amount modifiers.
		if(!enable)
		{
			// Reset
			for(int i = 0; i < energyAmountModifiers.Length; i++)
			{
				energyAmountModifiers[i].Reset(false);
			}
		}
	}

	public void EnableIAPButton(bool enable)
	{
		if(currencyButton != null)
		{
			currencyButton.gameObject.SetActive(enable);
		}
	}

	// Currency - Set
	public void SetCurrency(int softValue, int hardValue, bool isAnimated = true)
	{
		// Stopping by name cancels a running count so that only one count runs at a time; this
		// works because the coroutine is also started by name. A coroutine cannot start on an
		// inactive object, so in that case the value is set directly. "#,##0" adds group
		// separators, e.g. 12345 becomes 12,345 in an English culture.
		StopCoroutine("DoSetSoftCurrency");

		if(isAnimated && gameObject.activeSelf)
		{
			StartCoroutine("DoSetSoftCurrency", softValue);
		}
		else
		{
			currentSoftValue = softValue;
			currencySoftText.text = currentSoftValue.ToString("#,##0");
		}
	}

	public Vector2 GetCoinTarget()
	{
		// The world position is returned as a Vector2, which drops z.
		return currencyCoinTransform.position;
	}

	public RectTransform GetEnergyTarget()
	{
		return energyImage.transform as RectTransform;
	}

	public RectTransform GetRepositionTransform()
	{
		return repositionRect;
	}

	/// <summary>
	/// True if any energy modifier is still animating; false for an empty array.
	/// </summary>
	public bool IsEnergyIsAnimating()
	{
		for(int i = 0; i < energyAmountModifiers.Length; i++)
		{
			if(energyAmountModifiers[i].IsAnimating)
			{
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Counts from the shown value to value over 1/currencySpeed seconds. Each step is written back
	/// to currentSoftValue, so a restarted count begins where the display currently is.
	/// </summary>
	IEnumerator DoSetSoftCurrency(int value)
	{
		float time = 0.0f;
		int current = currentSoftValue;

		bool useCoinAnimation = (currentSoftValue > value);
		// Coin clips play only when spending. Example: going from 1000 to 750 with coinPerGoldUsed
		// 100 gives ceil(2.5) = 3 coins, capped at the clip count, spaced 1/3 apart on the 0 to 1
		// timeline.
		int coinUsageCount = Mathf.Clamp(Mathf.CeilToInt((float)(currentSoftValue - value) / coinPerGoldUsed), 0, currencyClips.Length);
		float coinTimeInterval = 1.0f / coinUsageCount;
		int coinIndex = 0;

		if(currentSoftValue != value)
		{
			// The sound plays only when the value changes, and it is stopped after the loop.
			currencyAudioController.Play();
		}

		while(time < 1.0f)
		{
			time += Time.deltaTime * currencySpeed;
			time = Mathf.Clamp01(time);

			// Do coin animation?
			if(useCoinAnimation)
			{
				// We start at index 1, since the first coin is already shown
				int index = 1 + Mathf.RoundToInt(time / coinTimeInterval);
				// index starts at 1, so the first coin plays on the first frame; coinIndex grows
				// by at most one per frame and never goes past coinUsageCount.
				if(coinIndex < index && index <= coinUsageCount)
				{
					coinIndex++;

					UIModifierClip clip = GetNextCoinClip();
					if(clip != null)
					{
						clip.Play();
					}
				}
			}

			int temp = currentSoftValue = Mathf.RoundToInt(Mathf.Lerp(current, value, time));
			currencySoftText.text = temp.ToString("#,##0");

			// Next frame
			yield return null;
		}

		currencyAudioController.Stop();
	}

	/// <summary>
	/// Returns the first clip whose GameObject is inactive, or null when all are active, in which
	/// case no coin plays.
	/// </summary>
	UIModifierClip GetNextCoinClip()
	{
		for(int i = 0; i < currencyClips.Length; i++)
		{
			UIModifierClip item = currencyClips[i];
			if(!item.gameObject.activeSelf)
			{
				return item;
			}
		}

		return null;
	}

	/// <summary>
	/// Clicks during the slide are ignored, and the shop form is opened only if it is not already
	/// visible; the energy button follows the same rule.
	/// </summary>
	void OnCurrencyButtonClicked(params object[] objs)
	{
		// Ignore input while animating
		if(isVisibilityAnimating)
		{
			return;
		}

		// Open IAP shop
		var form = UIManager.Instance.GetForm<UIFormShopIAP>();
		if(!form.IsVisible)
		{
			form.SetVisibility(true);
		}
	}

	void OnEnergyButtonClicked(params object[] objs)
	{
		// Ignore input while animating
		if(isVisibilityAnimating)
		{
			return;
		}

		// Open energy shop
		var form = UIManager.Instance.GetForm<UIFormShopEnergy>();
		if(!form.IsVisible)
		{
			form.SetVisibility(true);
		}
	}

	/// <summary>
	/// The amount modifiers restart only when the button is active in the hierarchy. The sound
	/// compares the new value with the previous one: usage for a drop, refill for a rise, nothing
	/// for an equal value. For this reason currentEnergyValue must be updated after the comparison.
	/// </summary>
	void OnEnergyCountChanged(int value)
	{
		if(energyButton.gameObject.activeInHierarchy)
		{
			// Animation
			for(int i = 0; i < energyAmountModifiers.Length; i++)
			{
				energyAmountModifiers[i].Reset(false);
				energyAmountModifiers[i].Go(false);
			}
		}

		energyAmountText.text = value.ToString();

		// Audio
		if(UIAudioController.Instance != null)
		{
			if(value < currentEnergyValue)
			{
				UIAudioController.Instance.PlaySfx(audioClipUsage);
			}
			else if(value > currentEnergyValue)
			{
				UIAudioController.Instance.PlaySfx(audioClipRefill);
			}
		}

		// Remember
		currentEnergyValue = value;
	}

	void OnSoftCurrencyChanged(int value)
	{
		// Both currency handlers re-read the other amount from Prefs and animate the change.
		SetCurrency(value, Prefs.GetHardCurrency(), true);
	}

	void OnHardCurrencyChanged(int value)
	{
		SetCurrency(Prefs.GetSoftCurrency(), value, true);
	}

	// EVENT //
	protected override void OnAnimationCompleted(bool visible)
	{
		base.OnAnimationCompleted(visible);

		// When this form finishes hiding, the reposition form is hidden immediately as well.
		if(!visible && repositionForm != null)
		{
			repositionForm.SetVisibility(visible, true);
		}
	}

	public override void SetVisibility(bool visible, bool immediately = false)
	{
		base.SetVisibility(visible, immediately);

		// Showing refreshes the counter from Prefs with animation and shows the reposition form
		// immediately; hiding resets the energy modifiers.
		if(visible)
		{
			SetCurrency(Prefs.GetSoftCurrency(), Prefs.GetHardCurrency(), true);

			// Set position similar to reposition form
			if(repositionForm != null)
			{
				repositionForm.SetVisibility(visible, true);
			}
		}
		else
		{
			// Reset
			for(int i = 0; i < energyAmountModifiers.Length; i++)
			{
				energyAmountModifiers[i].Reset(false);
			}
		}
	}
}
