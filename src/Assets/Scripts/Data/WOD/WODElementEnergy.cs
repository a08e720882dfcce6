/*
 * Drop element whose chance depends on the player's energy. Each time range maps how much energy
 * is missing to a probability, and a modifier derived from energy collected recently is added to
 * it. The range is chosen by seconds since startup. For the RangeOnce distribution the roll
 * happens once in Setup, where a failed roll clears the element and sets current to
 * Int32.MaxValue; other distributions roll on every Evaluate and fail without an Energy instance
 * or time ranges.
 */
using System;
using UnityEngine;

namespace Data
{
    [Serializable]
    public class WODElementEnergy : WODElement
    {
        [Serializable]
        public class TimeRange
        {
            [SerializeField]
            [Header("Time")]
            int _time = 0;

            [SerializeField]
            [Header("Probabilities Given Energy Left")]
            float[] _probabilities = new float[] { };

            public int Time
            {
                get { return _time; }
            }

            public float[] Probabilities
            {
                get { return _probabilities; }
            }

            /// <summary>
            /// Interpolates between neighbouring probabilities by the missing fraction of energy.
            /// With maximum 100, value 40 and five probabilities, t is 0.6, scaled to 2.4, so idx
            /// is 2, idxB is 3 and the result is p2 + 0.4 × (p3 − p2). Full energy uses the first
            /// entry and zero energy the last. The roll passes when Random.value is at most
            /// probability plus modifier, so a sum of 1 or more always passes.
            /// </summary>
            public bool Evaluate(float modifier)
            {
                if (MonoSingleton<Energy>.Instance == null || _probabilities.Length == 0)
                {
                    return false;
                }
                // energy amount
                int energyValue = MonoSingleton<Energy>.Instance.Value;
                int energyMaximum = MonoSingleton<Energy>.Instance.Maximum;
                float t = Mathf.Clamp01((energyMaximum - energyValue) / (float)energyMaximum);
                int idx = Mathf.FloorToInt(t * (_probabilities.Length - 1));
                int idxB = Mathf.Clamp(idx + 1, 0, _probabilities.Length - 1);
                float a = _probabilities[idx];
                float b = _probabilities[idxB];
                float dif = b - a;
                // Equal neighbours, including the last entry paired with itself, take b directly.
                if (Mathf.Approximately(dif, 0))
                {
                    t = 1.0f;
                }
                else
                {
                    t = Mathf.Clamp01(t * (_probabilities.Length - 1) - idx);
                }
                float probability = a + dif * t;
                return UnityEngine.Random.value <= (probability + modifier);
            }
        }

        [SerializeField]
        [Header("Time")]
        TimeRange[] _timeIntervals = new TimeRange[] { };

        /// <summary>
        /// Window passed to Energy.Collected; the energy collected within it feeds the modifier.
        /// </summary>
        [SerializeField]
        [Header("Modifier Given Energy Collected")]
        int _modifierTimeInterval = 600; // 10 minutes

        [SerializeField]
        float[] _modifiers = new float[] { };

        public TimeRange[] TimeIntervals
        {
            get { return _timeIntervals; }
        }

        public int ModifierTimeInterval
        {
            get { return _modifierTimeInterval; }
        }

        public float[] Modifiers
        {
            get { return _modifiers; }
        }

        /// <summary>
        /// A missing time range leaves the element as the base setup left it.
        /// </summary>
        public override void Setup(int index, bool isFinal) {
            base.Setup(index, isFinal);
            // evaluate if has not activated before
            if (_distributionType == EDistributionType.RangeOnce && !HasActivatedOnce)
            {
                float modifier = 0.0f;
                if (MonoSingleton<Energy>.Instance != null && _modifiers.Length > 0)
                {
                    // energy amount that has been collected in a certain amount of time
                    int energyCollected = MonoSingleton<Energy>.Instance.Collected(_modifierTimeInterval);
                    modifier = GetModifier(energyCollected);
                }
                TimeRange timeRange = GetTimeRange(Time.realtimeSinceStartup);
                if (timeRange != null && !timeRange.Evaluate(modifier))
                {
                    Clear();
                    current = Int32.MaxValue;
                    return;
                }
            }
        }

        public override bool Evaluate()
        {
            if (_distributionType == EDistributionType.RangeOnce)
            {
                return base.Evaluate();
            }
            else
            {
                float modifier = 0.0f;
                if (MonoSingleton<Energy>.Instance != null && _modifiers.Length > 0)
                {
                    // energy amount that has been collected in a certain amount of time
                    int energyCollected = MonoSingleton<Energy>.Instance.Collected(_modifierTimeInterval);
                    modifier = GetModifier(energyCollected);
                }
                TimeRange timeRange = GetTimeRange(Time.realtimeSinceStartup);
                return timeRange != null && timeRange.Evaluate(modifier);
            }
        }

        /// <summary>
        /// Maps the collected amount onto _modifiers with the same interpolation, dividing by the
        /// number of entries. With four modifiers, 2 collected gives t 0.5, scaled to 1.5, so the
        /// result is m1 + 0.5 × (m2 − m1); 4 or more collected yields the last entry. Callers only
        /// reach this when the array is non-empty.
        /// </summary>
        private float GetModifier(int collected)
        {
            float t = Mathf.Clamp01((float)collected / _modifiers.Length);
            int idx = Mathf.FloorToInt(t * (_modifiers.Length - 1));
            int idxB = Mathf.Clamp(idx + 1, 0, _modifiers.Length - 1);
            float a = _modifiers[idx];
            float b = _modifiers[idxB];
            float dif = b - a;
            if (Mathf.Approximately(dif, 0))
            {
                t = 1.0f;
            }
            else
            {
                t = Mathf.Clamp01(t * (_modifiers.Length - 1) - idx);
            }
            return a + dif * t;
        }

        /// <summary>
        /// Returns the first range whose Time is still ahead of the given time, so the order of the
        /// array decides the match. Past every threshold the last range applies, and an empty array
        /// yields null.
        /// </summary>
        private TimeRange GetTimeRange(float time)
        {
            for (int i = 0; i < _timeIntervals.Length; ++i)
            {
                TimeRange step = _timeIntervals[i];
                if (time < step.Time)
                {
                    return step;
                }
            }
            return _timeIntervals.Length > 0 ? _timeIntervals[_timeIntervals.Length - 1] : null;
        }
    }
}
