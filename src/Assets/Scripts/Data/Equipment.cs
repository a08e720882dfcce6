/*
 * Holds the designer-set data for one piece of equipment: type, analytics and asset ids, localized
 * texts, icon, shop placement and price, price tag placement, a component type name and abilities.
 * Nearly every member is a read-only view of a serialized field. The unlock flag is the one piece
 * of state that changes at runtime. LoadPrefsData replaces it with the stored value, and Unlock
 * sets and stores it together, so LoadPrefsData has to run after the data loads for earlier
 * unlocks to show.
 */
using UnityEngine;

namespace Data
{
    [System.Serializable]
    public class Equipment : AData
    {
        [SerializeField][Header("Type")]
        protected EEquipmentType _type;

        [SerializeField][Header("Analytics")]
        protected string _analyticsName = string.Empty;

        [SerializeField][Header("Asset")]
        protected int _assetId = -1;

        [PALocalization][SerializeField][Header("Description")]
        protected string _name = string.Empty;
        [PALocalization][SerializeField]
        protected string _description = string.Empty;
        [PALocalization][SerializeField]
        protected string _additional = string.Empty;

        [SerializeField]
        protected string _iconName = string.Empty;

        /// <summary>
        /// This is only the serialized starting value; LoadPrefsData and Unlock overwrite it at
        /// runtime.
        /// </summary>
        [SerializeField]
        protected bool _isUnlocked = false;
        [SerializeField]
        protected int _shopSortingOrder = 0;
        [SerializeField][Header("Price")]
        protected bool _isBuyable = true;
        [SerializeField]
        protected bool _isSpecialItem = false;

        [SerializeField]
        protected Price _price = new Price();

        [SerializeField]
        protected Vector3 _priceTagOffset = Vector3.zero;
        [SerializeField]
        protected float _priceTagRotation = 0f;

        /// <summary>
        /// Stores the component type as a name string rather than a Type, defaulting to the name of
        /// EquipmentItem.
        /// </summary>
        [SerializeField]
        [PATypePopup(typeof(EquipmentItem))]
        protected string _componentType = typeof(EquipmentItem).Name;

        [SerializeField][Header("Abilities")]
        protected EquipmentAbility[] _abilities = new EquipmentAbility[0];

        public string AnalyticsName => _analyticsName;

        public int AssetId => _assetId;

        public bool IsUnlocked => _isUnlocked;

        public string Name => _name;
        public string Description => _description;
        public string Additional => _additional;
        
        public string IconName => _iconName;

        public int ShopSortingOrder => _shopSortingOrder;
        public bool IsBuyable => _isBuyable;
        public Price Price => _price;
        public bool IsSpecialItem => _isSpecialItem;

        public Vector3 PriceTagOffset => _priceTagOffset;
        public float PriceTagRotation => _priceTagRotation;

        public EEquipmentType Type => _type;

        public string ComponentType => _componentType;

        public EquipmentAbility[] Abilities => _abilities;

        public void LoadPrefsData()
        {
            // The current flag is passed as the fallback, so an item with no stored entry keeps
            // its serialized unlock state.
            _isUnlocked = Prefs.GetEquipmentUnlocked(_id, _isUnlocked);
        }

        public void Unlock()
        {
            // Sets the in-memory flag and the stored entry together, so the two agree without
            // another LoadPrefsData call.
            _isUnlocked = true;
            Prefs.SetEquipmentUnlocked(_id, true);
        }
    }
}
