/*
 * Base serializable ability record holding a component name and an enabled flag. Most subclass
 * constructors replace the default name with their own, and callers can only read both values.
 */
using System;
using UnityEngine;

namespace Data
{
    [Serializable]
    public class Ability
    {
        #region Variables

        // Standard
        [Header("Standard")]
        [SerializeField]
        protected string _componentName = "AbilityControl";

        [SerializeField]
        protected bool _isEnabled = true;

        #endregion

        #region Properties

        public string ComponentName { get { return _componentName; } }
        public bool IsEnabled { get { return _isEnabled; } }

        #endregion
    }
}
