using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Data;

public class UIFormRevive : UIForm
{
	[Header("Text")]
	[SerializeField] Text	textCurrency;
	[SerializeField] Text	textPrice;

	[Header("Buttons")]
	[SerializeField] UIButton buttonPrice;
	[SerializeField] UIButton buttonClose;

	[Header("Timer")]
	[SerializeField] Image	timerFill;

	[Header("Level - Bar")]
	[SerializeField] UILevelProgress	levelProgress;

	Data.Price		currentPrice;
	/// <summary>
	/// Index of the revive price to charge next. It advances on every show and resets only on level
	/// restart, so repeated revives in one level step through the configured tiers.
	/// </summary>
	int				currentPriceTier = 0;

	[SerializeField] float timer = 5.0f;
	private float currentTime = 5.0f;
	protected override void Awake()
	{
		base.Awake();

		// Bind events.
		buttonPrice.onClicked	+= OnButtonPriceClicked;
		buttonClose.onClicked	+= OnButtonClosedClicked;

		Prefs.onSoftCurrencyChanged	+= OnSoftCurrencyChanged;
	}

	protected override void Start()
	{
		base.Start();

		MonoSingleton<LevelController>.Instance.onLevelLoaded += OnLevelLoaded;
		MonoSingleton<LevelController>.Instance.onLevelRestarted+= OnLevelRestarted;
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();

		// Unbind events.
		Prefs.onSoftCurrencyChanged -= OnSoftCurrencyChanged;

		if (MonoSingleton<LevelController>.Instance != null)
		{
			MonoSingleton<LevelController>.Instance.onLevelLoaded -= OnLevelLoaded;
			MonoSingleton<LevelController>.Instance.onLevelRestarted-= OnLevelRestarted;
		}
	}

	#region On Clicked Events
	/// <summary>
	/// Only the soft price decides whether the revive is affordable.
	/// </summary>
	void OnButtonPriceClicked(params object[] objs)
	{
		// Check if enough resources are available.
		if (currentPrice.Soft <= Prefs.GetSoftCurrency())
		{
			// Restart the wave, but then from start up to the beginning of the current wave.
			MonoSingleton<Game>.Instance.RestartFromCurrentWave();

			// Remove cost from player inventory.
			Prefs.RemoveSoftCurrency(currentPrice.Soft);
			Prefs.RemoveHardCurrency(currentPrice.Hard);

			Analytics.LogLevelRevivePrice(currentPrice.Hard);

			// Stop the timer!
			StopCoroutine("DoWaitTime");
		}
		else
		{
			// Show shop form.
			UIFormShopIAP shopForm = MonoSingleton<UIManager>.Instance.GetForm<UIFormShopIAP>();
			shopForm.SetVisibility(true, false);
		}
	}

	void OnButtonClosedClicked(params object[] objs)
	{
		// End game.
		MonoSingleton<Game>.Instance.EndGame(false);

		// Close form.
		SetVisibility(false, false);
	}

	void OnSoftCurrencyChanged(int value)
	{
		textCurrency.text = value.ToString("#,##0");
		// Any soft currency change, such as a purchase in the shop, restarts the countdown from
		// the full timer.
		currentTime = timer;
	}

	void OnLevelLoaded()
	{
		levelProgress.Setup(MonoSingleton<LevelController>.Instance.CurrentLevel, MonoSingleton<LevelController>.Instance.CurrentInfo);
	}

	void OnLevelRestarted()
	{
		// Reset the state of the revive popup so it'll start counting from 0 again.
		currentPriceTier = 0;
	}

	IEnumerator DoWaitTime()
	{
		UIFormShopIAP	iap = MonoSingleton<UIManager>.Instance.GetForm<UIFormShopIAP>();

		// The countdown is frozen while the IAP shop is open. The fill shows the remaining
		// fraction, so with timer 5 and 2 seconds left it reads 0.4.
		while (currentTime > 0.0f)
		{
			if (!iap.IsVisible)
			{
				currentTime -= UnityEngine.Time.deltaTime;
				timerFill.fillAmount = Mathf.Clamp01(currentTime / timer);
			}
			yield return null;
		}

		// End game.
		MonoSingleton<Game>.Instance.EndGame(false);

		// Close form.
		SetVisibility(false, false);

		yield return null;
	}
	#endregion

	#region Public Overrides
	public override void SetVisibility(bool visible, bool immediately = false)
	{
		base.SetVisibility(visible, immediately);

		// We need to be visible of course.
		if (!visible)
		{
			return;
		}

		// StopAllCoroutines keeps only one countdown running when the form is shown again.
		// DoWaitTime is started by name so that StopCoroutine with the same name can end it on a
		// paid revive.
		StopAllCoroutines();

		currentTime = timer;
	
		// Get current price.
		currentPrice = DataStorage.Configuration.GetRevivePrice(currentPriceTier);
		currentPriceTier++;

		// Set Price.
		SetRevivePrice(currentPrice);

		timerFill.fillAmount = Mathf.Clamp01(currentTime / timer);

		// Start waiting for input for at least the timer...
		StartCoroutine("DoWaitTime");
	}
	#endregion

	#region Private Methods
	void SetRevivePrice(Data.Price revivePrice)
	{
		textPrice.text = String.Format("{0}",
			revivePrice.Soft.ToString("#,##0"));

		textCurrency.text = Prefs.GetSoftCurrency().ToString("#,##0");
	}
	#endregion
}
