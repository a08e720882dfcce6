/*
 * Settings for a drop ability: which items drop (all, one at random, or all at random) and a
 * condition that is either always or chance-based. It also holds the condition and drop chances
 * and the asset ids involved.
 */
using System;
using UnityEngine;

namespace Data
{
    [Serializable]
    public class AbilityDrop : Ability
    {
        #region Variables

        [Header("Items")]
        [SerializeField]
        private EDrop _drop = EDrop.All;

        // Condition
        [Header("Condition")]
        [SerializeField]
        private ECondition _condition = ECondition.Always;

        /// <summary>
        /// The Range attributes limit only the inspector sliders to 0..1. The getters return the
        /// stored value without clamping it.
        /// </summary>
        [Range(0, 1)]
        [SerializeField]
        private float _conditionChance = 1;

        [Range(0, 1)]
        [SerializeField]
        private float _dropChance = 1;

        /// <summary>
        /// Starts with a single element, so AssetIds has length 1 until it is edited.
        /// </summary>
        [SerializeField]
        private int[] _assetIds = new int[1];

        #endregion

        #region Properties

        public ECondition Condition { get { return _condition; } }
        public float ConditionChance { get { return _conditionChance; } }

        public EDrop Drop { get { return _drop; } }
        public float DropChance { get { return _dropChance; } }
        public int[] AssetIds { get { return _assetIds; } }

        #endregion

        public AbilityDrop()
            : base()
        {
            _componentName = "AbilityControlDrop";
        }

        #region Types

        public enum ECondition : byte
        {
            Chance,
            Always
        }

        public enum EDrop : byte
        {
            All,
            OneRandom,
            AllRandom
        }

        #endregion
    }
}
