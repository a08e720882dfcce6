/*
 * Serializable pair of a consumable id and an amount.
 */
namespace Data
{
    [System.Serializable]
    public class ConsumableContent
    {
        public int consumableId;
        public int consumableAmount;
    }
}
