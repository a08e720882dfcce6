/*
 * Button for one consumable. It shows the inventory count, or "+" at zero, and on a click during
 * play it uses and applies the item, opening the consumables form when use fails. A rune effect is
 * played or hidden to follow the consumable's activation state. ExecuteInEditMode makes Awake and
 * OnDestroy run in the editor too.
 */
using UnityEngine;

[ExecuteInEditMode]
public class UIOrb : MonoBehaviour
{
    [SerializeField]
    [Header("Identification")]
    private int _consumableId;

    [Header("Rune base")]
    [SerializeField]
    private UIRuneBase runeBase;

    [Header("Text")]
    [SerializeField]
    private UnityEngine.UI.Text textNumber;

    [Header("Button")]
    [SerializeField]
    private UIButtonBehaviour button;

    private Data.Consumable _consumable;

    public event System.Action onClicked;

    public int ConsumableId
    {
        get { return _consumableId; }
    }

    public Data.Consumable Consumable
    {
        get { return _consumable; }
    }

    private void Awake()
    {
        button.onClicked += OnButtonClicked;
        if (runeBase != null)
        {
            runeBase.Reset();
        }
    }

    private void OnDestroy()
    {
        if (_consumable != null)
        {
            _consumable.onInventoryCountChanged -= OnInventoryCountChanged;
            _consumable.onStateChanged -= OnConsumableStateChanged;
        }
    }

    /// <summary>
    /// Stores the consumable and attaches the count and state handlers; OnDestroy detaches them
    /// from the last consumable set. The click handler reads this field, so this must be called
    /// before any click.
    /// </summary>
    public void SetConsumable(Data.Consumable consumable)
    {
        _consumableId = consumable.Id;
        _consumable = consumable;
        _consumable.onInventoryCountChanged += OnInventoryCountChanged;
        _consumable.onStateChanged += OnConsumableStateChanged;

        SetCount(consumable.GetItems());
    }

    private void SetCount(int count)
    {
        // "#,##0" adds group separators, so 1234 shows as "1,234" under a culture that uses
        // commas.
        textNumber.text = count != 0 ? count.ToString("#,##0") : "+";
    }

    public void Press()
    {
        OnButtonClicked();
    }

    /// <summary>
    /// Ignored unless the game is Playing. onClicked is raised after both a successful use and a
    /// failed one.
    /// </summary>
    private void OnButtonClicked(object[] obj = null)
    {
        if (GameTime.PlayState != EPlayState.Playing)
            return;

        if (_consumable.UseItem())
        {
            _consumable.Apply();
            Analytics.LogConsumableUsed(_consumable.Id, _consumable.AnalyticsName);
        }
        else
        {
            var f = MonoSingleton<UIManager>.Instance.GetForm<UIFormConsumables>();
            f.SetVisibility(true);
        }

        if (onClicked != null)
            onClicked();
    }

    /// <summary>
    /// Plays or hides the rune only when its visible state differs, so repeated events don't
    /// restart it.
    /// </summary>
    private void OnConsumableStateChanged(bool activated)
    {
        if (activated && !runeBase.IsVisible)
            runeBase.Play(true);
        else if (!activated && runeBase.IsVisible)
            runeBase.Hide();
    }

    private void OnInventoryCountChanged(int count)
    {
        SetCount(count);
    }
}
