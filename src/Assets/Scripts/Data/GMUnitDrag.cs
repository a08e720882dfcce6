/*
 * Game mode settings that list units as id and count pairs, exposed through Units.
 */
using UnityEngine;

namespace Data
{
    [System.Serializable]    
    public class GMUnitDrag : GameMode
    {
        /// <summary>
        /// Each entry pairs a unit id with how many of that unit to use.
        /// </summary>
        [System.Serializable]
        public struct Unit
        {
            public int id;
            public int count;
        }

        [PAUnit][SerializeField][Header("Unit Ids")]
        protected Unit[] _units = new Unit[0];

        public Unit[] Units => _units;
    }
}
