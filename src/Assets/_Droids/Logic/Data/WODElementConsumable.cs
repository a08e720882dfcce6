/*
 * A drop element tied to a consumable, where Evaluate reports no drop while that consumable is
 * locked and otherwise applies the base drop rules.
 */
using UnityEngine;

namespace Data
{
    [System.Serializable]
    public class WODElementConsumable : WODElement
    {
        [SerializeField][Header("Consumable Id")]
        protected int _consumableId = -1;

        public int ConsumableId => _consumableId;

        public override bool Evaluate()
        {
            if (!IsUnlocked()) return false;

            return base.Evaluate();
        }

        private bool IsUnlocked()
        {
            // -1 means no consumable is linked, so the drop is not gated.
            if (_consumableId == -1) return true;
            return DataStorage.Consumables.Get(_consumableId).IsUnlocked();
        }
    }
}
