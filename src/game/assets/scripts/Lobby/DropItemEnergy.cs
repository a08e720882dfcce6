/*
 * Flies won-state energy drops to the world position of the base form's energy target.
 */
using UnityEngine;

public class DropItemEnergy : DropItemAnimated
{
    protected override Vector3 GetTargetPosition()
    {
        UIFormBase formBase = UIManager.Instance.GetForm<UIFormBase>();
        RectTransform target = formBase.GetEnergyTarget();
        return target.position;
    }
}
