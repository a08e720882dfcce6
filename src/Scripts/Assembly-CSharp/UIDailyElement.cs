/*
 * Setup reads one day's reward values from a DailyProduct, writes them into the texts and resets
 * the state to Normal; the owner then calls SetState to mark the day. SetState shows either the
 * closed or the open object. It adds the highlight for the Active states and the dim overlay for
 * the Inactive ones, so Normal is closed with neither overlay.
 */
using Data;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One day of the daily reward form. The reward of the day is rolled from its DailyProduct at setup and
/// shown; the state decides whether the chest is closed/open, highlighted (today) or dimmed (past).
/// </summary>
public class UIDailyElement : MonoBehaviour
{
	public enum EState : byte
	{
		Normal = 0,
		Active,
		ActiveOpen,
		Inactive,
		InactiveOpen
	}

	#region Fields
	[Header("Texts")]
	[SerializeField]
	private Text _dayText;
	[SerializeField]
	private Text _softCurrencyText;
	[SerializeField]
	private Text _energyText;
	[SerializeField]
	private Text _consumableText;

	[Header("States")]
	[SerializeField]
	private GameObject _closedObj;
	[SerializeField]
	private GameObject _openObj;
	[SerializeField]
	private GameObject _highlightObj;
	[SerializeField]
	private GameObject _inactiveObj;
	#endregion

	#region Properties
	public int Day { get; private set; }
	public int SoftCurrency { get; private set; }
	public int EnergyValue { get; private set; }
	public DailyConsumable Consumable { get; private set; }
	public int ConsumableAmount { get; private set; }
	public EState State { get; private set; }
	#endregion

	#region Public
	public void Setup(int day, DailyProduct product)
	{
		Day = day;
		// The product is read once here, and the properties keep these values for later use.
		SoftCurrency = product.GetSoftCurrency();
		EnergyValue = product.GetEnergy();
		Consumable = product.GetConsumable();
		// Without a consumable, the amount is 0 and its text stays empty.
		ConsumableAmount = Consumable != null ? Consumable.GetAmount() : 0;

		_dayText.text = day.ToString();
		// Group separators follow the current culture; for example, 12500 becomes 12,500 under an
		// English culture.
		_softCurrencyText.text = SoftCurrency.ToString("#,##0");
		_energyText.text = EnergyValue.ToString();
		_consumableText.text = ConsumableAmount > 0 ? ConsumableAmount.ToString() : string.Empty;

		SetState(EState.Normal);
	}

	public void SetState(EState s)
	{
		State = s;

		bool isOpen = s == EState.ActiveOpen || s == EState.InactiveOpen;
		_closedObj.SetActive(!isOpen);
		_openObj.SetActive(isOpen);
		_highlightObj.SetActive(s == EState.Active || s == EState.ActiveOpen);
		_inactiveObj.SetActive(s == EState.Inactive || s == EState.InactiveOpen);
	}
	#endregion
}
