/*
 * Wave option that applies one scale and one time scale to every loaded wave when PostSetup runs.
 */
using UnityEngine;

namespace Data
{
    public class WaveOptionUnit : WaveOption
    {
        [SerializeField]
        [Header("Unit Modifiers")]
        float _scale = 1.0f;

        [SerializeField]
        float _timeScale = 1.0f;

        public float Scale
        {
            get { return _scale; }
        }

        public float TimeScale
        {
            get { return _timeScale; }
        }

        public override void PostSetup(WaveLoaded[] waves)
        {
            base.PostSetup(waves);

            // Values are assigned, not multiplied, so whatever a wave held before is replaced.
            for(int i = 0; i < waves.Length; ++i)
            {
                WaveLoaded wave = waves[i];
                wave.TimeScale = _timeScale;
                wave.Scale = _scale;
            }
        }
    }
}
