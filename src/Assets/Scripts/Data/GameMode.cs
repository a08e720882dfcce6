/*
 * Base game mode data holding an asset id, which defaults to -1.
 */
using UnityEngine;

namespace Data
{
    [System.Serializable]
    public class GameMode
    {
        [SerializeField][Header("Asset")]
        protected int _assetId = -1;

        public int AssetId => _assetId;
    }
}
