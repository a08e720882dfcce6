/*
 * Ability record without settings; its constructor only sets the component name
 * "AbilityControlInnocent".
 */
using System;
using UnityEngine;

namespace Data
{
    [Serializable]
    public class AbilityInnocent : Ability
    {
        public AbilityInnocent()
            : base()
        {
            _componentName = "AbilityControlInnocent";
        }
    }
}
