/*
 * Holds a level's wave activation data: one LayerInformation for the wave layers themselves, and a
 * list of LayerInformation for the object layers inside them, each matched to a wave layer by id.
 */
using UnityEngine;

namespace Data
{
    [System.Serializable]
    public class WaveLayerInformation
    {
        [SerializeField]
        private LayerInformation _information = new LayerInformation();

        [SerializeField]
        private LayerInformation[] _objectLayers = new LayerInformation[0];

        public LayerInformation Information => _information;
        public LayerInformation[] ObjectLayers => _objectLayers;

        public LayerInformation.Information GetLayerInformation(int id)
        {
            return _information.GetLayer(id);
        }

        /// <summary>
        /// Returns the first object-layer information whose id matches, or null.
        /// </summary>
        public LayerInformation GetLayer(int id)
        {
            for (int a = 0; a < _objectLayers.Length; a++)
            {
                if (_objectLayers[a].Id == id)
                {
                    return _objectLayers[a];
                }
            }
            return null;
        }
    }
}
