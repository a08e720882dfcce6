/*
 * Ability record listing other abilities by name. The array starts empty rather than null, and the
 * constructor sets the component name "AbilityControlDisable".
 */
using UnityEngine;

namespace Data
{
    [System.Serializable]
    public class AbilityDisable : Ability
    {
        #region Variables

        [Header("Abilities")]
        [SerializeField]
        private string[] _abilities = new string[0];

        #endregion

        #region Properties

        public string[] Abilities { get { return _abilities; } }

        #endregion

        public AbilityDisable()
            : base()
        {
            _componentName = "AbilityControlDisable";
        }
    }
}
