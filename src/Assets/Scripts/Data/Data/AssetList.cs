using UnityEngine;

namespace Data
{
    [System.Serializable]
    public class AssetList
    {
        [SerializeField]
        private Asset[] assets = new Asset[0];

        /// <summary>
        /// Gets the amount of assets
        /// </summary>
        public int Count { get { return assets.Length; } }

        /// <summary>
        /// Gets the asset with id
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        public Asset Get(int id)
        {
            // The search stops at the first asset whose Id is larger than the requested one. The
            // assets must therefore be stored in ascending Id order, or later entries are missed.
            for (int i = 0; i < assets.Length; i++)
            {
                Asset asset = assets[i];
                if (asset.Id == id)
                    return asset;
                if (asset.Id > id)
                    break;
            }

            return null;
        }

        /// <summary>
        /// Gets an asset at an index
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public Asset GetAt(int index)
        {
            // Indices outside 0..Count-1 return null instead of throwing.
            if (index > -1 && index < assets.Length)
                return assets[index];
            return null;
        }
    }
}
