/*
 * Shared screen-shake settings that the bash and explode abilities inherit: an on/off flag, a
 * duration, a modifier and a direction.
 */
using UnityEngine;

namespace Data
{
    /// <summary>
    /// Has no constructor, so an instance created directly keeps the base component name
    /// "AbilityControl"; shaking starts off, with a duration of 0 and a modifier of 0.5.
    /// </summary>
    public class AbilityShakable : Ability
    {
        #region Variables

        // Shake
        [Header("Shake")]
        [SerializeField]
        protected bool _shouldShakeScreen = false;

        [SerializeField]
        protected float _shakeDuration;

        [SerializeField]
        protected float _shakeModifier = 0.5f;

        [SerializeField]
        protected Vector2 _shakeDirection = new Vector2();

        #endregion

        #region Properties

        public bool ShouldShakeScreen { get { return _shouldShakeScreen; } }
        public float ShakeModifier { get { return _shakeModifier; } }
        public float ShakeDuration { get { return _shakeDuration; } }
        public Vector2 ShakeDirection { get { return _shakeDirection; } }

        #endregion
    }
}
