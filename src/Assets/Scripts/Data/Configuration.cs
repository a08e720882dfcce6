using UnityEngine;

namespace Data
{
    /// <summary>
    /// Configuration
    /// </summary>
    [System.Serializable]
    public class Configuration
    {
        /// <summary>
        /// Wait time for the splash screen
        /// </summary>
        [SerializeField, Header("Splash")]
        private float _splashWaitTime = 2f;

        /// <summary>
        /// Default start currency
        /// </summary>
        [SerializeField, Header("Player")]
        private Price _defaultStartCurrency = new Price();

        /// <summary>
        /// Gets or sets the soft currency name
        /// </summary>
        [SerializeField, System.Obsolete]
        private string _softCurrencyName = string.Empty;

        /// <summary>
        /// Default player level
        /// </summary>
        [SerializeField]
        private int _defaultPlayerLevel = 1;

        /// <summary>
        /// Default weapon to unlock
        /// </summary>
        [SerializeField]
        private int _defaultWeaponId = 0;

        /// <summary>
        /// Default outfit to unlock
        /// </summary>
        [SerializeField]
        private int _defaultOutfitId = 0;

        /// <summary>
        /// Product descriptions
        /// </summary>
        [SerializeField, Header("IAP")]
        private ProductContent[] _productDescriptions = new ProductContent[4];

        /// <summary>
        /// The energy name
        /// </summary>
        [SerializeField, Header("Energy"), System.Obsolete]
        private string _energyName = string.Empty;

        /// <summary>
        /// Gets or sets the energy price
        /// </summary>
        [SerializeField]
        private Price _energyPrice = new Price();

        /// <summary>
        /// Gets or sets the restore time for energy
        /// </summary>
        [SerializeField]
        private int _energyRegenerationTime = 300;

        /// <summary>
        /// Default energy to start with
        /// </summary>
        [SerializeField]
        private int _defaultEnergyCount = 5;

        /// <summary>
        /// Default energy to start with
        /// </summary>
        [SerializeField]
        private int _defaultMaximumEnergyCount = 5;

        /// <summary>
        /// The amount of energy to start with
        /// </summary>
        [SerializeField]
        private int _energyFreeCount = 1;

        /// <summary>
        /// The world for notification
        /// </summary>
        [SerializeField, Header("Notifications")]
        private int _worldNotificationId = -1;

        /// <summary>
        /// The world shopkeeper notification
        /// </summary>
        [SerializeField]
        private int _levelNotificationId = -1;

        /// <summary>
        /// The world for shopkeeper
        /// </summary>
        [SerializeField, Header("Shopkeeper")]
        private int _worldShopkeeperId = -1;

        /// <summary>
        /// The world shopkeeper 
        /// </summary>
        [SerializeField]
        private int _levelShopkeeperId = -1;

        /// <summary>
        /// All prices for revival in sequences
        /// </summary>
        [SerializeField, Header("Revive")]
        private Price[] _revivePrices = new Price[5];

        /// <summary>
        /// Max star per level
        /// </summary>
        [SerializeField, Header("World")]
        private int _maxStars = 3;

        /// <summary>
        /// Default environment
        /// </summary>
        [SerializeField]
        private int _defaultEnvironmentId = 0;

        /// <summary>
        /// Default unit base stats
        /// </summary>
        [SerializeField, Header("Unit")]
        private BaseStats _unitBaseStats = new BaseStats();

        /// <summary>
        /// Increase per extra kill
        /// </summary>
        [SerializeField, Header("Points")]
        private int _pointIncreasePerExtraKill = 25;

        /// <summary>
        /// Points for elemental kill
        /// </summary>
        [SerializeField]
        private int _pointPowerKill = 200;

        /// <summary>
        /// Points for explosion kill
        /// </summary>
        [SerializeField]
        private int _pointExplosionKill = 200;

        /// <summary>
        /// Points awards for quad/normal berzerk attack
        /// </summary>
        [SerializeField]
        private int _pointBerzerkerKill = 200;

        /// <summary>
        /// Points awards for resolving trap (unused)
        /// </summary>
        [SerializeField]
        private int _pointTrapKill = 200;

        /// <summary>
        /// Points awards for Long shot
        /// </summary>
        [SerializeField]
        private int _pointLongshot = 150;

        /// <summary>
        /// Points awards for Close encounter
        /// </summary>
        [SerializeField]
        private int _pointCloseEncounter = 150;

        /// <summary>
        /// Points awards for Headshot
        /// </summary>
        [SerializeField]
        private int _pointPrecisionShot = 100;

        /// <summary>
        /// Points awards for Bash
        /// </summary>
        [SerializeField]
        private int _pointBash = 10;

        /// <summary>
        /// Min kill count for multi kill
        /// </summary>
        [SerializeField, Header("Points Multiplier")]
        private int _pointMultiKillCount = 3;

        /// <summary>
        /// Points for a multi kill. The defaults in this group rise together: kill counts 3, 6 and
        /// 8 pair with points 100, 250 and 500 for multi, monster and ultra kill. Unity keeps the
        /// values saved in the asset, so editing these initializers does not change data that has
        /// already been serialized.
        /// </summary>
        [SerializeField]
        private int _pointMultiKillPoints = 100;

        /// <summary>
        /// Min kill count for monster kill
        /// </summary>
        [SerializeField]
        private int _pointMonsterKillCount = 6;

        /// <summary>
        /// Points award for monster
        /// </summary>
        [SerializeField]
        private int _pointMonsterKillPoints = 250;

        /// <summary>
        /// Min kill count for ultra kill
        /// </summary>
        [SerializeField]
        private int _pointUltraKillCount = 8;

        /// <summary>
        /// Points award for ultra kill
        /// </summary>
        [SerializeField]
        private int _pointUltraKillPoints = 500;

        /// <summary>
        /// Settings for drop items / monsters
        /// </summary>
        [SerializeField, Header("Drop")]
        private WaveOptionDrop _optionDrop = new WaveOptionDrop();

        /// <summary>
        /// Gets or sets the distance of the drop
        /// </summary>
        [SerializeField]
        private float _itemDropDistance = 1.5f;

        /// <summary>
        /// Gets or sets the delay of the drop
        /// </summary>
        [SerializeField]
        private float _itemDropDelay = 0.1f;

        /// <summary>
        /// Gets or sets the total delay of the drop
        /// </summary>
        [SerializeField]
        private float _itemDropTime = 2f;

        /// <summary>
        /// Gets or sets the final drop time
        /// </summary>
        [SerializeField]
        private float _itemFinalDropTime = 2f;

        /// <summary>
        /// Gets or sets the trap x position
        /// </summary>
        [SerializeField]
        private float _trapXPosition = -10f;

        /// <summary>
        /// Time to wait for the next daily consumable
        /// </summary>
        [SerializeField, Header("Daily Chest")]
        private int _dailyChestMinutes = 24;

        /// <summary>
        /// When the chest opens we add another chance so the user can get another item
        /// </summary>
        [SerializeField]
        private float _dailyConsumableDropChance;

        /// <summary>
        /// What to unlock for a world
        /// </summary>
        [SerializeField]
        private int _dailyUnlockWorldId = 0;

        /// <summary>
        /// What to unlock for a level
        /// </summary>
        [SerializeField]
        private int _dailyUnlockLevelId = 4;

        /// <summary>
        /// Amount of soft currency award (no bonus)
        /// </summary>
        [SerializeField]
        private int _dailySoftCurrency = 250;

        /// <summary>
        /// Amount of consumables to drop with the chest
        /// </summary>
        [SerializeField]
        private int _DailyConsumableAmount = 1;

        /// <summary>
        /// All possible outcomes
        /// </summary>
        [SerializeField]
        private DailyProduct[] _dailyContent = new DailyProduct[0];

        /// <summary>
        /// All gift
        /// </summary>
        [SerializeField, Header("Gifts")]
        private DailyProduct[] _gifts = new DailyProduct[0];

        /// <summary>
        /// Time to when another gift can be send
        /// </summary>
        [SerializeField]
        private int _secondsBetweenGiftSend;

        /// <summary>
        /// Should the 'rate my app' dialog popup?
        /// </summary>
        [SerializeField, Header("Rate My App")]
        private bool _useRateMyApp = false;

        /// <summary>
        /// When to ask for weapons
        /// </summary>
        [SerializeField]
        private int _rateMyAppAfterWorldId;

        /// <summary>
        /// When to ask
        /// </summary>
        [SerializeField]
        private int _rateMyAppAfterLevelId = 4;

        /// <summary>
        /// Should the 'rate my app' dialog popup?
        /// </summary>
        [SerializeField]
        private bool _rateMyAppOnLevelSucces = false;

        /// <summary>
        /// When to ask again for rate my app in minutes
        /// </summary>
        [SerializeField]
        private int _rateMyAppAskTimeInMinutes = 30;

        /// <summary>
        /// The minimum distance before it throws a ranged weapon
        /// </summary>
        [SerializeField, Header("Game")]
        private float _minimumDistanceToThrowWeapon = 2f;

        /// <summary>
        /// The minimum distance of the weapon, before an old sample is removed
        /// </summary>
        [SerializeField]
        private float _minimumDistanceSampleRemoval = 2f;

        /// <summary>
        /// Min distance to throw
        /// </summary>
        [SerializeField]
        private float _longThrowDistance = 10;

        /// <summary>
        /// Count of lanes
        /// </summary>
        [SerializeField]
        private int _laneCount = 6;

        /// <summary>
        /// The x distance between the lanes
        /// </summary>
        [SerializeField]
        private float _laneXDistance = 1f;

        /// <summary>
        /// The y distance between the lanes
        /// </summary>
        [SerializeField]
        private float _laneYDistance = 2.2f;

        /// <summary>
        /// The direction where the lane spawns
        /// </summary>
        [SerializeField]
        private ELaneSpawnPosition _laneSpawnPosition;

        /// <summary>
        /// Y start offset for spawn position
        /// </summary>
        [SerializeField]
        private float _laneYStartPosition;

        /// <summary>
        /// The speed of the player when spawning
        /// </summary>
        [SerializeField]
        private float _spawnMovementSpeed = 2f;

        /// <summary>
        /// The length of the lanes
        /// </summary>
        [SerializeField]
        private float _laneXLength = 10f;

        /// <summary>
        /// Time for last spawn
        /// </summary>
        [SerializeField]
        private float _firstLevelCoinDuration = 10f;

        /// <summary>
        /// The time for auto pickup for first game
        /// </summary>
        [SerializeField]
        private float _firstLevelAutoPickUpTime = 8f;

        /// <summary>
        /// Where the flower dissapears
        /// </summary>
        [SerializeField, Header("Flowers")]
        private float _flowerXPosition = -11f;

        /// <summary>
        /// Where the flower encounter is
        /// </summary>
        [SerializeField]
        private float _flowerCloseEncounter = 2f;

        /// <summary>
        /// Default sfx volume
        /// </summary>
        [SerializeField, Header("Audio")]
        private float _defaultSfxVolume = 1f;

        /// <summary>
        /// Default music volume
        /// </summary>
        [SerializeField]
        private float _defaultMusicVolume = 1f;

        /// <summary>
        /// What to unlock when the login is successful
        /// </summary>
        [SerializeField, Header("Facebook login reward")]
        private int _loginRewardEquipmentId = 0;

        /// <summary>
        /// Data for reward videos
        /// </summary>
        [SerializeField, Header("Reward video ads")]
        private RewardVideo[] _rewardVideos = new RewardVideo[0];

        /// <summary>
        /// Wait time for the splash screen
        /// </summary>
        public float SplashWaitTime { get { return _splashWaitTime; } }

        /// <summary>
        /// Gets or sets the hard currency amount to start with
        /// </summary>
        public Price DefaultStartCurrency { get { return _defaultStartCurrency; } }

        /// <summary>
        /// Gets or sets the soft currency name
        /// </summary>
        [System.Obsolete]
        public string SoftCurrencyName { get { return _softCurrencyName; } }

        /// <summary>
        /// Gets or sets the default player level
        /// </summary>
        public int DefaultPlayerLevel { get { return _defaultPlayerLevel; } }

        /// <summary>
        /// Gets or sets the index for the default weapon to unlock
        /// </summary>
        public int DefaultWeaponId { get { return _defaultWeaponId; } }

        /// <summary>
        /// Gets or sets the index for the default outfit to unlock
        /// </summary>
        public int DefaultOutfitId { get { return _defaultOutfitId; } }

        /// <summary>
        /// Gets the product descriptions
        /// </summary>
        public ProductContent[] ProductDescriptions { get { return _productDescriptions; } }

        /// <summary>
        /// Gets the energy name
        /// </summary>
        [System.Obsolete]
        public string EnergyName { get { return _energyName; } }

        /// <summary>
        /// Gets or sets the energy price
        /// </summary>
        public Price EnergyPrice { get { return _energyPrice; } }

        /// <summary>
        /// Gets the restore time for energy
        /// </summary>
        public int EnergyRegenerationTime { get { return _energyRegenerationTime; } }

        /// <summary>
        /// Gets or sets the default energy to start with
        /// </summary>
        public int DefaultEnergyCount { get { return _defaultEnergyCount; } }

        /// <summary>
        /// Gets or sets the maximum energy to start with
        /// </summary>
        public int DefaultMaximumEnergyCount { get { return _defaultMaximumEnergyCount; } }

        /// <summary>
        /// The amount of energy to start with
        /// </summary>
        public int EnergyFreeCount { get { return _energyFreeCount; } }

        /// <summary>
        /// The world for notification
        /// </summary>
        public int WorldNotificationId { get { return _worldNotificationId; } }

        /// <summary>
        /// The world shopkeeper notification
        /// </summary>
        public int LevelNotificationId { get { return _levelNotificationId; } }

        /// <summary>
        /// The world for shopkeeper
        /// </summary>
        public int WorldShopkeeperId { get { return _worldShopkeeperId; } }

        /// <summary>
        /// The world shopkeeper 
        /// </summary>
        public int LevelShopkeeperId { get { return _levelShopkeeperId; } }

        /// <summary>
        /// All prices for revival in sequences
        /// </summary>
        public Price[] RevivePrices { get { return _revivePrices; } }

        /// <summary>
        /// Max star per level
        /// </summary>
        public int MaxStars { get { return _maxStars; } }

        /// <summary>
        /// Default environment
        /// </summary>
        public int DefaultEnvironmentId { get { return _defaultEnvironmentId; } }

        /// <summary>
        /// Default unit base stats
        /// </summary>
        public BaseStats UnitBaseStats { get { return _unitBaseStats; } }

        /// <summary>
        /// Increase per extra kill
        /// </summary>
        public int PointIncreasePerExtraKill { get { return _pointIncreasePerExtraKill; } }

        /// <summary>
        /// Points for elemental kill
        /// </summary>
        public int PointPowerKill { get { return _pointPowerKill; } }

        /// <summary>
        /// Points for explosion kill
        /// </summary>
        public int PointExplosionKill { get { return _pointExplosionKill; } }

        /// <summary>
        /// Points awards for quad/normal berzerk attack
        /// </summary>
        public int PointBerzerkerKill { get { return _pointBerzerkerKill; } }

        /// <summary>
        /// Points awards for resolving trap (unused)
        /// </summary>
        public int PointTrapKill { get { return _pointTrapKill; } }

        /// <summary>
        /// Points awards for Long shot
        /// </summary>
        public int PointLongshot { get { return _pointLongshot; } }

        /// <summary>
        /// Points awards for Close encounter
        /// </summary>
        public int PointCloseEncounter { get { return _pointCloseEncounter; } }

        /// <summary>
        /// Points awards for Headshot
        /// </summary>
        public int PointPrecisionShot { get { return _pointPrecisionShot; } }

        /// <summary>
        /// Points awards for Bash
        /// </summary>
        public int PointBash { get { return _pointBash; } }

        /// <summary>
        /// Points for a multikill
        /// </summary>
        public int PointMultiKillCount { get { return _pointMultiKillCount; } }

        /// <summary>
        /// Points for a multikill
        /// </summary>
        public int PointMultiKillPoints { get { return _pointMultiKillPoints; } }

        /// <summary>
        /// Points for monster kill
        /// </summary>
        public int PointMonsterKillCount { get { return _pointMonsterKillCount; } }

        /// <summary>
        /// Points awards for monster kill
        /// </summary>
        public int PointMonsterKillPoints { get { return _pointMonsterKillPoints; } }

        /// <summary>
        /// Points for ultra kill
        /// </summary>
        public int PointUltraKillCount { get { return _pointUltraKillCount; } }

        /// <summary>
        /// Points awards for ultra kill
        /// </summary>
        public int PointUltraKillPoints { get { return _pointUltraKillPoints; } }

        /// <summary>
        /// Settings for drop items / monsters
        /// </summary>
        public WaveOptionDrop OptionDrop { get { return _optionDrop; } }

        /// <summary>
        /// Gets or sets the distance of the drop
        /// </summary>
        public float ItemDropDistance { get { return _itemDropDistance; } }

        /// <summary>
        /// Gets or sets the delay of the drop
        /// </summary>
        public float ItemDropDelay { get { return _itemDropDelay; } }

        /// <summary>
        /// Gets or sets the total delay of the drop
        /// </summary>
        public float ItemDropTime { get { return _itemDropTime; } }

        /// <summary>
        /// Gets or sets the final drop time
        /// </summary>
        public float ItemFinalDropTime { get { return _itemFinalDropTime; } }

        /// <summary>
        /// Gets or sets the trap x position
        /// </summary>
        public float TrapXPosition { get { return _trapXPosition; } }

        /// <summary>
        /// Time to wait for the next daily consumable
        /// </summary>
        public int DailyChestMinutes { get { return _dailyChestMinutes; } }

        /// <summary>
        /// What to unlock for a world
        /// </summary>
        public int DailyUnlockWorldId { get { return _dailyUnlockWorldId; } }

        /// <summary>
        /// What to unlock for a level
        /// </summary>
        public int DailyUnlockLevelId { get { return _dailyUnlockLevelId; } }

        /// <summary>
        /// Amount of soft currency award (no bonus)
        /// </summary>
        public int DailySoftCurrency { get { return _dailySoftCurrency; } }

        /// <summary>
        /// Amount of consumables to drop with the chest
        /// </summary>
        public int DailyConsumableAmount { get { return _DailyConsumableAmount; } }

        /// <summary>
        /// When the chest opens we add another chance so the user can get another item
        /// </summary>
        public float DailyConsumableDropChance { get { return _dailyConsumableDropChance; } }

        /// <summary>
        /// All possible gifts
        /// </summary>
        public DailyProduct[] DailyContent { get { return _dailyContent; } }

        /// <summary>
        /// All gifts
        /// </summary>
        public DailyProduct[] Gifts { get { return _gifts; } }

        /// <summary>
        /// Time to when another gift can be send
        /// </summary>
        public int SecondsBetweenGiftSend { get { return _secondsBetweenGiftSend; } }

        /// <summary>
        /// Should the 'rate my app' dialog popup?
        /// </summary>
        public bool UseRateMyApp { get { return _useRateMyApp; } }

        /// <summary>
        /// When to ask for weapons
        /// </summary>
        public int RateMyAppAfterWorldId { get { return _rateMyAppAfterWorldId; } }

        /// <summary>
        /// When to ask
        /// </summary>
        public int RateMyAppAfterLevelId { get { return _rateMyAppAfterLevelId; } }

        /// <summary>
        /// Should the 'rate my app' dialog popup?
        /// </summary>
        public bool RateMyAppOnLevelSucces { get { return _rateMyAppOnLevelSucces; } }

        /// <summary>
        /// When to ask again for rate my app in minutes
        /// </summary>
        public int RateMyAppAskTimeInMinutes { get { return _rateMyAppAskTimeInMinutes; } }

        /// <summary>
        /// The minimum distance before it throws a ranged weapon
        /// </summary>
        public float MinimumDistanceToThrowWeapon { get { return _minimumDistanceToThrowWeapon; } }

        /// <summary>
        /// The minimum distance of the weapon, before an old sample is removed
        /// </summary>
        public float MinimumDistanceSampleRemoval { get { return _minimumDistanceSampleRemoval; } }

        /// <summary>
        /// Min distance to throw
        /// </summary>
        public float LongThrowDistance { get { return _longThrowDistance; } }

        /// <summary>
        /// Count of lanes
        /// </summary>
        public int LaneCount { get { return _laneCount; } }

        /// <summary>
        /// The x distance between the lanes
        /// </summary>
        public float LaneXDistance { get { return _laneXDistance; } }

        /// <summary>
        /// The y distance between the lanes
        /// </summary>
        public float LaneYDistance { get { return _laneYDistance; } }

        /// <summary>
        /// The direction where the lane spawns
        /// </summary>
        public ELaneSpawnPosition LaneSpawnPosition { get { return _laneSpawnPosition; } }

        /// <summary>
        /// Y start offset for spawn position
        /// </summary>
        public float LaneYStartPosition { get { return _laneYStartPosition; } }

        /// <summary>
        /// The speed of the player when spawning
        /// </summary>
        public float SpawnMovementSpeed { get { return _spawnMovementSpeed; } }

        /// <summary>
        /// The length of the lanes
        /// </summary>
        public float LaneXLength { get { return _laneXLength; } }

        /// <summary>
        /// Time for last spawn
        /// </summary>
        public float FirstLevelCoinDuration { get { return _firstLevelCoinDuration; } }

        /// <summary>
        /// Time for auto pickup for first game
        /// </summary>
        public float FirstLevelAutoPickUpTime { get { return _firstLevelAutoPickUpTime; } }

        /// <summary>
        /// Where the flower dissapears
        /// </summary>
        public float FlowerXPosition { get { return _flowerXPosition; } }

        /// <summary>
        /// Where the flower encounter is
        /// </summary>
        public float FlowerCloseEncounter { get { return _flowerCloseEncounter; } }

        /// <summary>
        /// Default sfx volume
        /// </summary>
        public float DefaultSfxVolume { get { return _defaultSfxVolume; } }

        /// <summary>
        /// Default music volume
        /// </summary>
        public float DefaultMusicVolume { get { return _defaultMusicVolume; } }

        /// <summary>
        /// What to unlock when the login is successful
        /// </summary>
        public int LoginRewardEquipmentId { get { return _loginRewardEquipmentId; } }

        /// <summary>
        /// Data for reward videos
        /// </summary>
        public RewardVideo[] RewardVideos { get { return _rewardVideos; } }

        /// <summary>
        /// Gets a base state value
        /// </summary>
        /// <param name="stat"></param>
        /// <returns></returns>
        public float GetBaseStatValue(EUnitStat stat)
        {
            // Check index
            if ((byte)stat >= _unitBaseStats.Values.Length)
                return 0f;

            // The stat's numeric value is used as the position in Values, so Values must be listed
            // in the same order as EUnitStat. The check above returns 0 for any stat past the end,
            // e.g. four values and stat 4 give 0f.
            return _unitBaseStats.Values[(byte)stat].Value;
        }

        /// <summary>
        /// Gets a product amount
        /// </summary>
        /// <param name="id"></param>
        /// <param name="content"></param>
        /// <returns></returns>
        public bool TryGetProductAmount(string id, out ProductContent content)
        {
            // This is a linear, ordinal and case-sensitive search. The first matching entry wins,
            // so a later entry with the same id is never returned. An id that no entry has,
            // including null, ends in the not-found branch.
            for (int i = 0; i < _productDescriptions.Length; i++)
            {
                ProductContent description = _productDescriptions[i];
                if (description.id.Equals(id))
                {
                    content = description;
                    return true;
                }
            }

            // The out value must be assigned even on a miss. It is a fresh default, so callers
            // must check the returned bool rather than the content.
            content = new ProductContent();
            return false;
        }

        /// <summary>
        /// Gets the products ids
        /// </summary>
        /// <returns></returns>
        public string[] GetProductIds()
        {
            // There is one id per description, in the same order and including entries whose id is
            // empty or null. An empty description array gives an empty result.
            string[] ids = new string[_productDescriptions.Length];
            for (int i = 0; i < ids.Length; i++)
                ids[i] = _productDescriptions[i].id;
            return ids;
        }

        /// <summary>
        /// Gets the price for revival at a certain tier
        /// </summary>
        /// <param name="tier"></param>
        /// <returns></returns>
        public Price GetRevivePrice(int tier)
        {
            // Out-of-range tiers use the nearest price: a negative tier gives the first, and with
            // five prices tier 7 gives index 4, so later revives keep the last price. At least one
            // price must be configured.
            tier = Mathf.Clamp(tier, 0, _revivePrices.Length - 1);
            return _revivePrices[tier];
        }

        /// <summary>
        /// Gets a gift by item id
        /// </summary>
        /// <param name="itemId"></param>
        /// <returns></returns>
        public DailyProduct GetGift(byte itemId)
        {
            // A byte can never be negative, so only the upper bound is checked. An item id past
            // the last gift returns null, which callers must handle.
            if (itemId < _gifts.Length)
                return _gifts[itemId];
            return null;
        }
    }
}
