/*
 * A named group of data objects with its own id, which counts as usable when a matching active
 * entry appears in a LayerInformation.
 */
using System;
using UnityEngine;

namespace Data
{
    [System.Serializable]
    public class Layer<T> : AData where T : AData
    {
        [SerializeField]
        protected string _name = string.Empty;

        [SerializeField]
        protected T[] _objects = new T[0];

        public string Name => _name;
        public T[] Objects => _objects;
        public int Count => _objects.Length;

        public bool IsUsable(LayerInformation information)
        {
            for (int a = 0; a < information.Layers.Length; a++)
            {
                LayerInformation.Information layerInformation = information.Layers[a];
                // Any active entry with this layer's id is enough, and an inactive entry with the
                // same id does not block an active one found later.
                if (layerInformation.IsActive && layerInformation.Id == _id)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
