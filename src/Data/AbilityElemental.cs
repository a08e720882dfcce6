/*
 * Ability record pairing a set of element bits with an effect and an immunity flag. HasValue tests
 * whether given element bits overlap the stored ones.
 */
using System;
using UnityEngine;

namespace Data
{
    [Serializable]
    public class AbilityElemental : Ability
    {
        #region Variables

        [Header("Elemental")]
        [SerializeField]
        protected EElementType _elementType;

        [SerializeField]
        protected EEffectType _effect;

        [SerializeField]
        protected bool _isImmune = false;

        #endregion

        #region Properties

        public EElementType ElementType { get { return _elementType; } }
        public EEffectType Effect { get { return _effect; } }

        public bool IsImmune { get { return _isImmune; } }

        #endregion

        public AbilityElemental()
            : base()
        {
            _componentName = "AbilityControlElemental";
        }

        #region Methods

        /// <summary>
        /// Tests for any shared bit. With stored bits 0101, a type of 0100 gives an AND of 0100 and
        /// returns true, while 0010 gives 0 and returns false; a type of 0 always returns false.
        /// </summary>
        public bool HasValue(EElementType type)
        {
            return !((type & _elementType) == 0);
        }

        #endregion
    }
}
