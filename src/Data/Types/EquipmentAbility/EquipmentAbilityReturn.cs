/*
 * Holds inspector-set data for a return ability: whether it hits all units or only the first, plus
 * an optional list of unit ids it is limited to.
 */
using UnityEngine;

namespace Data
{
	public class EquipmentAbilityReturn : EquipmentAbility
	{
		public enum EType : byte
		{
			All,
			First,
		}

		#region Fields
		[SerializeField, Header("Hit")]
		protected EType _type = EType.All;

		[SerializeField, Header("Specific Units")]
		protected bool _affectsSpecificUnits;

		[PAUnit, SerializeField]
		protected int[] _unitIds = new int[0];
		#endregion

		#region Constructor
		public EquipmentAbilityReturn()
			: base()
		{
			// Fixed for this type, so every instance carries this name in the base field.
			_componentName = "EquipmentAbilityControlReturn";
		}
		#endregion

		#region Accessors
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
