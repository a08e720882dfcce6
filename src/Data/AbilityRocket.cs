/*
 * Settings for a rocket ability with a ground phase and a flight phase, each having a duration and
 * an animation name. It also holds a flag for starting grounded and a flight movement delay. The
 * constructor sets the component name "AbilityControlRocket".
 */
using System;
using UnityEngine;

namespace Data
{
    [Serializable]
    public class AbilityRocket : Ability
    {
        #region Variables

        // Rocket
        [Header("Rocket")]
        [SerializeField]
        private bool _isInitiallyGrounded = false;

        /// <summary>
        /// Ground and flight times both default to 1, the flight movement delay to 0.2, and both
        /// animation names to empty strings.
        /// </summary>
        [Space(8)]
        [SerializeField]
        private float _groundTime = 1;

        [SerializeField]
        private string _groundAnimation = string.Empty;

        [Space(8)]
        [SerializeField]
        private float _flightTime = 1;

        [SerializeField]
        private float _flightMovementDelay = 0.2f;

        [SerializeField]
        private string _flightAnimation = string.Empty;

        #endregion

        #region Properties

        public bool IsInitiallyGrounded { get { return _isInitiallyGrounded; } }

        public float GroundTime { get { return _groundTime; } }
        public string GroundAnimation { get { return _groundAnimation; } }

        public float FlightTime { get { return _flightTime; } }
        public float FlightMovementDelay { get { return _flightMovementDelay; } }
        public string FlightAnimation { get { return _flightAnimation; } }

        #endregion

        public AbilityRocket()
            : base()
        {
            _componentName = "AbilityControlRocket";
        }
    }
}
