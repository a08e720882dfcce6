/*
 * Settings for a lane-change ability: a change pattern and direction, an initial delay, a
 * ping-pong limit, caps on lanes and changes, and a change time. All values are serialized and
 * only read through properties. The constructor sets the component name
 * "AbilityControlLaneChange".
 */
using System;
using UnityEngine;

namespace Data
{
    [Serializable]
    public class AbilityLaneChange : Ability
    {
        /// <summary>
        /// The direction choice, stored in _direction, defaults to Random; like EType, it is
        /// byte-backed.
        /// </summary>
        public enum EDirection : byte
        {
            Random,
            Up,
            Down
        }

        /// <summary>
        /// The pattern, stored in _type, defaults to Random.
        /// </summary>
        public enum EType : byte
        {
            Random,
            PingPong,
            PingPongLimited,
            RandomPingPongLimited
        }

        #region Variables

        // Type
        [Header("Type")]
        [SerializeField]
        protected EType _type = EType.Random;

        [SerializeField]
        protected EDirection _direction = EDirection.Random;

        /// <summary>
        /// AlwaysChange and InitialIsInverse both start false, and the delay time starts at 0.
        /// </summary>
        [SerializeField]
        protected bool _alwaysChange = false;

        // Time
        [Header("Time")]
        [SerializeField]
        protected float _delayTime = 0f;

        [SerializeField]
        protected bool _initialIsInverse = false;

        /// <summary>
        /// Defaults to 2, while the lane and change caps below default to 1 and the change time to
        /// 2.
        /// </summary>
        [SerializeField]
        protected int _limitedPingPong = 2;

        // Lane
        [Header("Lane")]
        [SerializeField]
        protected int _maximumLanes = 1;

        [SerializeField]
        protected int _maximumChanges = 1;

        [SerializeField]
        protected float _changeTime = 2;

        #endregion

        #region Properties

        public EType Type { get { return _type; } }
        public EDirection Direction { get { return _direction; } }
        public int LimitedPingPong { get { return _limitedPingPong; } }

        public int MaximumLanes { get { return _maximumLanes; } }
        public int MaximumChanges { get { return _maximumChanges; } }

        public bool AlwaysChange { get { return _alwaysChange; } }

        public float DelayTime { get { return _delayTime; } }
        public float ChangeTime { get { return _changeTime; } }

        public bool InitialIsInverse { get { return _initialIsInverse; } }

        #endregion

        public AbilityLaneChange()
            : base()
        {
            _componentName = "AbilityControlLaneChange";
        }
    }
}
