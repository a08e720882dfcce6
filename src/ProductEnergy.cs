/*
 * Runs a shop entry that refills energy, either free for a limited number of uses or for the
 * configured soft price. Start decides free or paid mode and whether the entry is buyable. After
 * that, each energy change from the Energy singleton re-applies the same lock and interactability
 * rules, and SetProduct redraws the price and value labels. A click completes a free refill at
 * once, or it opens a buy confirmation or the currency shop. OnPurchaseProduct fills energy and
 * charges only in paid mode, then SetHasBoughtProduct counts the use and switches the entry to
 * paid mode.
 */
using Data;
using UnityEngine;
using UnityEngine.UI;

public class UIProductEnergy : UIProduct {
	[Header("Lockable full")]
	[SerializeField]
	private UILockable fullLockable;

	[Header("Price UI")]
	[SerializeField]
	private Text softCurrencyText;

	[SerializeField]
	private Text freeText;

	[SerializeField]
	[Header("Value UI")]
	private Text valueText;

	private bool isFree;

	private bool isBuyable = true;

	protected override void Awake() {
		base.Awake();
		Subscribe();
	}

	protected override void OnDestroy() {
		base.OnDestroy();
		Unsubscribe();
	}

	private void Start() {
		if (MonoSingleton<Energy>.Instance != null) {
			isBuyable = !MonoSingleton<Energy>.Instance.IsFull;
		}
		// A free refill is offered only while the stored free-use count is below the configured
		// limit, and then it is clickable only at zero energy. With a limit of 3, 1 use made and
		// energy 0, the entry is free and clickable; at energy 5 it is free but locked.
		if (Prefs.GetFreeEnergyCount() < DataStorage.Configuration.EnergyFreeCount && MonoSingleton<Energy>.Instance != null) {
			isBuyable = (MonoSingleton<Energy>.Instance.Value == 0);
			isFree = true;
			IsInteractable = isBuyable;
		}
		fullLockable.SetLock(!isBuyable);
		SetProduct();
	}

	protected override void Subscribe() {
		if (MonoSingleton<Energy>.Instance != null) {
			MonoSingleton<Energy>.Instance.onEnergyCountChanged += OnEnergyCountChanged;
		}
	}

	protected override void Unsubscribe() {
		if (MonoSingleton<Energy>.Instance != null) {
			MonoSingleton<Energy>.Instance.onEnergyCountChanged -= OnEnergyCountChanged;
		}
	}

	private void OnEnergyCountChanged(int count) {
		if (isFree) {
			isBuyable = (MonoSingleton<Energy>.Instance.Value == 0);
			IsInteractable = isBuyable;
			fullLockable.SetLock(!isBuyable);
			SetProduct();
		}
		else {
			isBuyable = !MonoSingleton<Energy>.Instance.IsFull;
			IsInteractable = isBuyable;
			fullLockable.SetLock(!isBuyable);
			SetProduct();
		}
	}

	protected override void SetProduct() {
		base.SetProduct();
		if (!isFree) {
			Configuration configuration = DataStorage.Configuration;
			Price energyPrice = configuration.EnergyPrice;
			softCurrencyText.gameObject.SetActive(true);
			freeText.gameObject.SetActive(false);
			softCurrencyText.text = energyPrice.Soft.ToString();
		}
		else {
			softCurrencyText.gameObject.SetActive(false);
			freeText.gameObject.SetActive(true);
		}
		if (MonoSingleton<Energy>.Instance == null) {
			return;
		}
		int maximum = MonoSingleton<Energy>.Instance.Maximum;
		// The value label is hidden when the maximum is zero or negative; otherwise it shows
		// thousands separators, so 1200 reads "1,200" in an English culture.
		valueText.gameObject.SetActive(maximum > 0);
		valueText.text = maximum.ToString("#,##0");
	}

	protected override void SetHasBoughtProduct() {
		base.SetHasBoughtProduct();
		// Runs after every successful purchase, free or paid, so the stored count grows by one
		// each time; leaving free mode makes later clicks on this instance charge the price.
		Prefs.SetFreeEnergyCount(Prefs.GetFreeEnergyCount() + 1);
		isFree = false;
		isBuyable = !MonoSingleton<Energy>.Instance.IsFull;
		SetProduct();
	}

	protected override void OnClicked() {
		if (!IsInteractable) {
			return;
		}
		if (isFree) {
			OnPurchaseProduct(true);
		}
		else {
			Price energyPrice = DataStorage.Configuration.EnergyPrice;
			bool isAffordable = energyPrice.IsAffordable(Prefs.GetSoftCurrency(), Prefs.GetHardCurrency());
			if (isAffordable) {
				UIFormBuyConfirmation form = MonoSingleton<UIManager>.Instance.GetForm<UIFormBuyConfirmation>();
				form.Set(energyPrice.Soft, OnPurchaseProduct);
			}
			else {
				UIFormShopIAP shopForm = MonoSingleton<UIManager>.Instance.GetForm<UIFormShopIAP>();
				shopForm.SetVisibility(true, false);
			}
		}
	}

	/// <summary>
	/// Does not call the base handler, so only energy is refilled here; no currency or consumables
	/// from the content are granted.
	/// </summary>
	protected override void OnPurchaseProduct(bool success) {
		if (success) {
			if (MonoSingleton<Energy>.Instance != null) {
				MonoSingleton<Energy>.Instance.FillEnergy();
			}
			if (isFree) {
				Analytics.LogFreeEnergyPurchase();
			}
			else {
				Price energyPrice = DataStorage.Configuration.EnergyPrice;
				Prefs.RemoveSoftCurrency(energyPrice.Soft);
				Prefs.RemoveHardCurrency(energyPrice.Hard);
				Analytics.LogEnergyPurchase();
			}
			SetHasBoughtProduct();
		}
		if (onTransactionCompleted != null) {
			onTransactionCompleted(success, this);
		}
	}
}
