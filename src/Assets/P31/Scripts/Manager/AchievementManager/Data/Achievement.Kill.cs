/*
 * Counts unit kills toward a tiered achievement, optionally limited to up to two unit ids, to
 * longshot throws or to an element. Plain kill achievements add one per kill event. Those with a
 * longshot or element filter instead add up the matching kills from the throw session when a throw
 * ends. The two handlers return early in exactly opposite cases, so each achievement counts
 * through one path only.
 */
using UnityEngine;

namespace Data
{
	[System.Serializable]
	public class AchievementKill : AchievementIngame
	{
		/// <summary>
		/// With Specific, a kill counts when the unit id matches either _unitId or _unitId1.
		/// </summary>
		[SerializeField][Header("Unit")] private EUnitType _unitType = EUnitType.Any;
		[SerializeField] private int _unitId = -1;
		[SerializeField] private int _unitId1 = -1;

		[SerializeField][Header("Throw")] private EThrowType _throwType = EThrowType.Any;

		[SerializeField][Header("Element")] private EElementType _elementType = EElementType.None;

		public EUnitType UnitType { get { return _unitType; } }
		public int UnitId { get { return _unitId; } }
		public int UnitId1 { get { return _unitId1; } }

		public EThrowType ThrowType { get { return _throwType; } }
		public EElementType ElementType { get { return _elementType; } }

		protected override void GameLoaded()
		{
			base.GameLoaded();

			if (MonoSingleton<Game>.Instance == null)
				return;

			GameSessionStatistics statistics = MonoSingleton<Game>.Instance.Statistics;
			if (statistics != null)
			{
				statistics.onUnitKilled += OnUnitKilled;
				statistics.onThrowEnded += OnThrowEnded;
			}
		}

		protected override void GameUnloaded()
		{
			base.GameUnloaded();

			if (MonoSingleton<Game>.Instance == null)
				return;

			GameSessionStatistics statistics = MonoSingleton<Game>.Instance.Statistics;
			if (statistics != null)
			{
				statistics.onUnitKilled -= OnUnitKilled;
				statistics.onThrowEnded -= OnThrowEnded;
			}
		}

		private void OnThrowEnded(ThrowSession session)
		{
			if (_throwType == EThrowType.Any && _elementType == EElementType.None)
				return;

			// Only the Longshot branch passes true to the session counters; with Specific, both
			// branches add the counts for _unitId and _unitId1.
			int killCount = 0;

			// Count units killed with type restrictions
			if (_throwType == EThrowType.Longshot)
			{
				// Any Element
				if (_elementType == EElementType.None)
				{
					if (_unitType == EUnitType.Any)
					{
						killCount = session.GetLongshot();
					}
					// Type restricted
					else
					{
						killCount = session.GetUnitCount(_unitId, true) + session.GetUnitCount(_unitId1, true);
					}
				}
				// Element restricted
				else
				{
					if (_unitType == EUnitType.Any)
					{
						killCount = session.GetElementCount(_elementType, true);
					}
					// Type restricted
					else
					{
						killCount = session.GetElementCount(_unitId, _elementType, true) + session.GetElementCount(_unitId1, _elementType, true);
					}
				}
			}
			// Element restricted
			else if (_elementType != EElementType.None)
			{
				if (_unitType == EUnitType.Any)
				{
					killCount = session.GetElementCount(_elementType);
				}
				// Type restricted
				else
				{
					killCount = session.GetElementCount(_unitId, _elementType) + session.GetElementCount(_unitId1, _elementType);
				}
			}

			// All matching kills of the throw go in through one SetValue, which still caps
			// progress at the tier target.
			if (killCount != 0)
				SetValue(CurrentValue + (uint) killCount);
		}

		private void OnUnitKilled(UnitController controller)
		{
			if (_throwType == EThrowType.Longshot || _elementType != EElementType.None)
				return;

			AddUnitKill(controller.Id);
		}

		private void AddUnitKill(int id)
		{
			if (_unitType == EUnitType.Any)
				SetValue(CurrentValue + 1);
			else if (_unitId == id || _unitId1 == id)
				SetValue(CurrentValue + 1);
		}

		// ----------------------------------------------------------------------------
		// Namespace
		// ----------------------------------------------------------------------------

		public enum EUnitType : byte
		{
			Any = 0,
			Specific = 1
		}

		public enum EThrowType : byte
		{
			Any = 0,
			Longshot = 1
		}
	}
}
