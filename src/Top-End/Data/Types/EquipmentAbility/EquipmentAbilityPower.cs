/*
 * Inspector data for an ability that triggers a consumable: the consumable id (-1 by default),
 * whether all units or only the first are affected, and an optional list of unit ids.
 */
using UnityEngine;

namespace Data
{
	public class EquipmentAbilityPower : EquipmentAbility
	{
		public enum EType : byte
		{
			All,
			First,
		}

		#region Fields
		[SerializeField, Header("Affects")]
		protected EType _type = EType.All;

		[SerializeField, Header("Specific Units")]
		protected bool _affectsSpecificUnits;

		[PAConsumable, SerializeField, Header("Consumable")]
		protected int _consumableId = -1;

		[PAUnit, SerializeField]
		protected int[] _unitIds = new int[0];
		#endregion

		#region Constructor
		public EquipmentAbilityPower()
			: base()
		{
			_componentName = "EquipmentAbilityControlPower";
		}
		#endregion

		#region Accessors
		public int ConsumableId
		{
			get { return _consumableId; }
		}

		public EType Type
		{
			get { return _type; }
		}

		public bool AffectsSpecificUnits
		{
			get { return _affectsSpecificUnits; }
		}

		public int[] UnitIds
		{
			get { return _unitIds; }
		}
		#endregion
	}
}
