/*
 * Flies won-state soft-currency drops to the base form's coin target position.
 */
using UnityEngine;

public class DropItemSoftCurrency : DropItemAnimated
{
    protected override Vector3 GetTargetPosition()
    {
        UIFormBase formBase = UIManager.Instance.GetForm<UIFormBase>();
        return formBase.GetCoinTarget();
    }
}
