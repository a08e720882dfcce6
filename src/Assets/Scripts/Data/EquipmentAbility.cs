/*
 * Names the component an equipment ability uses, as a type name string defaulting to
 * EquipmentAbilityControl.
 */
using UnityEngine;

namespace Data
{
    [System.Serializable]
    public class EquipmentAbility
    {
        [SerializeField][Header("Component")]
        protected string _componentName = typeof(EquipmentAbilityControl).Name;

        public string ComponentName => _componentName;
    }
}
