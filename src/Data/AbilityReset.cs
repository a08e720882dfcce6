/*
 * Settings for a reset ability: a once-only flag, an optional timed mode, the list of unit stats
 * to regenerate, and a time interval that defaults to 1.
 */
using System;
using UnityEngine;

namespace Data
{
    [Serializable]
    public class AbilityReset : Ability
    {
        #region Variables

        [SerializeField]
        private bool _onlyOnce = false;

        // Timed Regeneration
        [Header("Timed regeneration")]
        [SerializeField]
        private bool _isTimedEnabled = false;

        [Header("Regenerate")]
        [SerializeField]
        private EUnitStat[] _stats = new EUnitStat[0];

        [SerializeField]
        private float _time = 1.0f;

        #endregion

        #region Properties

        public EUnitStat[] Stats { get { return _stats; } }

        public bool OnlyOnce { get { return _onlyOnce; } }
        public bool IsTimedEnabled { get { return _isTimedEnabled; } }
        /// <summary>
        /// Inside this class the name Time refers to this property, so any use of Unity's Time
        /// class here needs the UnityEngine prefix.
        /// </summary>
        public float Time { get { return _time; } }

        #endregion

        public AbilityReset()
            : base()
        {
            _componentName = "AbilityControlReset";
        }
    }
}
