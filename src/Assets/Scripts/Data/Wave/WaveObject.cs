/*
 * Serialized placement of one unit in a wave: its unit id, position along the lane and lane index,
 * exposed as read-only properties.
 */
using System;
using UnityEngine;

namespace Data
{
    [Serializable]
    public class WaveObject : AData
    {
        [SerializeField]
        int _unitId;

        [SerializeField]
        float _position;

        [SerializeField]
        int _lane;

        public int UnitId
        {
            get { return _unitId; }
        }

        public float Position
        {
            get { return _position; }
        }

        public int Lane
        {
            get { return _lane; }
        }
    }
}
