/*
 * Serializable base for data records that carry a read-only integer id.
 */
using System;
using UnityEngine;

namespace Data
{
    [Serializable]
    public abstract class AData 
    {
        [SerializeField]
        protected int _id;

        public int Id { get { return _id; } }
    }
}
