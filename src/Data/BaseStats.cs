/*
 * Per-unit stat table indexed by EUnitStat. Any stat past the end of the array falls back to the
 * configuration's base value, and each Stat entry records whether SetValue has changed it.
 */
using UnityEngine;

namespace Data
{
    [System.Serializable]
    public class BaseStats
    {
        #region Variables

        [SerializeField]
        private Stat[] _values = new Stat[0];

        #endregion

        #region Properties

        public Stat[] Values { get { return _values; } }
        public int Count { get { return _values.Length; } }

        #endregion

        #region Methods

        public float GetValue(EUnitStat stat)
        {
            return GetValue((int)stat);
        }

        /// <summary>
        /// Example: with three stored values, index 2 returns _values[2].Value, while index 5 asks
        /// DataStorage.Configuration for stat 5. A negative index is not caught by the length check
        /// and reaches the array access.
        /// </summary>
        public float GetValue(int index)
        {
            if (_values.Length <= index)
            {
                return DataStorage.Configuration.GetBaseStatValue((EUnitStat)index);
            }

            return _values[index].Value;
        }

        #endregion

        #region Types

        [System.Serializable]
        public class Stat
        {
            #region Variables

            [SerializeField]
            private bool _isModified = false;

            [SerializeField]
            private float _value = 1;

            #endregion

            #region Properties

            public bool IsModified { get { return _isModified; } }
            public float Value { get { return _value; } }

            #endregion

            public Stat()
                : base()
            {
            }

            public Stat(float value)
                : this()
            {
                _value = value;
            }

            #region Methods

            /// <summary>
            /// Only this setter marks the stat as modified; the value constructor leaves IsModified
            /// false.
            /// </summary>
            public void SetValue(float value)
            {
                _isModified = true;
                _value = value;
            }

            #endregion
        }

        #endregion
    }
}
