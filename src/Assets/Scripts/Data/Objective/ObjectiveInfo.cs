/*
 * Serialized per-objective settings: an id, whether the objective starts unlocked, the goal value,
 * and the soft, hard, energy and consumable rewards. Objective.Setup copies these into the
 * objective, with ConsumableAmount becoming ConsumableReward; the consumable id defaults to -1,
 * and a consumable name is only filled in when the consumable storage returns an entry for the id.
 */
using System;
using UnityEngine;

namespace Data
{
    [Serializable]
    public class ObjectiveInfo
    {
        [SerializeField]
        [Header("Identification")]
        int _id = -1;

        [SerializeField]
        [Header("Unlocked")]
        bool _isUnlocked = true;

        [SerializeField]
        [Header("Goal")]
        float _value = 0.0f;

        [SerializeField]
        [Header("Reward")]
        protected int _softReward = 25;

        [SerializeField]
        protected int _hardReward = 0;

        [SerializeField]
        protected int _energyReward = 0;

        [SerializeField]
        protected int _consumableId = -1;

        [SerializeField]
        protected int _consumableAmount = 0;

        public int Id
        {
            get { return _id; }
        }

        public bool IsUnlocked
        {
            get { return _isUnlocked; }
        }

        public float Value
        {
            get { return _value; }
        }

        public int SoftReward
        {
            get { return _softReward; }
        }

        public int HardReward
        {
            get { return _hardReward; }
        }

        public int EnergyReward
        {
            get { return _energyReward; }
        }

        public int ConsumableId
        {
            get { return _consumableId; }
        }

        public int ConsumableAmount
        {
            get { return _consumableAmount; }
        }
    }
}
