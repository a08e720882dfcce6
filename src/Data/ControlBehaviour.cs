/*
 * Base control settings for a unit: a component name, a move direction, an ability list, and a
 * physics layer resolved from a name that subclasses can override.
 */
using UnityEngine;

namespace Data
{
    [System.Serializable]
    public class ControlBehaviour
    {
        #region Variables

        [HideInInspector]
        [SerializeField]
        protected int _layer = 0;

        [HideInInspector]
        [SerializeField]
        protected string _componentName = string.Empty;

        // Movement
        [Header("Movement")]
        [SerializeField]
        protected Vector2 _moveDirection = Vector2.zero;

        [HideInInspector]
        [SerializeField]
        protected Ability[] _abilities = new Ability[0];

        #endregion

        #region Properties

        public string ComponentName { get { return _componentName; } }
        /// <summary>
        /// Lazy lookup: the constructor stores -1, so the first read resolves LayerName through
        /// LayerMask.NameToLayer and caches the result. NameToLayer returns -1 for an unknown name,
        /// so in that case the lookup repeats on every read.
        /// </summary>
        public int Layer { get { if (_layer < 0) _layer = UnityEngine.LayerMask.NameToLayer(LayerName); return _layer; } }
        protected virtual string LayerName { get { return "Unit"; } }
        public Vector2 MoveDirection { get { return _moveDirection; } }

        public Ability[] Abilities { get { return _abilities; } }

        #endregion

        public ControlBehaviour()
            : base()
        {
            _componentName = "Controls";
            _layer = -1;
        }
    }
}
