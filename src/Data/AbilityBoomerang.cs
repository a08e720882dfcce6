/*
 * Ability record with no settings of its own; the constructor only sets "AbilityControlBoomerang".
 */
using System;

namespace Data
{
    [Serializable]
    public class AbilityBoomerang : Ability
    {
        public AbilityBoomerang()
            : base()
        {
            _componentName = "AbilityControlBoomerang";
        }
    }
}
