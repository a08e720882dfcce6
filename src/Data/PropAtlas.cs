/*
 * Describes one prop atlas by asset id and name, lists its prop entries, and loads on demand the
 * atlas prefab that holds the GameObjects. Prop lookups by id read the serialized list at any
 * time. Prefab lookups return null until Load succeeds and again after Unload.
 */
using System;
using UnityEngine;

namespace Data
{
    [Serializable]
    public class PropAtlas : AData
    {
        private PropAtlasBehaviour loadedAtlas;

        [Header("Asset")]
        [SerializeField]
        private int _assetId = -1;

        [SerializeField]
        private string _name = string.Empty;

        [Header("Assets")]
        [SerializeField]
        private PropAsset[] assets = new PropAsset[0];

        public int AssetId { get { return _assetId; } }
        public string Name { get { return _name; } }
        public int Count { get { return assets.Length; } }
        public bool IsLoaded { get { return loadedAtlas != null; } }

        /// <summary>
        /// Returns the first entry whose Id matches, or null if none does.
        /// </summary>
        public PropAsset Get(int propId)
        {
            for (int i = 0; i < assets.Length; i++)
            {
                PropAsset asset = assets[i];

                if (asset.Id == propId)
                {
                    return asset;
                }
            }

            return null;
        }

        public GameObject GetPrefab(int index)
        {
            return loadedAtlas != null ? loadedAtlas.Get(index) : null;
        }

        /// <summary>
        /// Does nothing if already loaded. If the loader returns null, loadedAtlas stays null and
        /// IsLoaded stays false, so a later call tries again; otherwise the object is cast to
        /// GameObject and searched for a PropAtlasBehaviour.
        /// </summary>
        public void Load()
        {
            if (IsLoaded)
            {
                return;
            }

            Asset asset = DataStorage.Assets.Get(_assetId);

            UnityEngine.Object data = AssetLoader.Get(asset);

            if (data != null)
            {
                loadedAtlas = ((GameObject)data).GetComponent<PropAtlasBehaviour>();
            }
        }

        /// <summary>
        /// Hands the component back to AssetLoader and clears the reference, so GetPrefab returns
        /// null until the next Load.
        /// </summary>
        public void Unload()
        {
            if (!IsLoaded)
            {
                return;
            }

            AssetLoader.Unload(loadedAtlas);
            loadedAtlas = null;
        }
    }
}
