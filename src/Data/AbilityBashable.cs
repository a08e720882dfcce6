/*
 * Inspector-edited settings for a bash ability. They add knock-back, bash timing, a shielding
 * requirement, an animation name and a point-hit cap to the inherited screen-shake fields. Every
 * value is exposed read-only, and the constructor replaces the inherited component name.
 */
using System;
using UnityEngine;

namespace Data
{
    [Serializable]
    public class AbilityBashable : AbilityShakable
    {
        #region Variables

        [Header("Knock back")]
        [SerializeField]
        protected bool _isKnockbackAble = false;

        [SerializeField]
        protected bool _returnToDefault = false;

        [Header("Bash")]
        [SerializeField]
        protected float _bashTime = 1;

        [SerializeField]
        protected bool _requireShielding = true;

        /// <summary>
        /// Starts at -1 rather than zero. Like every field here, its property returns it unchanged,
        /// so the meaning of a negative amount lies with whatever reads KnockBackAmount.
        /// </summary>
        [SerializeField]
        protected float _knockBackAmount = -1;

        [SerializeField]
        protected float _knockBackJumpHeight = 0.3f;

        [SerializeField]
        protected float _duration = 0.15f;

        [Header("Animation")]
        [SerializeField]
        protected string _animation = string.Empty;

        // Points
        [Header("Points")]
        [SerializeField]
        private int _maximumNumberOfPointHits = -1;

        #endregion

        #region Properties

        public float BashTime { get { return _bashTime; } }
        public bool RequireShielding { get { return _requireShielding; } }

        public bool IsKnockbackAble { get { return _isKnockbackAble; } }
        public float KnockBackAmount { get { return _knockBackAmount; } }
        public float KnockBackJumpHeight { get { return _knockBackJumpHeight; } }
        public float Duration { get { return _duration; } }

        public string Animation { get { return _animation; } }

        public bool ReturnToDefault { get { return _returnToDefault; } }
        public int MaximumNumberOfPointHits { get { return _maximumNumberOfPointHits; } }

        #endregion

        /// <summary>
        /// Field initializers and the base constructors run first, so _componentName starts as
        /// "AbilityControl" and this body then overwrites it with "AbilityControlBashable".
        /// </summary>
        public AbilityBashable()
            : base()
        {
            _componentName = "AbilityControlBashable";
        }
    }
}
