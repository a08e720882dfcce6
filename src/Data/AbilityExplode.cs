/*
 * Settings for an exploding ability: an optional timer, a circle or box area with a size and
 * offset, the element and death effect it applies, and an optional custom death animation for
 * units it kills. The base class supplies the screen-shake settings. Values are only read back
 * through properties, and the constructor sets the component name.
 */
using System;
using UnityEngine;

namespace Data
{
    [Serializable]
    public class AbilityExplode : AbilityShakable
    {
        #region Variables

        /// <summary>
        /// Chooses the area shape stored in _type, which defaults to Circle.
        /// </summary>
        public enum EffectType : byte
        {
            Circle,
            Box
        }

        // Timer
        [Header("Timer")]
        [SerializeField]
        private bool _isTimerEnabled = false;

        /// <summary>
        /// The timer value defaults to 0, and the timer itself starts disabled.
        /// </summary>
        [SerializeField]
        private float _timer = 0f;

        [SerializeField]
        private EffectType _type = EffectType.Circle;

        // Element
        [Header("Element")]
        [SerializeField]
        private EElementType _elementType;

        [SerializeField]
        private EEffectType _deathEffect;

        // Death
        [Header("Death (if killed by Explode)")]
        [SerializeField]
        private bool _useCustomDeathAnimation = false;

        /// <summary>
        /// Size starts at one unit on each axis and the offset at zero; the custom death animation
        /// name starts empty.
        /// </summary>
        [Header("Type")]
        [SerializeField]
        private Vector2 _size = Vector2.one;

        [SerializeField]
        private Vector2 _offset = Vector2.zero;

        [SerializeField]
        private string _customDeathAnimation = string.Empty;

        #endregion

        #region Properties

        public bool IsTimerEnabled { get { return _isTimerEnabled; } }
        public float Timer { get { return _timer; } }

        public Vector2 Size { get { return _size; } }
        public Vector2 Offset { get { return _offset; } }
        public EffectType Type { get { return _type; } }

        public EElementType ElementType { get { return _elementType; } }
        public EEffectType DeathEffect { get { return _deathEffect; } }

        /// <summary>
        /// Starts false, and CustomDeathAnimation, stored separately, starts as an empty string.
        /// </summary>
        public bool UseCustomDeathAnimation { get { return _useCustomDeathAnimation; } }
        public string CustomDeathAnimation { get { return _customDeathAnimation; } }

        #endregion

        public AbilityExplode()
            : base()
        {
            _componentName = "AbilityControlExplode";
        }
    }
}
