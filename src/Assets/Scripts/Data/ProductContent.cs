using UnityEngine;

namespace Data
{
    /// <summary>
    /// One product's rewards.
    /// </summary>
    [System.Serializable]
    public class ProductContent
    {
        /// <summary>
        /// Stored as a byte, so values must stay within 0 to 255.
        /// </summary>
        public enum ESpecialType : byte
        {
            None,
            Value,
            Seller
        }

        /// <summary>
        /// Product identifier, empty by default.
        /// </summary>
        public string id = string.Empty;

        /// <summary>
        /// The amount of soft currency gained from this product.
        /// </summary>
        public int currencySoftAmount;
        /// <summary>
        /// The amount of hard currency gained from this product.
        /// </summary>
        public int currencyHardAmount;
        /// <summary>
        /// The base amount of energy gained from this product.
        /// </summary>
        public int energyAmount;
        /// <summary>
        /// The amount of total maximum energy increased from this product.
        /// </summary>
        public int energyIncreaseAmount;
        /// <summary>
        /// The list of consumables gained from this product.
        /// </summary>
        public ConsumableContent[] consumables = new ConsumableContent[0];
        /// <summary>
        /// The tag for special buiness logic.
        /// </summary>
        public ESpecialType tag;

    }
}
