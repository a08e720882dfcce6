/*
 * Base class for shop entries. It wires the Button's click to OnClicked and listens for language
 * updates, and it leaves SetProduct and the other hooks empty for subclasses. On success,
 * OnPurchaseProduct grants the content's currencies, energy and consumables. Every outcome,
 * successful or not, is reported through onTransactionCompleted.
 */
using Data;
using System;
using UnityEngine;
using UnityEngine.UI;

public class UIProduct : MonoBehaviour {
	[Header("Button")]
	[SerializeField]
	protected Button button;

	protected ProductContent _content;

	public Action onClicked;

	public Action<bool, UIProduct> onTransactionCompleted;

	public Action<bool, UIProduct> onAvailabilityChanged;

	[Header("Audio")]
	[SerializeField]
	private EAudioClip buySound = EAudioClip.IAPGoldPurchase;

	public ProductContent Content {
		get {
			return _content;
		}
	}

	/// <summary>
	/// Backed by the Button's own flag, so setting it also changes how the Button looks and whether
	/// it fires onClick.
	/// </summary>
	protected bool IsInteractable {
		get {
			return button.interactable;
		}
		set {
			button.interactable = value;
		}
	}

	protected virtual void Awake() {
		Localization.AddListener(OnLanguageUpdate);
		button.onClick.AddListener(OnClicked);
	}

	protected virtual void OnDestroy() {
		Localization.RemoveListener(OnLanguageUpdate);
		button.onClick.RemoveListener(OnClicked);
	}

	protected virtual void Subscribe() {
	}

	protected virtual void Unsubscribe() {
	}

	protected virtual void SetProduct() {
	}

	protected virtual void SetHasBoughtProduct() {
	}

	protected virtual void OnClicked() {
		if (!IsInteractable) {
			return;
		}
		if (onClicked != null) {
			onClicked();
		}
	}

	protected virtual void OnPurchaseProduct(bool success) {
		if (success) {
			Prefs.AddSoftCurrency(_content.currencySoftAmount);
			Prefs.AddHardCurrency(_content.currencyHardAmount);
			if (MonoSingleton<Energy>.Instance != null) {
				Energy instance = MonoSingleton<Energy>.Instance;
				instance.AddToMaximum(_content.energyIncreaseAmount);
				// The maximum is raised first, then the difference is added so energy ends at
				// energyAmount. A value of 3 with energyAmount 10 adds 7; if the value is above
				// energyAmount, the negative difference is passed as it is.
				instance.AddEnergy(_content.energyAmount - instance.Value, false);
			}
			foreach (ConsumableContent consumableContent in _content.consumables) {
				Prefs.AddInventoryItem(consumableContent.consumableId, consumableContent.consumableAmount);
			}
			if (MonoSingleton<UIAudioController>.Instance != null) {
				MonoSingleton<UIAudioController>.Instance.PlaySfx(buySound);
			}
		}
		if (onTransactionCompleted != null) {
			onTransactionCompleted(success, this);
		}
	}

	protected virtual void OnLanguageUpdate() {
	}

	public virtual void SetVisibility(bool visible) {
	}
}
