/*
 * Settings for a shield ability: a facing direction, an angle, and an optional named collider. The
 * constructor sets "AbilityControlShield".
 */
using System;
using UnityEngine;

namespace Data
{
    [Serializable]
    public class AbilityShield : Ability
    {
        #region Variables

        // Collider
        [Header("Collider")]
        [SerializeField]
        private bool _useSpecificCollider = false;

        // Shield
        [Header("Shield")]
        [SerializeField]
        private Vector2 _direction = new Vector2(-1, 0);

        /// <summary>
        /// The direction defaults to (-1, 0) and the angle to 0.75; both are returned as stored.
        /// </summary>
        [SerializeField]
        private float _angle = 0.75f;

        /// <summary>
        /// Empty by default. It is stored separately from UseSpecificCollider, which starts false.
        /// </summary>
        [SerializeField]
        private string _colliderName = string.Empty;

        #endregion

        #region Properties

        public Vector2 Direction { get { return _direction; } }
        public float Angle { get { return _angle; } }

        public bool UseSpecificCollider { get { return _useSpecificCollider; } }
        public string ColliderName { get { return _colliderName; } }

        #endregion

        public AbilityShield()
            : base()
        {
            _componentName = "AbilityControlShield";
        }
    }
}
