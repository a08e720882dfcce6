/*
 * Serialized array of objectives with lookup by Id or by position.
 */
using System;
using UnityEngine;

namespace Data
{
    [Serializable]
    public class ObjectiveList
    {
        public int Count
        {
            get { return objectives.Length; }
        }

        [SerializeField]
        Objective[] objectives = new Objective[0];

        /// <summary>
        /// Linear scan that returns the first objective with the id, or null when none matches.
        /// </summary>
        public Objective Get(int id)
        {
            for (int i = 0; i < objectives.Length; ++i)
            {
                Objective objective = objectives[i];
                if (objective.Id == id)
                {
                    return objective;
                }
            }
            return null;
        }

        /// <summary>
        /// Indices at or past the end return null rather than throwing.
        /// </summary>
        public Objective GetAt(int index)
        {
            if (index < objectives.Length)
            {
                return objectives[index];
            }
            return null;
        }
    }
}
