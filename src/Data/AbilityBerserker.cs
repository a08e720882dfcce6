/*
 * Inspector-edited settings for a berserker ability: its elements, death effect and damage,
 * forward and back delays and X positions, a collider's layer, tag, offset and size, and four
 * animation names. Unity serializes the values and callers only read them through properties. The
 * constructor renames the component to "AbilityControlBerserker".
 */
using UnityEngine;

namespace Data
{
    [System.Serializable]
    public class AbilityBerserker : Ability
    {
        #region Variables

        [Header("Berserker")]
        [SerializeField]
        private EElementType _elements;

        [SerializeField]
        private EEffectType _deathEffect;

        [SerializeField]
        private float _forwardDelay = 0;

        [SerializeField]
        private float _backDelay = 0;

        [SerializeField]
        private int _damage = 1;

        [SerializeField]
        private bool _allowUnitAbilities = true;

        // Collider
        [Header("Collider")]
        [SerializeField]
        private string _layer = "Weapon";

        /// <summary>
        /// Layer and tag are stored as names, and both default to "Weapon". Turning them into a
        /// Unity layer index or a tag comparison is left to whatever reads these properties.
        /// </summary>
        [SerializeField]
        private string _tag = "Weapon";

        /// <summary>
        /// Offset starts at Vector2.zero and size at 1. Offset and Size return both unchanged.
        /// </summary>
        [SerializeField]
        private Vector2 _offset = Vector2.zero;

        [SerializeField]
        private float _size = 1;

        // Behaviour
        [Header("Behaviour")]
        [SerializeField]
        private bool _isBehaviourEnabled = true;

        /// <summary>
        /// The forward and back X positions default to 1 and 8, and the forward and back delays
        /// both default to 0.
        /// </summary>
        [SerializeField]
        private float _forwardXPosition = 1;

        [SerializeField]
        private float _backXPosition = 8;

        // Animation
        [Header("Animation")]
        [SerializeField]
        private string _forwardDelayAnimation = string.Empty;

        /// <summary>
        /// All four animation names default to empty strings rather than null.
        /// </summary>
        [SerializeField]
        private string _forwardAnimation = string.Empty;

        [SerializeField]
        private string _backDelayAnimation = string.Empty;

        [SerializeField]
        private string _backAnimation = string.Empty;

        #endregion

        #region Properties

        public EElementType Elements { get { return _elements; } }
        public EEffectType DeathEffect { get { return _deathEffect; } }

        public int Damage { get { return _damage; } }
        public bool AllowUnitAbilities { get { return _allowUnitAbilities; } }

        public string Layer { get { return _layer; } }
        public string Tag { get { return _tag; } }
        public Vector2 Offset { get { return _offset; } }
        public float Size { get { return _size; } }

        public bool IsBehaviourEnabled { get { return _isBehaviourEnabled; } }
        public float ForwardDelay { get { return _forwardDelay; } }
        public float ForwardXPosition { get { return _forwardXPosition; } }
        public float BackDelay { get { return _backDelay; } }
        public float BackXPosition { get { return _backXPosition; } }

        public string ForwardDelayAnimation { get { return _forwardDelayAnimation; } }
        public string ForwardAnimation { get { return _forwardAnimation; } }
        public string BackDelayAnimation { get { return _backDelayAnimation; } }
        public string BackAnimation { get { return _backAnimation; } }

        #endregion

        /// <summary>
        /// Replaces the inherited "AbilityControl" name, which the Ability field initializer sets
        /// before this body runs.
        /// </summary>
        public AbilityBerserker()
            : base()
        {
            _componentName = "AbilityControlBerserker";
        }
    }
}
