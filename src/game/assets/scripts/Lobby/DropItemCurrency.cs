/*
 * Collects a drop that grants one reward type chosen in the inspector: soft or hard currency,
 * energy, or one of three rune consumables looked up by consumableId. Each branch shows a floating
 * '+value' number at the drop's position before granting. The particle burst then keeps the drop
 * out of the pool until it finishes.
 */
using UnityEngine;

[RequireComponent(typeof(CircleCollider2D))]
public class DropItemCurrency : DropItem
{
	[Header("Type")]
	[SerializeField]
	private		EDropType		type = EDropType.SoftCurrency;
	[SerializeField]
    private     int             consumableId = -1;

    [Header("Animation - Collect")]
    [SerializeField]
    private     ParticleSystem  collectParticleSystem = null;

    // - MonoBehaviour
  
    protected override void DoUpdateCollected(float dt)
	{
		// Returns to the pool only once the collect particles have stopped.
		if (!collectParticleSystem.isPlaying)
		{
			base.DoUpdateCollected(dt);
		}
	}
    
    public override void Collect()
    {
        base.Collect();

        UIFormNumbers numbers = UIManager.Instance.GetForm<UIFormNumbers>();

        if (type == EDropType.SoftCurrency)
        {
            numbers.Set(UIFormNumbers.EType.SoftCurrency, transform.position, value, "+", string.Empty, null);
            Prefs.AddSoftCurrency(value);
        }
        else if (type == EDropType.HardCurrency)
        {
            numbers.Set(UIFormNumbers.EType.HardCurrency, transform.position, value, "+", string.Empty, null);
            Prefs.AddHardCurrency(value);
        }
        else if (type == EDropType.LightningRune)
        {
            numbers.Set(UIFormNumbers.EType.LightningRune, transform.position, value, "+", GetPostfix(), null);
            // If no consumable has this id, the number is still shown but nothing is granted.
            Data.Consumable consumable = DataStorage.Consumables.Get(consumableId);
            if (consumable != null)
            {
                consumable.AddItems(value);
            }
        }
        else if (type == EDropType.IceRune)
        {
            numbers.Set(UIFormNumbers.EType.IceRune, transform.position, value, "+", GetPostfix(), null);
            Data.Consumable consumable = DataStorage.Consumables.Get(consumableId);
            if (consumable != null)
            {
                consumable.AddItems(value);
            }
        }
        else if (type == EDropType.DeathRune)
        {
            numbers.Set(UIFormNumbers.EType.DeathRune, transform.position, value, "+", GetPostfix(), null);
            Data.Consumable consumable = DataStorage.Consumables.Get(consumableId);
            if (consumable != null)
            {
                consumable.AddItems(value);
            }
        }
        else if (type == EDropType.Energy)
        {
            numbers.Set(UIFormNumbers.EType.Energy, transform.position, value, "+", string.Empty, null);
            if (Energy.Instance != null)
            {
                Energy.Instance.AddEnergy(value, true);
            }
        }

        // Plays for every type, including types that none of the branches match.
        collectParticleSystem.Play();
    }

    private string GetPostfix()
    {
        // Builds the key from the id, for example CON3_NAME for id 3. If no translation exists,
        // the key itself is shown. The result gets a leading space and is upper-cased.
        string key = "CON" + consumableId + "_NAME";
        string text = string.Empty;
        if (!Localization.TryGet(key, out text))
        {
            text = key;
        }
        return " " + text.ToUpper();
    }
}
