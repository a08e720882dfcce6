/*
 * Holds inspector-set data for a bash ability: whether it affects all units or only the first, a
 * time value, and an optional list of unit ids it is limited to. All of it is read-only through
 * accessors.
 */
using UnityEngine;

namespace Data
{
	public class EquipmentAbilityBash : EquipmentAbility
	{
		public enum EType : byte
		{
			All,
			First,
		}

		#region Fields
		[SerializeField, Header("Affects")]
		protected EType _type = EType.All;

		[Header("Time")]
		[SerializeField]
		private float _value;

		[SerializeField, Header("Specific Units")]
		protected bool _affectsSpecificUnits;

		[PAUnit, SerializeField]
		protected int[] _unitIds = new int[0];
		#endregion

		#region Constructor
		public EquipmentAbilityBash()
			: base()
		{
			// Set in the constructor so that every instance of this type carries the same name in
			// the base field.
			_componentName = "EquipmentAbilityControlBash";
		}
		#endregion

		#region Accessors
		public EType Type
		{
			get { return _type; }
		}

		public float Value
		{
			get { return _value; }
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
