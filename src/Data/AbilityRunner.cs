/*
 * Settings for a runner ability: a Modifier.ModType choice and a speed multiplier that defaults to
 * 2. Both are read-only, and the constructor sets the component name "AbilityControlRunner".
 */
using System;
using UnityEngine;

namespace Data
{
    [Serializable]
    public class AbilityRunner : Ability
    {
        #region Variables

        [Header("Runner")]
        [SerializeField]
        private Modifier.ModType _modifierType;

        [SerializeField]
        private float _speedMultiplier = 2;

        #endregion

        #region Properties

        public Modifier.ModType ModifierType { get { return _modifierType; } }

        public float SpeedMultiplier { get { return _speedMultiplier; } }

        #endregion

        public AbilityRunner()
            : base()
        {
            _componentName = "AbilityControlRunner";
        }
    }
}
