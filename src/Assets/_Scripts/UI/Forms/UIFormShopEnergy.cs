/*
 * Energy shop that ignores events from products outside its own array and closes after a
 * successful purchase. When opened, it hides the overlay, plays the "EnergyShort" tutorial and
 * asks the purchase manager for store products if it has none yet.
 */
using UnityEngine;

public class UIFormShopEnergy : UIFormShop
{
    protected override void OnTransactionCompleted(bool success, UIProduct product)
    {
        // Events from products not in this form's array change neither the message nor input.
        if (!ArrayUtility.Exists(products, product))
            return;

        base.OnTransactionCompleted(success, product);

        if (success)
            SetVisibility(false);
    }

    protected override void OnProductAvailabilityChanged(bool availability, UIProduct product)
    {
        if (!ArrayUtility.Exists(products, product))
            return;

        base.OnProductAvailabilityChanged(availability, product);
    }

    public override void SetVisibility(bool visible, bool immediately = false)
    {
        base.SetVisibility(visible, immediately);

        if (!visible)
            return;

        HideMessage();

        MonoSingleton<UITutorialManager>.Instance.Play("EnergyShort");

        // Products are fetched only when none are loaded yet. The ids come from the stored
        // configuration.
        if (!MonoSingleton<IAPManager>.Instance.HasProducts)
        {
            var ids = DataStorage.Configuration.GetProductIds();
            MonoSingleton<IAPManager>.Instance.FetchProducts(ids);
        }
    }
}
