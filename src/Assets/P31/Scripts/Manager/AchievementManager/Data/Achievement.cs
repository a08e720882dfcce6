/*
 * Holds one tiered achievement. _values lists each tier's target, CurrentValue is progress inside
 * the current tier, CurrentLevel counts collected tiers and CurrentTotalValue sums all progress.
 * LoadPrefsData reads the saved state. SetValue raises progress up to the tier target and fires
 * onCompleted, then Collect moves to the next tier and fires onCollected. Every change is written
 * to Prefs; local progress sets a dirty flag that SetBackendValue or UnmarkAsDirty clears.
 */
using UnityEngine;

namespace Data
{
	[System.Serializable]
	public class Achievement : AData
	{
		/// <summary>
		/// GetDescription fills $0 and $1 only in the localized description text.
		/// </summary>
		[PALocalization][SerializeField][Header("Description")][PANote("$0 is current value, $1 is next target value", true)]
		protected string _name = string.Empty;
		[PALocalization][SerializeField] protected string _description = string.Empty;
		[SerializeField] protected int _sortingOrder	= 0;

		[SerializeField][Header("Analytics")] protected bool _useAnalytics = false;
		[SerializeField] protected string _analyticsName = string.Empty;

		/// <summary>
		/// Tier targets in order; their count is the number of levels, and reaching that level
		/// marks the achievement completed.
		/// </summary>
		[SerializeField][Header("Values")] protected int[] _values = new int[3];
		[SerializeField][Header("Reward")] protected int[] _rewards = new int[0];

		/// <summary>
		/// One service id per tier, indexed by level; AchievementManager reads entries 0 to
		/// CurrentLevel-1.
		/// </summary>
		[SerializeField][Header("Achievement ids")] protected GSAchievementId[] _gameServiceIds = new GSAchievementId[3];

		private bool _isBackendMarkedAsDirty = false;

		public string		Name		{ get { return _name; } }
		public string		Description	{ get { return _description; } }
		public int			SortingOrder{ get { return _sortingOrder; } }
		public bool			UseAnalytics{ get { return _useAnalytics; } }
		public string		AnalyticsName{ get { return _analyticsName; } }
		public int[]		Values		{ get { return _values; } }
		public int[]		Rewards		{ get { return _rewards; } }
		public GSAchievementId[] GameServiceIds { get { return _gameServiceIds; } }

		public uint			CurrentTotalValue	{ get; private set; }
		public uint			CurrentValue	{ get; private set; }
		public uint			CurrentLevel	{ get; private set; }

		/// <summary>
		/// True when the current tier's target is reached but the tier is not yet collected.
		/// </summary>
		public bool			HasRewardWaiting { get { return !IsCompleted && GetTarget() == CurrentValue; } }
		/// <summary>
		/// With three values, the achievement is completed once CurrentLevel reaches 3.
		/// </summary>
		public bool			IsCompleted { get { return _values.Length <= CurrentLevel; } }
		public bool			IsBackendMarkedAsDirty	{ get { return _isBackendMarkedAsDirty; } }

		[System.NonSerialized] public System.Action<Achievement>	onValueChanged;
		[System.NonSerialized] public System.Action<Achievement>	onCompleted;
		[System.NonSerialized] public System.Action<Achievement>	onCollected;

		public virtual void Setup() {}

		public virtual void LoadPrefsData()
		{
			CurrentValue = Prefs.GetAchievementValue(_id, 0u);
			CurrentTotalValue = Prefs.GetAchievementTotalValue(_id, 0u);
			CurrentLevel = Prefs.GetAchievementLevel(_id, 0u);
			_isBackendMarkedAsDirty = Prefs.GetAchievementMarkedAsDirty(_id);
			// A saved progress above the current tier target is cut down to that target.
			CurrentValue = (uint) Mathf.Clamp(CurrentValue, 0, GetTarget());
		}

		public string GetDescription()
		{
			return GetDescription(CurrentValue, GetTarget());
		}

		public virtual string GetDescription(uint current, uint target)
		{
			string trad = _description;

			// The description serves as a localization key, with the raw text as fallback; #,##0
			// prints whole numbers with group separators, such as 1,500 under an English culture.
			if (!Localization.TryGet(_description, out trad))
				trad = _description;

			// Override description syntax if needed
			if (trad.Contains("$0"))
				trad = trad.Replace("$0", current.ToString("#,##0"));

			if (trad.Contains("$1"))
				trad = trad.Replace("$1", target.ToString("#,##0"));

			return trad;
		}

		public int GetReward()
		{
			// Reward of the tier now in progress, or 0 once past the rewards list.
			return CurrentLevel < _rewards.Length ? _rewards[CurrentLevel] : 0;
		}

		public float GetNormalizedValue()
		{
			uint value = CurrentValue;
			uint target = GetTarget();

			// A zero target, as after the last tier, counts as full; 30 of 120 gives 0.25.
			return target != 0 ? Mathf.Clamp01((float)value / target) : 1f;
		}

		public uint GetTotalFromRelative()
		{
			uint totalValue = 0;
			// Sum of the collected tiers plus current progress: values {10,50,100} at level 2 with
			// 20 progress give 80.
			for (int i = 0; i < CurrentLevel; i++)
				totalValue += (uint) _values[i];

			return totalValue + CurrentValue;
		}

		public uint GetTarget()
		{
			return GetTarget(CurrentLevel);
		}

		public uint GetTarget(uint level)
		{
			return level < _values.Length ? (uint) _values[level] : 0;
		}

		public uint GetMaximumTarget()
		{
			// Last tier's target, not the sum; 0 when there are no tiers.
			return (uint) (_values.Length > 0 ? _values[_values.Length-1] : 0);
		}

		public uint GetSumTarget()
		{
			uint target = 0;

			for (int i = 0; i < _values.Length; i++)
				target += (uint) _values[i];

			return target;
		}

		public void UnmarkAsDirty()
		{
			if (!_isBackendMarkedAsDirty) return;

			_isBackendMarkedAsDirty = false;

			Prefs.SetAchievementMarkedAsDirty(_id, false);
		}

		public void SetBackendValue(uint value)
		{
			// A backend value not above local progress is ignored, so this never lowers progress.
			int currentTotalValue = (int) GetTotalFromRelative();

			if (value <= currentTotalValue)
				return;

			// Value is relative to the current achievement level
			int remainingValue = (int) value;
			// Walks the tiers, subtracting each target while the remainder covers it. With values
			// {10,50,100} and 75: 75-10=65 goes to level 1, 65-50=15 goes to level 2, and 15<100
			// stops at level 2 with 15 progress. With 200 it passes all three tiers and ends
			// completed with progress 0.
			int valueSize = _values.Length > 0 ? _values[0] : 0;
			int level = 0;
			while (remainingValue >= valueSize && level < _values.Length)
			{
				remainingValue -= valueSize;
				level++;
				valueSize = _values.Length > level ? _values[level] : 0;
			}

			// Tiers passed here count as collected without firing onCollected, and the total is
			// capped at the sum of all targets.
			CurrentLevel = (uint) Mathf.Clamp(level, 0, _values.Length);
			CurrentValue = IsCompleted ? 0 : (uint) remainingValue;
			CurrentTotalValue = (uint) Mathf.Clamp(value, 0, GetSumTarget());

			Prefs.SetAchievementValue(_id, CurrentValue);
			Prefs.SetAchievementLevel(_id, CurrentLevel);
			Prefs.SetAchievementTotalValue(_id, CurrentTotalValue);
			// Local state now matches the backend value, so the dirty flag is cleared.
			Prefs.SetAchievementMarkedAsDirty(_id, false);
			_isBackendMarkedAsDirty = false;

			if (onValueChanged != null)
				onValueChanged(this);
		}

		public virtual void SetValue(uint value)
		{
			// Cannot lower value or achievement already completed
			if (value <= CurrentValue || IsCompleted)
				return;

			// Already have max value, don't continue
			uint target = GetTarget();
			// Progress stays at a reached target until Collect; any surplus is not carried into
			// the next tier.
			if (target == CurrentValue)
				return;

			// With target 10, current 8 and SetValue(13), the stored value is 10, the total rises
			// by 2 and onCompleted fires.
			uint currentValue = (uint) Mathf.Clamp(value, 0, target);

			int deltaValue = (int) (currentValue - CurrentValue);
			if (deltaValue > 0)
				CurrentTotalValue += (uint) deltaValue;

			CurrentValue = currentValue;

			Prefs.SetAchievementValue(_id, CurrentValue);
			Prefs.SetAchievementTotalValue(_id, CurrentTotalValue);
			// Marks the change as not yet matched by a backend value.
			Prefs.SetAchievementMarkedAsDirty(_id, true);
			_isBackendMarkedAsDirty = true;

			if (onValueChanged != null)
				onValueChanged(this);

			// Check completed status
			if (target == CurrentValue)
			{
				if (onCompleted != null)
					onCompleted(this);
			}
		}

		public bool Collect()
		{
			// Only a tier whose target is reached can be collected; otherwise nothing changes and
			// false is returned.
			if (!HasRewardWaiting)
				return false;

			CurrentLevel++;
			CurrentValue = 0;

			Prefs.SetAchievementValue(_id, CurrentValue);
			// CurrentTotalValue stays as it is, since collecting adds no progress.
			Prefs.SetAchievementLevel(_id, CurrentLevel);

			if (_useAnalytics)
				Analytics.LogAchievementUnlocked(_analyticsName, CurrentLevel);

			if (onValueChanged != null)
				onValueChanged(this);

			// onCollected comes after onValueChanged, with CurrentLevel already raised.
			if (onCollected != null)
				onCollected(this);

			return true;
		}

		public virtual void Reset()
		{
			// Drops every subscriber, not only the manager's; subclasses override this to also
			// remove their own event hooks.
			onValueChanged = null;
			onCompleted = null;
			onCollected = null;
		}
	}
}
