/*
 * Single controller for one level's lifetime: loading, per-frame ticking, pausing, time scaling,
 * restarting and unloading. AsyncSetup loads the environment, waves and consumables through the
 * serialized loaders. It then runs the post passes and an optional game mode prefab, moving
 * Progress in steps of 0.125, and raises onLevelLoaded. Update ticks the wave loader only while
 * PlayState is not Stop. Clear tears everything down and runs at the start of every load and on
 * destroy.
 */
using System;
using System.Collections;
using UnityEngine;
using Data;

public class LevelController : MonoSingleton<LevelController> 
{
	[Header("Loaders")]
	[SerializeField] protected EnvironmentLoader environment;
	[SerializeField] protected WaveLoader _wave;
	[SerializeField] protected PostLoader post;
	[SerializeField] protected ConsumableLoader _consumable;

	public Action onLevelLoaded;
	public Action onLevelUnloaded;
	public Action onLevelRestarted;
	public Action<int> onLevelRestartedFrom;
	public Action<bool> onLevelPaused;
	/// <summary>
	/// Static, so listeners keep their subscription across controller instances. It gets the scaled
	/// elapsed time and the scale used.
	/// </summary>
	public static Action<float, float> onUpdate = null;

	private EPlayState			_playState = EPlayState.Stop;
	
	public WaveLoader WaveLoader {
		get { return _wave; }
	}
	public ConsumableLoader Consumable {
		get { return _consumable; }
	}
	public LevelInfo CurrentInfo {
		get; protected set;
	}
	public Data.Environment CurrentEnvironment {
		get; protected set;
	}
	public Level CurrentLevel {
		get; protected set;
	}
	public EPlayState PlayState {
		get { return _playState; }
		set { _playState = value; }
	}
	public bool IsLoading {
		get; protected set; 
	}
	public float Progress {
		get; private set; 
	}
	public bool IsEditor {
		// Tells the level editor scene apart only by its scene name.
		get { return Application.loadedLevelName.Equals("LevelEditor"); }
	}
	protected override void Awake()
	{
		base.Awake();
		Progress  = 0.0f;
		IsLoading = false;
		PlayState = EPlayState.Stop;
		GameTime.SetTimeScale(1.0f);
	}
	
	protected override void OnDestroy()
	{
		base.OnDestroy();
		Clear();
	}
	
	protected virtual void Update()
	{
		if (PlayState == EPlayState.Stop)
		{
			return;
		}
		// For example, with a game scale of 1, a level scale of 1.5 and a frame of 0.02 s, the
		// waves advance by 0.03 s. CurrentLevel must be set whenever PlayState is not Stop.
		float scale   = GameTime.TimeScale * CurrentLevel.TimeScale;
		float elapsed = Time.deltaTime * scale;
		_wave.DoUpdate(elapsed);
		if (onUpdate != null)
		{
			onUpdate(elapsed, scale);
		}
	}
	
	public void Setup(LevelInfo levelInfo, Level level, Data.Environment environment, GameMode mode = null)
	{
		StartCoroutine(AsyncSetup(levelInfo, level, environment, mode));
	}
	
	/// <summary>
	/// The parameter is named env so that environment still refers to the loader field here.
	/// </summary>
	public virtual IEnumerator AsyncSetup(LevelInfo levelInfo, Level level, Data.Environment env, GameMode mode = null)
	{
		IsLoading = true;
		// Clear also raises onLevelUnloaded, so listeners see an unload before every load.
		Clear();
		CurrentInfo 	   = levelInfo;
		CurrentLevel 	   = level;
		CurrentEnvironment = env;
		levelInfo.LoadObjectives();
		
		yield return StartCoroutine(environment.Setup(levelInfo.Environment, env.Layers));
		Progress = 0.125f;
		yield return StartCoroutine(_wave.Prepare(levelInfo.Waves, level.WaveLayers, levelInfo.WaveOptions));
		Progress = 0.25f;
		yield return StartCoroutine(_consumable.Setup());
		Progress = 0.375f;
		
		// The waits cover loaders that finish their work after their Setup coroutine has returned.
		while (environment.IsLoading || _wave.IsLoading || _consumable.IsLoading)
		{
			yield return null;
		}
		Progress = 0.5f;
		yield return StartCoroutine(post.Setup());
		Progress = 0.625f;
		
		while (_consumable.IsLoading)
		{
			yield return null;
		}
		yield return StartCoroutine(_wave.PostSetup());
		Progress = 0.75f;
		yield return StartCoroutine(_consumable.PostSetup());
		Progress = 0.875f;
		if (mode != null)
		{
			Data.Asset asset = DataStorage.Assets.Get(mode.AssetId);
			GameObject prefab = AssetLoader.Get(asset) as GameObject;
			// The game mode prefab becomes a child of the controller, and its setup is awaited
			// before the level counts as loaded.
			GameObject go = Instantiate(prefab) as GameObject;
			go.transform.parent = transform;
			GameModeController gmc = go.GetComponent<GameModeController>();
			yield return StartCoroutine(gmc.Setup(mode));
		}
		// The level's own time scale is applied only after loading, and Awake set it to 1 until
		// then.
		GameTime.SetTimeScale(CurrentLevel.TimeScale);
		Progress = 1.0f;
		IsLoading = false;
		
		if (onLevelLoaded != null)
		{
			onLevelLoaded();
		}
	}
	
	public virtual void SetPlayState(EPlayState state)
	{
		GameTime.SetPlayState(state);
		PlayState = state;
		// The consumable loader is not given the play state. Only the game clock, the environment
		// and the waves get it.
		environment.SetPlayState(state);
		_wave.SetPlayState(state);
	}
	
	public virtual void SetTimeScale(float value)
	{
		// Negative scales are clamped to 0, which freezes time instead of running it backwards.
		if (value < 0.0f)
		{
			value = 0.0f;
		}
		GameTime.SetTimeScale(value);
		environment.SetTimeScale(value);
		_wave.SetTimeScale(value);
		_consumable.SetTimeScale(value);
	}
	
	public virtual void Restart()
	{
		if (_wave != null)
		{
			// A full restart rewinds to wave 0 with the true flag, and also resets objectives and
			// statistics, which RestartFrom does not do.
			_wave.RestartFrom(0, true);
		}
		if (CurrentInfo != null)
		{
			for (int i = 0; i < CurrentInfo.Objectives.Length; i++)
			{
				CurrentInfo.Objectives[i].Restart(false);
			}
		}
		_consumable.Restart();
		Game.Instance.Statistics.Clear();
		if (onLevelRestarted != null)
		{
			onLevelRestarted();
		}
	}
	
	public virtual void RestartFrom(int waveIndex)
	{
		// Consumables are reset before the waves are rewound, while Restart rewinds the waves
		// first.
		_consumable.Restart();
		if (_wave != null)
		{
			_wave.RestartFrom(waveIndex, false);
		}
		if (onLevelRestartedFrom != null)
		{
			onLevelRestartedFrom(waveIndex);
		}
	}
	
	public virtual void Clear()
	{
		// Every loader is null-checked so that Clear can run from OnDestroy after the serialized
		// references have gone.
		PlayState 		= EPlayState.Stop;
		Progress 		= 0.0f;
		IsLoading 		= false;
		
		if (environment != null)
		{
			environment.Clear();
		}
		if (_wave != null)
		{
			_wave.Clear();
		}
		if (_consumable != null)
		{
			_consumable.Clear();
		}
		if (CurrentInfo != null)
		{
			CurrentInfo.UnloadObjectives(true);
		}
		
		CurrentInfo 	= null;
		CurrentLevel 	= null;

		if (Game.Instance != null)
		{
			Game.Instance.Clear();
		}

		if (onLevelUnloaded != null)
		{
			onLevelUnloaded();
		}
	}
}
