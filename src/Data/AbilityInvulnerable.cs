/*
 * Settings for an invulnerability ability: a custom-behaviour switch, a weapon-return switch, and
 * a duration and animation name for each of the enabled and disabled states. The constructor sets
 * "AbilityControlInvulnerable" as the component name.
 */
using System;
using UnityEngine;

namespace Data
{
    [Serializable]
    public class AbilityInvulnerable : Ability
    {
        #region Variables

        /// <summary>
        /// Off by default, unlike the weapon-return flag below, which starts on.
        /// </summary>
        [Header("Custom Behaviour")]
        [SerializeField]
        protected bool _isBehaviourEnabled = false;

        // Weapon
        [Header("Weapon")]
        [SerializeField]
        private bool _isReturnWeaponEnabled = true;

        /// <summary>
        /// Both state times default to 2 and both animation names to empty strings. Space only adds
        /// an 8-pixel gap in the inspector.
        /// </summary>
        [Space(8)]
        [SerializeField]
        protected float _enabledTime = 2;

        [SerializeField]
        protected string _enableAnimation = string.Empty;

        [Space(8)]
        [SerializeField]
        protected float _disabledTime = 2;

        [SerializeField]
        protected string _disableAnimation = string.Empty;

        #endregion

        #region Properties

        public bool IsReturnWeaponEnabled { get { return _isReturnWeaponEnabled; } }
        public bool IsBehaviourEnabled { get { return _isBehaviourEnabled; } }

        public float EnabledTime { get { return _enabledTime; } }
        public string EnableAnimation { get { return _enableAnimation; } }

        public float DisabledTime { get { return _disabledTime; } }
        public string DisableAnimation { get { return _disableAnimation; } }

        #endregion

        public AbilityInvulnerable()
            : base()
        {
            _componentName = "AbilityControlInvulnerable";
        }
    }
}
