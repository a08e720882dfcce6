/*
 * Control settings for the player: vertical position bounds, the line sample count and spacing, a
 * line fade time, and per-environment line colours. It overrides LayerName so that the inherited
 * Layer getter resolves the "Player" layer, and it sets the component name "PlayerControls".
 */
using System;
using UnityEngine;

namespace Data
{
    [Serializable]
    public class ControlBehaviourPlayer : ControlBehaviour
    {
        #region Variables

        /// <summary>
        /// Both Y bounds default to 0 until set in the inspector.
        /// </summary>
        [SerializeField]
        protected float _maxYPosition;

        [SerializeField]
        protected float _minYPosition;

        // Samples
        [Header("Samples")]
        [SerializeField]
        protected int _initialSampleCount = 256;

        [SerializeField]
        protected float _distanceBetweenSamples = 0.25f;

        // Line
        [Header("Line")]
        [SerializeField]
        protected LineSettings[] _settings = new LineSettings[0];

        [SerializeField]
        protected float _lineFadeTime = 0.5f;

        #endregion

        #region Properties

        public int InitialSampleCount { get { return _initialSampleCount; } }
        public float DistanceBetweenSamples { get { return _distanceBetweenSamples; } }
        public LineSettings[] settings { get { return _settings; } }
        public float LineFadeTime { get { return _lineFadeTime; } }

        public float MaxYPosition { get { return _maxYPosition; } }
        public float MinYPosition { get { return _minYPosition; } }
        protected override string LayerName { get { return "Player"; } }

        #endregion

        public ControlBehaviourPlayer()
            : base()
        {
            _componentName = "PlayerControls";
        }

        #region Methods

        /// <summary>
        /// Linear search that returns the first entry with a matching environment id. When none
        /// matches, it returns a new LineSettings with the default id and a white colour rather
        /// than null. Example: with entries for ids 1 and 3, a request for 2 gets the white
        /// default.
        /// </summary>
        public LineSettings GetSettings(int environmentId)
        {
            for (int i = 0; i < _settings.Length; i++)
            {
                LineSettings ls = _settings[i];

                if (ls.EnvironmentId == environmentId)
                {
                    return ls;
                }
            }

            return new LineSettings();
        }

        #endregion

        #region Types

        /// <summary>
        /// Pairs an environment id with a line colour, which is white by default.
        /// </summary>
        [Serializable]
        public class LineSettings
        {
            [SerializeField]
            private int _environmentId;

            [SerializeField]
            private Color _color = Color.white;

            public int EnvironmentId { get { return _environmentId; } }
            public Color Color { get { return _color; } }
        }

        #endregion
    }
}
