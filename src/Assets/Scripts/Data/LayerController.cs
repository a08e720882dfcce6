/*
 * LayerInformation is a list of entries, each with an id and an active flag, that decides which
 * Layer<T> groups are switched on. LayerUtility uses it to pick layers or to gather their objects,
 * always matching a layer to an entry by id. GetAvailableLayers keeps the order of the layers
 * array, while GetActiveObjects follows the order of the information entries, so the two can list
 * the same layers in different orders.
 */
using UnityEngine;
using Data;
using System;
using System.Collections.Generic;

namespace Data
{
    [System.Serializable]
    public class LayerInformation : AData
    {
        [System.Serializable]
        public class Information : AData
        {
            [SerializeField]
            private bool _active = false;

            public bool IsActive => _active;
        }

        [SerializeField]
        private Information[] _layers = new Information[0];

        public Information[] Layers => _layers;

        /// <summary>
        /// Returns the first entry with the id, or null when there is none.
        /// </summary>
        public Information GetLayer(int layerId)
        {
            for (int a = 0; a < _layers.Length; a++)
            {
                if (_layers[a].Id == layerId)
                {
                    return _layers[a];
                }
            }
            return null;
        }
    }

    public static class LayerUtility
    {
        /// <summary>
        /// Checks for the id among the layers themselves and ignores any active flags.
        /// </summary>
        public static bool Exists<T>(Layer<T>[] layers, int layerId) where T : AData
        {
            for (int a = 0; a < layers.Length; a++)
            {
                if (layers[a].Id == layerId)
                {
                    return true;
                }
            }
            return false;
        }

        public static bool Exists(LayerInformation[] layers, int layerId)
        {
            for (int a = 0; a < layers.Length; a++)
            {
                if (layers[a].Id == layerId)
                {
                    return true;
                }
            }
            return false;
        }

        public static Layer<T>[] GetAvailableLayers<T>(Layer<T>[] layers, LayerInformation information) where T : AData
        {
            List<Layer<T>> results = new List<Layer<T>>();
            for (int a = 0; a < layers.Length; a++)
            {
                Layer<T> layer = layers[a];
                if (layer.IsUsable(information))
                {
                    results.Add(layer);
                }
            }
            return results.ToArray();
        }

        public static T[] GetActiveObjects<T>(Layer<T>[] layers, LayerInformation information) where T : AData
        {
            // 64 is only the initial capacity; the list grows as needed.
            List<T> result = new List<T>(64);

            // Walking the information entries rather than the layers means an active id listed
            // twice adds that layer's objects twice, and an active id with no matching layer is
            // skipped.
            for (int a = 0; a < information.Layers.Length; a++)
            {
                LayerInformation.Information info = information.Layers[a];
                Layer<T> layer = null;
                if (info.IsActive && TryGet<T>(layers, info.Id, out layer))
                {
                    result.AddRange(layer.Objects);
                }
            }

            return result.ToArray();
        }

        /// <summary>
        /// Returns the first layer with the id; on failure the out parameter is set to null.
        /// </summary>
        private static bool TryGet<T>(Layer<T>[] layers, int layerId, out Layer<T> layer) where T : AData
        {
            for (int a = 0; a < layers.Length; a++)
            {
                layer = layers[a];
                if (layer.Id == layerId)
                {
                    return true;
                }
            }

            layer = null;
            return false;
        }
    }
}
