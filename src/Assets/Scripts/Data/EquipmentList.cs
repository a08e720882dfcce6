/*
 * Wraps the serialized equipment array with lookups by id, by position and by type. GetArray
 * filters by type and can optionally drop items that are neither buyable nor unlocked. GetIndex
 * and GetSortedIndex both run that same filter and report positions within the filtered result,
 * not the whole array; the second first orders the result by shop sorting order.
 */
using System;
using UnityEngine;

namespace Data
{
    [System.Serializable]
    public class EquipmentList
    {
        [SerializeField]
        private Equipment[] _equipment = new Equipment[0];

        public Equipment[] Equipment => _equipment;
        public int Count => _equipment.Length;

        public void LoadPrefsData()
        {
            // Lets each item replace its unlock flag with the stored one.
            for (int a = 0; a < _equipment.Length; a++)
            {
                _equipment[a].LoadPrefsData();
            }
        }

        public Equipment Get(int id)
        {
            // Linear scan where the first item with a matching id wins, and null means no match.
            for (int a = 0; a < _equipment.Length; a++)
            {
                Equipment equipment = _equipment[a];
                if (equipment.Id.Equals(id))
                {
                    return equipment;
                }
            }
            return null;
        }

        public Equipment GetAt(int index)
        {
            // Returns null for an index at or past the end of the array.
            return index < Count ? _equipment[index] : null;
        }

        public Equipment[] GetArray(EEquipmentType type, bool ignoreNonBuyable = false)
        {
            System.Collections.ArrayList list = new System.Collections.ArrayList();
            for (int a = 0; a < _equipment.Length; a++)
            {
                Equipment equipment = _equipment[a];
                // With ignoreNonBuyable set, an item that cannot be bought is still kept if it is
                // already unlocked. For example, a non-buyable unlocked item passes, while a
                // non-buyable locked one is dropped.
                if (equipment.Type == type && (!ignoreNonBuyable || equipment.IsBuyable || equipment.IsUnlocked))
                {
                    list.Add(equipment);
                }
            }
            return (Equipment[])list.ToArray(typeof(Equipment));
        }

        /// <summary>
        /// Gets index of given type and id equipment.
        /// </summary>
        /// <param name="ignoreNonBuyable">If set to <c>true</c> ignore non buyable.</param>
        public int GetIndex(EEquipmentType type, int id, bool ignoreNonBuyable = false)
        {
            // The returned index refers to the filtered array, so the same id can give different
            // indices with and without ignoreNonBuyable, and -1 means it is absent from that
            // filtered set.
            Equipment[] equipment = GetArray(type, ignoreNonBuyable);
            for (int a = 0; a < equipment.Length; a++)
            {
                if (equipment[a].Id == id)
                {
                    return a;
                }
            }
            return -1;
        }

        /// <summary>
        /// Gets index of given type and id equipment. Sorted.
        /// </summary>
        /// <param name="ignoreNonBuyable">If set to <c>true</c> ignore non buyable.</param>
        public int GetSortedIndex(EEquipmentType type, int id, bool ignoreNonBuyable = false)
        {
            Equipment[] equipment = GetArray(type, ignoreNonBuyable);

            // Array.Sort is not stable, so items that share a ShopSortingOrder have no guaranteed
            // order relative to each other.
            Array.Sort(equipment, (Equipment e0, Equipment e1) => {
                return e0.ShopSortingOrder.CompareTo(e1.ShopSortingOrder);
            });

            for (int a = 0; a < equipment.Length; a++)
            {
                if (equipment[a].Id == id)
                {
                    return a;
                }
            }
            return -1;
        }
    }
}
