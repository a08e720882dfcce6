/*
 * Keeps a saved energy count that refills over time, as a singleton that survives scene loads.
 * Awake loads the last refill timestamp, the count and the extra maximum from Prefs and the
 * configuration. While the count is below the maximum, Update calls Refresh, which turns each
 * whole elapsed refill period into one energy and moves the timestamp forward by the periods it
 * used, keeping the leftover. Every count change goes through SetEnergy, which saves the value and
 * raises onEnergyCountChanged.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
public class Energy : MonoSingleton<Energy>
{
	public Action<int> onEnergyCountChanged;
	public Action<int> onMaximumEnergyCountChanged;
	[SerializeField]
	[Header("Time")] private string prefsTimeKey = "Energy_Time";
	private DateTime lastEnergyTime = default(DateTime);
	private TimeSpan span = default(TimeSpan);
	/// <summary>
	/// AddEnergy stamps each added unit with real time here and drops the oldest stamps when adding
	/// would go past the list's current capacity.
	/// </summary>
	private List<float> collectionTimes = new List<float>(32);
	public int Value { get; private set; }
	public int Maximum { get; private set; }
	public int Added { get; private set; }
	public int TimeLeft
	{
		get
		{
			// Gives the seconds until the next unit: the refill period minus the time since
			// lastEnergyTime, never below 0. For example, a 300 s period with 120 s elapsed gives
			// 180.
			return Mathf.Clamp((int)span.Subtract(DateTime.UtcNow - lastEnergyTime).TotalSeconds, 0, int.MaxValue);
		}
	}
	public bool IsFull
	{
		get
		{
			return Value >= Maximum;
		}
	}
	protected override void Awake()
	{
		base.Awake();
		// If another instance is already registered, this one destroys itself and skips loading.
		if (MonoSingleton<Energy>.Instance != null && !Equals(MonoSingleton<Energy>.Instance))
		{
			UnityEngine.Object.Destroy(base.gameObject);
			return;
		}
		UnityEngine.Object.DontDestroyOnLoad(base.gameObject);
		span = new TimeSpan(0, 0, 0, DataStorage.Configuration.EnergyRegenerationTime, 0);
		lastEnergyTime = Prefs.GetDateTime(prefsTimeKey);
		Value = Prefs.GetEnergyCount();
		Added = Prefs.GetMaximumEnergyAdded();
		Maximum = DataStorage.Configuration.DefaultMaximumEnergyCount + Added;
		if (!IsFull)
		{
			Refresh();
		}
	}
	private void Update()
	{
		if (!IsFull)
		{
			Refresh();
		}
	}
	public void Refresh()
	{
		TimeSpan spanLeft = default(TimeSpan);
		spanLeft = new TimeSpan();
		int numberOfEnergyEarned = GetNumberOfEnergyEarned(out spanLeft);
		if (numberOfEnergyEarned == 0)
		{
			return;
		}
		// Backdating by the leftover keeps partial progress. With 700 s elapsed and a 300 s
		// period, 2 units are earned and the timestamp is set 100 s in the past.
		lastEnergyTime = DateTime.UtcNow.Subtract(spanLeft);
		Prefs.SetDateTime(prefsTimeKey, lastEnergyTime, CPlayerPrefs.EPriority.Important);
		// Cuts the gain so the count lands exactly on Maximum. A gain that would be negative,
		// because Value is already above Maximum, becomes 0.
		if (Value + numberOfEnergyEarned >= Maximum)
		{
			numberOfEnergyEarned = Maximum - Value;
		}
		if (Value >= Maximum || numberOfEnergyEarned < 0)
		{
			numberOfEnergyEarned = 0;
		}
		SetEnergy(Value + numberOfEnergyEarned);
	}
	public bool UseEnergy()
	{
		if (Value == 0)
		{
			return false;
		}
		// Leaving the full state restarts the refill clock from now, because the stored timestamp
		// may be long past.
		if (IsFull)
		{
			lastEnergyTime = DateTime.UtcNow;
			Prefs.SetDateTime(prefsTimeKey, lastEnergyTime, CPlayerPrefs.EPriority.Important);
		}
		SetEnergy(Value - 1);
		return true;
	}
	public void FillEnergy()
	{
		SetEnergy(Maximum);
	}
	/// <summary>
	/// Negative counts are treated as 0, and the result is not held to Maximum, so Value can rise
	/// above it.
	/// </summary>
	public void AddEnergy(int count, bool isCollected = false)
	{
		if (count < 0)
		{
			count = 0;
		}
		SetEnergy(Value + count);
		if (collectionTimes.Capacity < collectionTimes.Count + count)
		{
			collectionTimes.RemoveRange(0, Math.Min(collectionTimes.Count, collectionTimes.Count + count - collectionTimes.Capacity));
		}
		for (int i = 0; i < count; i++)
		{
			collectionTimes.Add(Time.realtimeSinceStartup);
		}
	}
	private void SetEnergy(int value)
	{
		Value = value;
		Prefs.SetEnergyCount(Value);
		if (onEnergyCountChanged != null)
		{
			onEnergyCountChanged(Value);
		}
	}
	public void AddToMaximum(int add)
	{
		// Value itself does not change here, yet listeners receive both the new maximum and the
		// current count.
		Added += add;
		Prefs.SetMaximumEnergyAdded(Added);
		Prefs.SetEnergyCount(Value);
		Maximum = DataStorage.Configuration.DefaultMaximumEnergyCount + Added;
		if (onMaximumEnergyCountChanged != null)
		{
			onMaximumEnergyCountChanged(Maximum);
		}
		if (onEnergyCountChanged != null)
		{
			onEnergyCountChanged(Value);
		}
	}
	/// <summary>
	/// Counts the stamps from AddEnergy that are younger than the given number of real-time
	/// seconds.
	/// </summary>
	public int Collected(int seconds)
	{
		int count = 0;
		for (int i = 0; i < collectionTimes.Count; i++)
		{
			float elapsed = Time.realtimeSinceStartup - collectionTimes[i];
			if (elapsed < (float)seconds)
			{
				count++;
			}
		}
		return count;
	}
	private int GetNumberOfEnergyEarned(out TimeSpan spanLeft)
	{
		spanLeft = DateTime.UtcNow - lastEnergyTime;
		int result = 0;
		// The comparison is strict, so exactly one period elapsed earns nothing until that period
		// is exceeded.
		while (spanLeft > span)
		{
			spanLeft = spanLeft.Subtract(span);
			result++;
		}
		return result;
	}
	public float TimeUntilFullEnergy()
	{
		// Returns -1 when the count is full. Otherwise it adds the time left on the current unit
		// to one full period for each further missing unit. With 3 missing, a 300 s period and 100
		// s elapsed, the result is 200 + 600 = 800 s.
		int missing = Maximum - Value;
		if (missing <= 0)
		{
			return -1f;
		}
		TimeSpan timeSpan = default(TimeSpan);
		timeSpan = new TimeSpan();
		timeSpan = DateTime.UtcNow - lastEnergyTime;
		timeSpan = span.Subtract(timeSpan);
		for (int i = 0; i < missing - 1; i++)
		{
			timeSpan = timeSpan.Add(span);
		}
		return (float)timeSpan.TotalSeconds;
	}
}
