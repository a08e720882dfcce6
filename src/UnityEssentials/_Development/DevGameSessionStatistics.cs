/*
 * Toggleable overlay of live session statistics plus a short debug log, kept only in the Editor
 * scene. Awake destroys the object in any other scene. Otherwise it subscribes to level loading,
 * which caches level details and the thrown weapon, and to its button, which toggles the panel.
 * Update refreshes the fields every frame while the panel is visible. The fields array is indexed
 * by position, so the inspector must hold at least 15 entries in the order the code writes them.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DevGameSessionStatistics : MonoSingleton<DevGameSessionStatistics>
{
	[SerializeField] private UIButton button;
	[SerializeField] private GameObject rootObj;

	[SerializeField] private Text debugText;

	private EIThrowableWeapon weapon;

	[SerializeField] private UILabelField[] fields = new UILabelField[0];

	private List<string> strings = new List<string>();
	
	
	protected override void Awake()
	{
		// base.Awake runs before the scene check, so the singleton setup happens even when the
		// object is about to be removed.
		base.Awake();

		// In any scene other than Editor, the object is destroyed before any event subscription is
		// made.
		if(MonoSingleton<SceneChanger>.Instance.Current != EScene.Editor)
		{
			Destroy(gameObject);
			return;
		}

		MonoSingleton<LevelController>.Instance.onLevelLoaded += OnLevelLoaded;

		button.onClicked += OnClicked;
	}

	private void Start()
	{
		// The panel starts hidden, so Update does no work until the button is first clicked.
		rootObj.SetActive(false);
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();

		// Guarded because the LevelController singleton may be unavailable by the time this object
		// is destroyed.
		if(MonoSingleton<LevelController>.Instance != null)
		{
			MonoSingleton<LevelController>.Instance.onLevelLoaded -= OnLevelLoaded;
		}
	}

	private void Update()
	{
		if(!rootObj.activeSelf)
			return;

		// Looked up every frame, so a wave loader that appears after the level loads is still
		// found.
		WaveLoader waveLoader = MonoSingleton<LevelController>.Instance.GetComponentInChildren<WaveLoader>();
		if(waveLoader != null)
		{
			fields[2].Value = waveLoader.CurrentWaveIndex.ToString();
			fields[3].Value = waveLoader.CurrentWaveId.ToString();
			fields[4].Value = waveLoader.CurrentWaveName;
		}

		if(weapon != null)
		{
			fields[5].Value = weapon.Elements.ToString();
			fields[6].Value = weapon.TravelDistance.ToString("0.0");
		}

		GameSessionStatistics stats = MonoSingleton<Game>.Instance.Statistics;
		if(stats != null)
		{
			fields[7].Value = stats.ThrowCount.ToString();
			fields[8].Value = stats.Longshots.ToString();
			fields[9].Value = stats.TotalLongShots.ToString();
			fields[10].Value = stats.FewestKilledInOneThrow.ToString();
			fields[11].Value = stats.MostKilledInOneThrow.ToString();
			fields[12].Value = stats.TotalKilled.ToString();
			
			// For SessionTime 125.678: ms = round(0.678 × 100) % 100 = 68, s = floor(125.678 % 60)
			// = 5, m = floor(2.09) = 2, shown as "02:05.68". The % 100 turns a rounded fraction
			// such as 0.996 into 00 instead of 100.
			int ms = Mathf.RoundToInt((float)stats.SessionTime % 1f * 100f) % 100;
			int s = Mathf.FloorToInt((float)stats.SessionTime % 60);
			int m = Mathf.FloorToInt((float)stats.SessionTime / 60);
			
			fields[13].Value = m.ToString("00") + ":" + s.ToString("00") + "." + ms.ToString("00");
			
			// Same split as above, applied to the unscaled session time.
			ms = Mathf.RoundToInt((float)stats.UnscaledSessionTime % 1f * 100f) % 100;
			s = Mathf.FloorToInt((float)stats.UnscaledSessionTime % 60);
			m = Mathf.FloorToInt((float)stats.UnscaledSessionTime / 60);
			
			fields[14].Value = m.ToString("00") + ":" + s.ToString("00") + "." + ms.ToString("00");
		}
	}

	private void OnLevelLoaded()
	{
		Data.Level level = MonoSingleton<LevelController>.Instance.CurrentLevel;

		if(level != null)
		{
			fields[0].Value = level.Id.ToString();
			fields[1].Value = level.Description;
		}

		// Only the first EIThrowableWeapon found after each level load is tracked.
		weapon = FindObjectOfType<EIThrowableWeapon>();
	}

	private void OnClicked(params object[] obj)
	{
		rootObj.SetActive(!rootObj.activeSelf);
	}

	/// <summary>
	/// Static, so any code can log without a reference; it returns silently when no instance
	/// exists. The oldest line is dropped only when more than 10 are held before the add, so up to
	/// 11 lines show, joined by newlines with no trailing one.
	/// </summary>
	public static void Log(string str)
	{
		DevGameSessionStatistics i = MonoSingleton<DevGameSessionStatistics>.Instance;
		if(i == null)
			return;

		if(i.strings.Count > 10)
		{
			i.strings.RemoveAt(0);
		}
		
		i.strings.Add(str);

		string s = string.Empty;
		for(int p = 0; p < i.strings.Count; p++)
		{
			s += i.strings[p];
			if(p != i.strings.Count - 1)
				s += "\n";
		}

		i.debugText.text = s;
	}
}
