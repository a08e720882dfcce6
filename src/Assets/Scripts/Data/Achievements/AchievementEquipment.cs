/*
 * Sets the achievement's value to the number of unlocked equipment items of the configured
 * category, leaving out that category's default item.
 */
using UnityEngine;

namespace Data
{
    /// <summary>
    /// Achievement equipment
    /// </summary>
    public class AchievementEquipment : Achievement
    {
        /// <summary>
        /// Category type
        /// </summary>
        [SerializeField, Header("Type")]
        private EEquipmentType _type = EEquipmentType.Weapon;

        public EEquipmentType Type { get { return _type; } }

        public override void Setup()
        {
            base.Setup();

            // Check for unlocked equipment (ignore default equipment)
            Data.Equipment[] equipments = DataStorage.Equipment.GetArray(_type, true);
            // Weapon compares against the default weapon id; every other category uses the default
            // outfit id.
            int defaultEquipmentId = _type == EEquipmentType.Weapon ? DataStorage.Configuration.DefaultWeaponId : DataStorage.Configuration.DefaultOutfitId;
            uint count = 0;
            for (int i = 0; i < equipments.Length; i++)
            {
                Equipment equipment = equipments[i];
                // Because the default item is skipped, three unlocked weapons that include the
                // default one give a count of 2.
                if (equipment.IsUnlocked && equipment.Id != defaultEquipmentId)
                    count++;
            }
            SetValue(count);
        }
    }
}
