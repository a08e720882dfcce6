/*
 * Serialized settings for one wave layer: wave type, time, condition type (all killed by default),
 * and optional scale and time scale. The custom values only take effect when _useCustomOptions is
 * set; otherwise Scale and TimeScale report 1, so a layer with _scale 2 and custom options off
 * still reads as 1.
 */
using System;
using UnityEngine;

namespace Data
{
    [Serializable]
    public class WaveLayer : Layer<WaveObjectLayer>
    {
        [SerializeField]
        [Header("Type")]
        EWaveType _type;

        [SerializeField]
        float _time;

        [SerializeField]
        [Header("Options")]
        bool _useCustomOptions;

        [SerializeField]
        EWaveConditionType _conditionType = EWaveConditionType.AllKilled;

        [SerializeField]
        float _scale = 1.0f;

        [SerializeField]
        float _timeScale = 1.0f;


        public EWaveType Type
        {
            get { return _type; }
        }

        public EWaveConditionType ConditionType
        {
            get { return _conditionType; }
        }

        public float Time
        {
            get { return _time; }
        }

        public bool UseCustomOptions
        {
            get { return _useCustomOptions; }
        }

        public float Scale
        {
            get { return _useCustomOptions ? _scale : 1.0f; }
        }

        public float TimeScale
        {
            get { return _useCustomOptions ? _timeScale : 1.0f; }
        }
    }
}
