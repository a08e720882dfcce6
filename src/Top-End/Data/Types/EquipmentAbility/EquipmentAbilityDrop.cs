/*
 * Inspector data for a drop ability: a chance from 0 to 100 and the kind of drop, both read-only
 * through accessors.
 */
using UnityEngine;

namespace Data
{
	public class EquipmentAbilityDrop : EquipmentAbility
	{
		#region Fields
		[Range(0, 100)]
		[SerializeField]
		protected int _percentage = 0;

		[PAConsumable, SerializeField, Header("Drop")]
		protected EDropType _dropType = EDropType.SoftCurrency;
		#endregion

		#region Constructor
		public EquipmentAbilityDrop()
			: base()
		{
			_componentName = "EquipmentAbilityControlDrop";
		}
		#endregion

		#region Public methods
		public EDropType DropType
		{
			get { return _dropType; }
		}

		public int Percentage
		{
			get { return _percentage; }
		}
		#endregion
	}
}
