/*
 * Groups several generator patterns in one array that grows through AddPattern.
 */
using System;
using UnityEngine;

namespace Data
{
    [Serializable]
    public class MultiGeneratorPattern
    {
        protected GeneratorPattern _current;

        protected GeneratorPattern[] _patterns = new GeneratorPattern[] { };

        public GeneratorPattern[] Patterns
        {
            get { return _patterns; }
        }

        public void AddPattern(GeneratorPattern pattern)
        {
            // The field is passed by reference so the helper can replace the array; Patterns
            // returns the replaced array from then on.
            ArrayUtility.Add(ref _patterns, pattern);
        }
    }
}
