using UnityEngine;

namespace Data
{
    /// <summary>
    /// Ad placement
    /// </summary>
    [System.Serializable]
    public class AdPlacement
    {
        /// <summary>
        /// Placement
        /// </summary>
        [SerializeField]
        public EAdPlacement placement;

        /// <summary>
        /// Ad type
        /// </summary>
        [SerializeField]
        public EAdType type;

        /// <summary>
        /// Ad tag
        /// </summary>
        [SerializeField]
        public string adTag;
    }
}
