using UnityEngine;

namespace Data
{
    /// <summary>
    /// Asset object to load later and test for being changed
    /// </summary>
    [System.Serializable]
    public class Asset : AData
    {
        /// <summary>
        /// Asset type
        /// </summary>
        [SerializeField]
        private EAssetType _type;

        /// <summary>
        /// Asset location
        /// </summary>
        [SerializeField]
        private EAssetLocation _location;

        /// <summary>
        /// Path with asset
        /// </summary>
        [SerializeField]
        private string _path = string.Empty;

        /// <summary>
        /// The location with asset
        /// </summary>
        public string Path { get { return _path; } }

        /// <summary>
        /// Gets the asset type
        /// </summary>
        public EAssetType Type { get { return _type; } }

        /// <summary>
        /// Gets the asset location
        /// </summary>
        public EAssetLocation Location { get { return _location; } }
    }
}
