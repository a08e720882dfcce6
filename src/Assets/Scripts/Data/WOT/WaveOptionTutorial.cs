/*
 * Wave option that stores a tutorial id and a wave id, both -1 by default; its PostSetup and
 * Restart overrides only call the base hooks, which do nothing.
 */
using System;
using UnityEngine;

namespace Data
{
    [Serializable]
    public class WaveOptionTutorial : WaveOption
    {
        [SerializeField]
        [Header("Tutorial")]
        int _tutorialId = -1;

        [SerializeField]
        int _waveId = -1;

        public int TutorialId
        {
            get { return _tutorialId; }
        }

        public int WaveId
        {
            get { return _waveId; }
        }

        public override void PostSetup(WaveLoaded[] waves)
        {
            base.PostSetup(waves);
        }

        public override void Restart(WaveLoaded[] waves)
        {
            base.Restart(waves);

        }
    }
}
