/*
 * Holds one serialized numeric modifier, either additive or multiplicative, together with a
 * permanence flag, and applies the modifier to an input value through Add.
 */
using System;
using UnityEngine;

namespace Data
{
    [Serializable]
    public class Modifier
    {
        public enum ModType
        {
            Addition,
            Multiplication
        }

        [SerializeField]
        ModType _type;

        [SerializeField]
        float _value = 1.0f;

        [SerializeField]
        bool _permanent = true;

        public Modifier()
        {
        }

        public Modifier(ModType type, float value, bool permanent = true)
        {
            _type = type;
            _value = value;
            _permanent = permanent;
        }

        public ModType Type
        {
            get { return _type; }
        }

        public float Value
        {
            get { return _value; }
        }

        public bool Permanent
        {
            get { return _permanent; }
        }

        /// <summary>
        /// Addition returns the value plus the stored amount, and any other type multiplies. A
        /// default-constructed modifier (Addition, 1.0) turns 10 into 11, while Multiplication with
        /// 1.5 turns 10 into 15.
        /// </summary>
        public float Add(float value)
        {
            if (_type == ModType.Addition)
            {
                return value + _value;
            }
            else
            {
                return value * _value;
            }
        }
    }
}
