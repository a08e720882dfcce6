/*
 * Serializable list of Unit definitions with a linear search by id that returns the first match or
 * null.
 */
using System;
using UnityEngine;

namespace Data {
    [Serializable]
    public class UnitList {

        [SerializeField]
        private Unit[] _units = new Unit[0];

        public Unit[] Units {
            get { return _units; }
        }

        public int Count {
            get { return _units.Length; }
        }
 
        public Unit Get(int id) {
            for (int i = 0; i < _units.Length; ++i) {
                Unit unit = _units[i];

                if (unit.Id.Equals(id)) {
                    return unit;
                }
            }

            return null;
        }

    }
}
