/*
 * Describes a spawn pattern as a list of positions, each pairing a position along the lane with a
 * lane index and a unit id, plus a time and wave type read through properties. Patterns can be
 * built one position at a time, checked for whether every position uses the same unit, and
 * compared by layout.
 */
using System;
using UnityEngine;

namespace Data
{
    [Serializable]
    public class GeneratorPattern
    {
        [SerializeField]
        protected PatternPosition[] _positions = new PatternPosition[] { };

        [SerializeField]
        private float _time = 0.0f;

        [SerializeField]
        private EWaveType _waveType = EWaveType.EndDelay;

        public GeneratorPattern()
        {

        }

        public GeneratorPattern(PatternPosition[] positions)
        {
            _positions = positions;
        }

        public PatternPosition[] Positions
        {
            get { return _positions; }
        }

        public EWaveType WaveType
        {
            get { return _waveType; }
        }

        public float Time
        {
            get { return _time; }
        }

        public void AddToPositions(PatternPosition pos)
        {
            ArrayUtility.Add(ref _positions, pos);
        }

        /// <summary>
        /// Expects at least one position, since the first unit id is read before the loop. It
        /// returns true when every entry matches that id, so ids 3,3,3 give true and 3,3,4 give
        /// false.
        /// </summary>
        public bool IsSingleUnit()
        {
            int id = _positions[0].unitId;
            for(int i = 0; i < _positions.Length; ++i)
            {
                if (id != _positions[i].unitId)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Only exact GeneratorPattern instances compare equal. Positions are matched pairwise in
        /// order on position and lane, so unit ids, time and wave type don't affect equality, and
        /// the same points in another order count as different.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null || obj.GetType() != typeof(GeneratorPattern)) return false;
            GeneratorPattern gp = (GeneratorPattern)obj;
            if (_positions.Length != gp._positions.Length) return false;
            for (int i = 0; i < _positions.Length; ++i)
            {
                PatternPosition a = _positions[i];
                PatternPosition b = gp._positions[i];
                if (a.position != b.position) return false;
                if (a.lane != b.lane) return false;
            }
            return true;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }

    public struct PatternPosition
    {
        public float position;
        public int lane;
        public int unitId;

        public PatternPosition(float pos, int lane, int unitId)
        {
            this.position = pos;
            this.lane = lane;
            this.unitId = unitId;
        }
    }
}
