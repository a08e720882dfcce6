/*
 * Serialized list of prop atlases, with lookups by atlas id or by position. Two-step lookups find
 * an atlas first and then a prop or its prefab inside it.
 */
using System;
using UnityEngine;

namespace Data
{
    [Serializable]
    public class PropList
    {
        #region Variables

        [SerializeField]
        private PropAtlas[] atlases = new PropAtlas[0];

        #endregion

        #region Properties

        public int Count { get { return atlases.Length; } }

        #endregion

        #region Methods

        public PropAtlas GetAtlas(int atlasId)
        {
            for (int i = 0; i < atlases.Length; i++)
            {
                PropAtlas atl = atlases[i];

                if (atl.Id == atlasId)
                {
                    return atl;
                }
            }

            return null;
        }

        /// <summary>
        /// Only the upper bound is checked, so a negative index reaches the array access.
        /// </summary>
        public PropAtlas GetAtlasAt(int index)
        {
            return index < atlases.Length ? atlases[index] : null;
        }

        public PropAsset Get(int atlasId, int propId)
        {
            PropAtlas atlas = GetAtlas(atlasId);
            return atlas != null ? atlas.Get(propId) : null;
        }

        /// <summary>
        /// Example: atlas 2 and prop 7 find atlas 2, then its entry with Id 7, then use that
        /// entry's PrefabIndex. The result is null if either lookup fails or if the atlas has not
        /// been loaded.
        /// </summary>
        public GameObject GetPrefab(int atlasId, int propId)
        {
            PropAtlas atlas = GetAtlas(atlasId);

            if (atlas == null)
            {
                return null;
            }

            PropAsset asset = atlas.Get(propId);
            return asset != null ? atlas.GetPrefab(asset.PrefabIndex) : null;
        }

        #endregion
    }
}
