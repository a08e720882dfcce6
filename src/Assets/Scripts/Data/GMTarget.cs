/*
 * Game mode settings holding a wave x offset, default -10, and the number of throws available,
 * default 1.
 */
using UnityEngine;

namespace Data
{
    [System.Serializable]
    public class GMTarget : GameMode
    {
        [SerializeField]
        [PANote("Wave offset on the xAxis", false)]
        private float _xOffset = -10f;
        [SerializeField]
        [PANote("Throws available", false)]
        private int _throwsAvailable = 1;

        public float XOffset => _xOffset;
        public int ThrowsAvailable => _throwsAvailable;
    }
}
