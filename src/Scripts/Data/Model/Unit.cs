/*
 * Serializable unit definition with inspector-edited display data (name, editor icon path, icon
 * name and sorting order, asset id and offset), base stats, control behaviour and equipment ids.
 * Properties expose everything read-only, except the equipment list, which SetEquipment replaces.
 */
using System;
using UnityEngine;

namespace Data {
    [Serializable]
    public class Unit : AData {

        #region Fields

        [SerializeField]
        private int _assetId;

        [SerializeField]
        private string _name = "New Unit";

        [SerializeField]
        private string _editorIconPath = string.Empty;

        [SerializeField]
        private string _iconName = string.Empty;

        [SerializeField]
        private int _iconSortingOrder;

        [SerializeField]
        private Vector2 _assetOffset = Vector2.zero;

        [SerializeField]
        private BaseStats _stats = new BaseStats();

        [SerializeField]
        private ControlBehaviour _behaviour = new ControlBehaviour();

        /// <summary>
        /// Starts as an empty array, so Equipment is not null unless SetEquipment is given null.
        /// </summary>
        [SerializeField]
        private int[] _equipment = new int[0];

        #endregion

        #region Properties

        public string Name {
            get {
                return _name;
            }
        }

        public int AssetId {
            get {
                return _assetId;
            }
        }

        public string EditorIconPath {
            get {
                return _editorIconPath;
            }
        }

        public string IconName {
            get {
                return _iconName;
            }
        }

        public int IconSortingOrder {
            get {
                return _iconSortingOrder;
            }
        }

        public Vector2 AssetOffset {
            get {
                return _assetOffset;
            }
        }

        public BaseStats Stats {
            get {
                return _stats;
            }
        }

        public ControlBehaviour Behaviour {
            get {
                return _behaviour;
            }
        }

        public int[] Equipment {
            get {
                return _equipment;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Stores the array reference as given. Null is accepted, and later changes to the caller's
        /// array show through Equipment.
        /// </summary>
        public void SetEquipment(int[] ids) {
            _equipment = ids;
        }

        #endregion

    }
}
