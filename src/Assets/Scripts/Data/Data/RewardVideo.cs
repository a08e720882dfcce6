using UnityEngine;

namespace Data
{
    /// <summary>
    /// Reward video with cooldown for daily reward
    /// </summary>
    [System.Serializable]
    public class RewardVideo
    {
        /// <summary>
        /// Type
        /// </summary>
        [SerializeField]
        public ERewardType rewardType;

        /// <summary>
        /// Placement
        /// </summary>
        [SerializeField]
        private AdPlacement adPlacement;

        /// <summary>
        /// Placement
        /// </summary>
        public AdPlacement Placement { get { return adPlacement; } }

        /// <summary>
        /// Minutes to wait
        /// </summary>
        [SerializeField]
        public int cooldownMinutes;

        /// <summary>
        /// Gives soft currency on video watched
        /// </summary>
        [SerializeField]
        public int softCurrencyReward;

        /// <summary>
        /// Gives consumable on video watched
        /// </summary>
        [SerializeField]
        public int consumableId = -1;

        /// <summary>
        /// Gives consumable on video watched
        /// </summary>
        [SerializeField]
        public int consumableAmount;

        /// <summary>
        /// Add energy on video watched
        /// </summary>
        [SerializeField]
        public int energyAmount;

        /// <summary>
        /// Constructor
        /// </summary>
        public RewardVideo()
        {
            // Init ad placement
            adPlacement = new AdPlacement();
            // Every new entry gets a usable placement of the reward video type. ToString and
            // Placement read adPlacement without a null check.
            adPlacement.placement = EAdPlacement.defaultPlacement;
            adPlacement.type = EAdType.RewardVideo;
            adPlacement.adTag = string.Empty;
        }

        /// <summary>
        /// Print the content of the class
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            // A null or empty tag is printed as "Empty".
            return "RewardType: " + rewardType.ToString() + "Tag: " + (string.IsNullOrEmpty(adPlacement.adTag) ? "Empty" : adPlacement.adTag) + "AdPlacement: " + adPlacement.placement.ToString() + "Cooldown: " + cooldownMinutes + "SoftCurrencyReward: " + softCurrencyReward + "ConsumableId: " + consumableId + "ConsumableAmount: " + consumableAmount + "EnergyAmount: " + energyAmount;
        }
    }
}
