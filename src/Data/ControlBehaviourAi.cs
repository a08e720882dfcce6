/*
 * Control settings for AI units: a statistics flag, a death movement direction and death time, and
 * the death effect's type, timing, scale, offset and scaling. The move direction, abilities and
 * layer resolution come from the base class, and the constructor sets the component name
 * "AiControls".
 */
using System;
using UnityEngine;

namespace Data
{
    [Serializable]
    public class ControlBehaviourAi : ControlBehaviour
    {
        #region Variables

        // Statistics
        [Header("Statistics")]
        [SerializeField]
        protected bool _useStatistics = true;

        // Death
        [Header("Death")]
        [SerializeField]
        protected Vector2 _deathMovementDirection = Vector2.zero;

        /// <summary>
        /// The death time defaults to 2, and the death movement direction to zero.
        /// </summary>
        [SerializeField]
        private float _deathTime = 2;

        // Death Effect
        [Header("Death Effect")]
        [SerializeField]
        private EEffectType _effectType;

        /// <summary>
        /// The post-death flag is on by default; the effect delay and scaling delay default to 0
        /// and the effect scale to 1.
        /// </summary>
        [SerializeField]
        private bool _effectPostDeath = true;

        [SerializeField]
        private float _effectDelay;

        [SerializeField]
        private float _effectScale = 1;

        [SerializeField]
        private float _effectScalingDelay;

        [SerializeField]
        private Vector3 _effectOffset = Vector3.zero;

        /// <summary>
        /// Scaling is on by default with a speed of 5. The offset is a Vector3, while the other
        /// direction values here are Vector2.
        /// </summary>
        [SerializeField]
        private bool _useEffectScaling = true;

        [SerializeField]
        private float _effectScalingSpeed = 5;

        #endregion

        #region Properties

        public bool UseStatistics { get { return _useStatistics; } }

        public Vector2 DeathMovementDirection { get { return _deathMovementDirection; } }
        public float DeathTime { get { return _deathTime; } }

        public EEffectType EffectType { get { return _effectType; } }
        public bool EffectPostDeath { get { return _effectPostDeath; } }
        public float EffectDelay { get { return _effectDelay; } }
        public float EffectScale { get { return _effectScale; } }
        public Vector3 EffectOffset { get { return _effectOffset; } }

        public bool UseEffectScaling { get { return _useEffectScaling; } }
        public float EffectScalingDelay { get { return _effectScalingDelay; } }
        public float EffectScalingSpeed { get { return _effectScalingSpeed; } }

        #endregion

        public ControlBehaviourAi()
            : base()
        {
            _componentName = "AiControls";
        }
    }
}
