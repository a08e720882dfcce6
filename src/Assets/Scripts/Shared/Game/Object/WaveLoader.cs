/*
 * Drives a level's enemy waves. Prepare builds one WaveLoaded per available wave layer, sizes the
 * unit pools from per-wave unit counts and waits for prototype units to load. DoUpdate then
 * advances a state machine each frame. WaveLoaded spawns its wave from the pool, tracks live units
 * through pool-return and AI-death callbacks, and sets itself to Running, PartiallyEnded or Ended
 * according to its type and timer. WaveLoader reads those states to choose the next wave; while a
 * Condition wave is active, it cycles through the ConditionalRepeatable waves that follow it until
 * the condition wave ends.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Data;

[Serializable]
public class WaveLoaded
{
	/// <summary>
	/// Waiting is the default and is set again by Restart. Running is set by Create and UnPause.
	/// PartiallyEnded means the timer ran out while units remained. Ended means no units remain.
	/// </summary>
	public enum EState : byte
	{
		Waiting,
		Paused,

		Running,
		PartiallyEnded,
		Ended
	}

	[SerializeField]
	private EState _state;

	/// <summary>
	/// Count of live units from this wave: Create adds one per spawned unit, and each unit is
	/// removed once, by whichever callback fires first.
	/// </summary>
	[SerializeField]
	private int _unitCount;

	[SerializeField]
	private WaveObject[] objs = new WaveObject[0];
	[SerializeField]
	private WaveLayer waveLayer;

	/// <summary>
	/// Set from the layer's Time in Create and reduced by raw dt, whereas Time is scaled by the
	/// layer's TimeScale.
	/// </summary>
	private float timeLeft;
	private Vector3 spawnPosition = Vector3.zero;

	/// <summary>
	/// A last wave of type Start, ConditionalRepeatable or TimePassed never times out; it ends only
	/// when all its units are gone.
	/// </summary>
	private bool isLastLayer;
	private bool isUserControlled;

	/// <summary>
	/// Flattens the objects of every layer that is available for the given layer information into
	/// one array. Scale and TimeScale start at 1, so at first only the layer's own values apply.
	/// </summary>
	public WaveLoaded(WaveLayer wl, LayerInformation li, bool isLastLayer, Vector3 spawnPosition)
	{
		this.waveLayer = wl;
		this.isLastLayer = isLastLayer;
		this.spawnPosition = spawnPosition;

		Layer<WaveObject>[] layers = LayerUtility.GetAvailableLayers<WaveObject>(wl.Objects, li);
		List<WaveObject> temporaryObjects = new List<WaveObject>(32);
		for (int j = 0; j < layers.Length; j++)
		{
			temporaryObjects.AddRange(layers[j].Objects);
		}
		objs = temporaryObjects.ToArray();

		Scale = 1.0f;
		TimeScale = 1.0f;
	}

	public EState State
	{
		get
		{
			return _state;
		}
	}
	public int UnitCount
	{
		get
		{
			return _unitCount;
		}
	}

	public EWaveType Type
	{
		get
		{
			return waveLayer.Type;
		}
	}
	public EWaveConditionType ConditionType
	{
		get
		{
			return waveLayer.ConditionType;
		}
	}

	public int WaveId
	{
		get
		{
			return waveLayer.Id;
		}
	}
	public string WaveName
	{
		get
		{
			return waveLayer.Name;
		}
	}

	public float Time
	{
		get;
		private set;
	}
	public float Scale
	{
		get;
		set;
	}
	public float TimeScale
	{
		get;
		set;
	}

	public void Create()
	{
		var currentLevel = MonoSingleton<LevelController>.Instance.CurrentLevel;
		Time = 0.0f;
		_unitCount = 0;

		float x = currentLevel.LaneXDistance;
		float z = currentLevel.LaneYDistance;

		// Base spawn point, adjusted by WaveUtility to the level's lane layout. Example: Position
		// 2 and Lane 1, with LaneXDistance 0.5 and LaneYDistance 1.2, place a unit at base + (1.0,
		// 1.2, 0).
		Vector3 spawnPosition = WaveUtility.GetSpawnPosition(
			this.spawnPosition,
			currentLevel.LaneYStartPosition,
			z,
			currentLevel.LaneSpawnPosition,
			currentLevel.LaneCount
			);

		for (int i = 0; i < objs.Length; i++)
		{
			WaveObject wo = objs[i];
			// The pool key is UnitId plus 1024, e.g. UnitId 3 reads pool 1027.
			int id = 1024 + wo.UnitId;

			IPoolable element = Pool.Get(id);
			UnitController controller = (UnitController)element;
			// Both the return handler and the death handler are hooked, and whichever fires first
			// unhooks both, so a unit that dies and is later returned is subtracted only once.
			controller.onReturned += OnReturned;

			AiControls controls = controller.Controls as AiControls;
			if (controls != null) controls.onStateChanged += OnStateChanged;

			// spawn unit
			Transform objTransform = controller.transform;
			objTransform.position = spawnPosition + new Vector3(objs[i].Position * x, objs[i].Lane * z, 0.0f);
			// Example: a layer Scale of 1.5 and a wave Scale of 2 give a uniform scale of 3.
			float scale = waveLayer.Scale * Scale;
			objTransform.localScale = new Vector3(scale, scale, scale);

			element.OnPoolUsed();

			// reset position depending on time
			float timeScale = waveLayer.TimeScale * TimeScale;
			controller.Animator.DoReset();
			controller.Animator.DoUpdate(0.0f, GameTime.TimeScale * timeScale);
			controller.SetUnchangeableTimeScale(timeScale);

			// refresh sorting
			controller.Animator.GetComponent<ZSorting>().Refresh();

			_unitCount++;
		}

		timeLeft = waveLayer.Time;

		_state = EState.Running;
	}

	public WaveObject[] GetSpawnableUnits()
	{
		return objs;
	}

	/// <summary>
	/// Time advances before the pause and user-control checks, so it keeps counting while either
	/// one holds.
	/// </summary>
	public void DoUpdate(float dt)
	{
		Time += dt * waveLayer.TimeScale;

		if (State == EState.Paused) return;
		if (isUserControlled) return;

		// An EndDelay wave starts its countdown only after its last unit is gone. Example: with
		// layer Time 2, it becomes Ended about 2 seconds of dt after the last unit goes.
		if (Type == EWaveType.EndDelay)
		{
			if (UnitCount != 0) return;

			timeLeft -= dt;
			if (timeLeft < 0.0f)
			{
				_state = (UnitCount == 0 ? EState.Ended : EState.PartiallyEnded);
			}
		}
		else if (Type == EWaveType.Start || Type == EWaveType.ConditionalRepeatable)
		{
			timeLeft -= dt;
			// The wave ends as soon as no units remain. Unless it is the last wave, it becomes
			// PartiallyEnded once the timer drops below zero, so the loader can move on while
			// units are still alive.
			if (UnitCount == 0 || (!isLastLayer && timeLeft < 0.0f))
			{
				_state = (UnitCount == 0 ? EState.Ended : EState.PartiallyEnded);
			}
		}
		else if (Type == EWaveType.Condition)
		{
			if (ConditionType == EWaveConditionType.TimePassed)
			{
				timeLeft -= dt;
				if (UnitCount == 0 || (!isLastLayer && timeLeft < 0.0f))
				{
					_state = (UnitCount == 0 ? EState.Ended : EState.PartiallyEnded);
				}
			}
			else if (ConditionType == EWaveConditionType.AllKilled)
			{
				// The timer only runs while the wave is Running, so PartiallyEnded is set once.
				// The wave still becomes Ended when its last unit goes, whether or not time ran
				// out.
				if (_state == EState.Running)
				{
					timeLeft -= dt;
					if (timeLeft < 0.0f)
					{
						_state = EState.PartiallyEnded;
					}
				}

				if (UnitCount == 0)
				{
					_state = EState.Ended;
				}
			}
		}
	}

	/// <summary>
	/// Returns unit ids in the order they are first seen, e.g. objects with ids 4, 2, 4, 7 give [4,
	/// 2, 7].
	/// </summary>
	public int[] GetUniqueUnitIds()
	{
		List<int> unitIds = new List<int>();
		for (int j = 0; j < objs.Length; j++)
		{
			int unitId = objs[j].UnitId;

			if (!unitIds.Contains(unitId))
			{
				unitIds.Add(unitId);
			}
		}

		return unitIds.ToArray();
	}

	/// <summary>
	/// Before the wave starts, all of its objects count as remaining; after that, only live units
	/// count.
	/// </summary>
	public int GetUnitCount()
	{
		return State == EState.Waiting ?
			objs.Length :
			_unitCount;
	}
	public int GetUnitCount(int unitId)
	{
		int result = 0;
		for (int i = 0; i < objs.Length; i++)
		{
			if (objs[i].UnitId == unitId)
			{
				result++;
			}
		}
		return result;
	}

	private void OnReturned(UnitController controller)
	{
		_unitCount--;
		controller.onReturned -= OnReturned;

		AiControls controls = controller.Controls as AiControls;
		if (controls != null) controls.onStateChanged -= OnStateChanged;
	}
	/// <summary>
	/// Only the Dead state counts; other AI state changes leave both subscriptions in place.
	/// </summary>
	private void OnStateChanged(AiControls controls, AiControls.EState state)
	{
		if (state == AiControls.EState.Dead)
		{
			_unitCount--;
			controls.Controller.onReturned -= OnReturned;
			controls.onStateChanged -= OnStateChanged;
		}
	}

	public void MarkAsUserControlled(bool userControlled)
	{
		isUserControlled = userControlled;
	}
	public void Restart()
	{
		_state = EState.Waiting;
		_unitCount = 0;
		timeLeft = 0.0f;
	}
	/// <summary>
	/// Pausing stops the state logic but not Time. UnPause always resumes as Running, whatever
	/// state the wave held before.
	/// </summary>
	public void PauseWave()
	{
		_state = EState.Paused;
	}
	public void UnPause()
	{
		_state = EState.Running;
	}
}

public class WaveLoader : ObjectLoader
{
	/// <summary>
	/// Waiting idles after Clear or Pause. Preloading counts down before the first wave loads.
	/// Running advances the waves. Done is reached once no wave can load and every wave has Ended.
	/// </summary>
	public enum State : byte
	{
		Waiting,
		Preloading,
		Running,
		Done
	}

	[SerializeField, Header("State")]
	private State _state = State.Preloading;
	private State pausedState = State.Running;

	[Header("Spawn")]
	[SerializeField]
	private Transform spawnTransform;
	[SerializeField]
	private Transform startTriggerTransform;
	[SerializeField]
	private Transform lateStartTriggerTransform;

	[Header("StartTime")]
	[SerializeField]
	private float timeBeforeStart = 1.0f;
	/// <summary>
	/// Set to timeBeforeStart by Clear. RestartFrom sets it to zero, so the restarted wave loads on
	/// the next update.
	/// </summary>
	private float startTimer;

	private WaveLoaded[] waves = new WaveLoaded[0];
	private WaveOption[] options = new WaveOption[0];

	/// <summary>
	/// The index of the wave being driven. It is -1 while a condition wave runs with no repeatable
	/// active, and waves.Length after the last wave.
	/// </summary>
	private int current;
	public int startIndex = 0;
	/// <summary>
	/// The index of the active Condition wave, or -1. While it is set, UpdateConditional decides
	/// how the waves progress.
	/// </summary>
	private int conditional = -1;

	public Action onWavesStarted;
	public Action onWavesDepleted;
	public Action<int> onWavePreStarted;
	public Action<int> onWaveStarted;

	[SerializeField, HideInInspector]
	private bool _isLoading = true;

	public State Current
	{
		get
		{
			return _state;
		}
	}

	public int CurrentWaveIndex
	{
		get
		{
			return current;
		}
	}
	public int CurrentWaveId
	{
		get
		{
			// Returns -1 while current is -1 or past the last wave.
			return current >= 0 && current < waves.Length ? waves[current].WaveId : -1;
		}
	}
	public string CurrentWaveName
	{
		get
		{
			return current >= 0 && current < waves.Length ? waves[current].WaveName : "Unknown";
		}
	}

	public int WaveCount
	{
		get
		{
			return waves.Length;
		}
	}

	public bool IsLoading
	{
		get
		{
			return _isLoading;
		}
	}

	/// <summary>
	/// Places the late start trigger at the right screen edge and moves the start trigger and the
	/// spawn point with it, keeping their original x offsets. This needs Camera.main and a
	/// Collider2D on the late trigger.
	/// </summary>
	private void Start()
	{
		// camera should be preset
		Camera camera = Camera.main;
		Vector3 right_screen = camera.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height * 0.5f));
		float delta = startTriggerTransform.position.x - lateStartTriggerTransform.position.x;
		float delta2 = spawnTransform.position.x - lateStartTriggerTransform.position.x;

		// Example: a right edge at x 10 and a collider half-width of 0.5 put the late trigger at x
		// 9, y 1.
		lateStartTriggerTransform.position = new Vector3(
			right_screen.x - lateStartTriggerTransform.GetComponent<Collider2D>().bounds.extents.x - 0.5f,
			1.0f,
			0.0f);

		startTriggerTransform.position = new Vector3(
			lateStartTriggerTransform.position.x + delta,
			startTriggerTransform.position.y,
			0.0f);

		spawnTransform.position = new Vector3(
			lateStartTriggerTransform.position.x + delta2,
			spawnTransform.position.y,
			0.0f);
	}

	/// <summary>
	/// A coroutine to run before DoUpdate. It clears earlier state, sets up the options, builds the
	/// waves, fills the unit pools, and leaves the loader in Preloading at startIndex.
	/// </summary>
	public IEnumerator Prepare(WaveLayerInformation information, WaveLayer[] layers, params WaveOption[] options)
	{
		Clear();

		// merge the configured drop option into the given one, or add it
		WaveOptionDrop wod = null;
		// In both branches the options end up containing a WaveOptionDrop.
		if (WaveUtility.TryGetWaveOption<WaveOptionDrop>(options, out wod))
		{
			wod.Merge(DataStorage.Configuration.OptionDrop);
		}
		else
		{
			ArrayUtility.Add(ref options, DataStorage.Configuration.OptionDrop);
		}

		this.options = options;

		Layer<WaveObjectLayer>[] waveLayers = LayerUtility.GetAvailableLayers<WaveObjectLayer>(layers, information.Information);
		waves = new WaveLoaded[waveLayers.Length];
		for (int i = 0; i < waveLayers.Length; i++)
		{
			WaveLayer wl = (WaveLayer)waveLayers[i];
			LayerInformation li = information.GetLayer(wl.Id);

			// Only the final available layer is flagged as last.
			waves[i] = new WaveLoaded(wl, li, i + 1 == waveLayers.Length, spawnTransform.position);
		}

		List<int> uniqueUnitIds = new List<int>(4);
		for (int i = 0; i < waves.Length; i++)
		{
			WaveLoaded wave = waves[i];

			int[] uniqueIds = wave.GetUniqueUnitIds();

			for (int j = 0; j < uniqueIds.Length; j++)
			{
				if (uniqueUnitIds.Contains(uniqueIds[j])) continue;
				uniqueUnitIds.Add(uniqueIds[j]);
			}
		}

		// Pool size per unit id is the peak, over all waves, of the wave's own count plus half the
		// previous wave's count rounded up, capped at the total across all waves. Example: counts
		// 4, 2, 6 give 4, 4 and 7, and a total of 12, so the pool holds 7.
		int[] counts = new int[uniqueUnitIds.Count];
		int[] maxCounts = new int[uniqueUnitIds.Count];
		int[] previous = new int[uniqueUnitIds.Count];

		for (int i = 0; i < waves.Length; i++)
		{
			WaveLoaded wave = waves[i];

			for (int j = 0; j < counts.Length; j++)
			{
				int unitId = uniqueUnitIds[j];
				int count = wave.GetUnitCount(unitId);
				int temp = count + Mathf.CeilToInt(previous[j] * 0.5f);

				previous[j] = count;

				maxCounts[j] += count;

				if (temp > counts[j])
				{
					counts[j] = temp;
				}
			}
		}

		for (int i = 0; i < options.Length; i++)
		{
			WaveOption wo = options[i];
			wo.Clear();
			wo.Setup(waves);
		}

		UnitController[] ucs = new UnitController[counts.Length];

		// Creates one prototype UnitController per unique unit id, parented under the loader; all
		// of them load concurrently.
		for (int i = 0; i < counts.Length; i++)
		{
			Unit unit = DataStorage.Units.Get(uniqueUnitIds[i]);
			GameObject unitObject = new GameObject("Unit");
			unitObject.transform.parent = transform;
			UnitController controller = unitObject.AddComponent<UnitController>();
			ucs[i] = controller;

			StartCoroutine(controller.Setup(unit));
		}

		// wait for units to load
		for (int i = 0; i < ucs.Length; i++)
		{
			while (ucs[i].IsLoading)
			{
				yield return null;
			}
		}

		for (int i = 0; i < ucs.Length; i++)
		{
			UnitController controller = ucs[i];
			// create Pool
			Pool.Create(controller, Mathf.Min(counts[i], maxCounts[i]));
			controller.gameObject.SetActive(false);
		}

		// IsLoading turns false only after every pool has been created.
		current = startIndex;
		_state = State.Preloading;
		_isLoading = false;

		yield return null;
	}

	public IEnumerator PostSetup()
	{
		for (int i = 0; i < options.Length; i++)
		{
			options[i].PostSetup(waves);
		}
		yield return null;
	}

	/// <summary>
	/// Nothing runs unless the play state is Playing; the Waiting and Done states do nothing here
	/// either.
	/// </summary>
	public void DoUpdate(float dt)
	{
		if (PlayState != EPlayState.Playing) return;

		if (_state == State.Preloading)
		{
			UpdatePreloading(dt);
		}
		else if (_state == State.Running)
		{
			UpdateRunning(dt);
		}
	}
	/// <summary>
	/// When the start timer expires, the wave at current is loaded; if current is already past the
	/// last wave, the loader goes straight to Done.
	/// </summary>
	private void UpdatePreloading(float dt)
	{
		startTimer -= dt;
		if (startTimer > 0.0f) return;

		if (LoadWave(current))
		{
			_state = State.Running;

			if (onWavesStarted != null) onWavesStarted.Invoke();
		}
		else
		{
			_state = State.Done;

			if (onWavesDepleted != null) onWavesDepleted.Invoke();
		}
	}
	/// <summary>
	/// Earlier waves that have not Ended keep updating so their units and states can settle, except
	/// the conditional wave, which UpdateConditional drives.
	/// </summary>
	private void UpdateRunning(float dt)
	{
		for (int i = 0; i < current; i++)
		{
			WaveLoaded wave = waves[i];

			if (i != conditional &&
				wave.State != WaveLoaded.EState.Ended)
			{
				wave.DoUpdate(dt);
			}
		}

		if (conditional != -1)
		{
			UpdateConditional(dt);
		}
		else if (UpdateCurrent(dt) == false)
		{
			// Clamping stops current at waves.Length. From then on, LoadWave fails every frame,
			// and Done comes only when every wave, including the earlier ones, has Ended.
			current = Mathf.Clamp(current + 1, 0, waves.Length);

			if (LoadWave(current) == false && CheckAllWavesAreDone())
			{
				_state = State.Done;

				if (onWavesDepleted != null) onWavesDepleted.Invoke();
			}
		}
	}
	/// <summary>
	/// Reports whether the current wave is still Running, and returns false when current is past
	/// the last wave.
	/// </summary>
	private bool UpdateCurrent(float dt)
	{
		if (waves.Length <= current) return false;

		WaveLoaded wave = waves[current];

		wave.DoUpdate(dt);

		return wave.State == WaveLoaded.EState.Running;
	}

	/// <summary>
	/// While the condition wave is Running, this only waits. When it is PartiallyEnded, the
	/// ConditionalRepeatable waves right after it are started or cycled. When it is Ended, this
	/// waits for the running repeatable to stop and then jumps to the first wave after the
	/// repeatables.
	/// </summary>
	private void UpdateConditional(float dt)
	{
		WaveLoaded wave = waves[conditional];

		wave.DoUpdate(dt);

		if (wave.State == WaveLoaded.EState.Running) return;
		else if (wave.State == WaveLoaded.EState.PartiallyEnded)
		{
			// in case its repeatable, we restart it right away
			if (current == conditional)
			{
				int index = 0;
				if (TryGetNextConditionalRepeatable(out index))
				{
					if (LoadWave(index))
					{
						current = index;
					}
					else
					{
						current = -1;
					}
				}
				else
				{
					current = -1;
				}
			}
			else
			{
				// When the running repeatable stops, the next one in the cycle is loaded; if none
				// exist, current becomes -1.
				if (current != -1 &&
					UpdateCurrent(dt) == false)
				{
					int index = 0;
					if (TryGetNextConditionalRepeatable(out index))
					{
						if (LoadWave(index))
						{
							current = index;
						}
					}
					else
					{
						current = -1;
					}
				}
			}

			return;
		}
		else if (wave.State == WaveLoaded.EState.Ended)
		{
			if (current != -1 &&
				UpdateCurrent(dt))
			{
				return;
			}
		}

		// Skips the block of ConditionalRepeatable waves and resumes with the next ordinary wave.
		current = conditional + 1;

		while (current < waves.Length)
		{
			wave = waves[current];

			if (wave.Type != EWaveType.ConditionalRepeatable) break;

			current++;
		}

		conditional = -1;

		if (LoadWave(current) == false && CheckAllWavesAreDone())
		{
			_state = State.Done;

			if (onWavesDepleted != null) onWavesDepleted.Invoke();
		}
	}

	/// <summary>
	/// Returns true for an empty array; any wave that is not Ended, including one never loaded,
	/// keeps the loader out of Done.
	/// </summary>
	private bool CheckAllWavesAreDone()
	{
		for (int i = waves.Length - 1; i >= 0; i--)
		{
			if (waves[i].State != WaveLoaded.EState.Ended)
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Waves from index onward go back to Waiting while earlier waves keep their state; the first
	/// wave loads on the next Playing update.
	/// </summary>
	public void RestartFrom(int index, bool isRestart = false)
	{
		// destroy all active units
		Pool.ReturnAll(isRestart);

		_state = State.Preloading;
		startTimer = 0.0f;
		current = index;
		conditional = -1;

		for (int i = index; i < waves.Length; i++)
		{
			waves[i].Restart();
		}

		for (int i = 0; i < options.Length; i++)
		{
			options[i].Restart(waves);
		}
	}
	/// <summary>
	/// Returns false without firing callbacks when index is past the end. conditional is set only
	/// when none is active, so repeatables loaded during a condition don't replace it.
	/// </summary>
	private bool LoadWave(int index)
	{
		if (index >= waves.Length) return false;

		WaveLoaded wave = waves[index];

		if (onWavePreStarted != null) onWavePreStarted.Invoke(wave.WaveId);
		wave.Create();
		if (conditional == -1)
		{
			conditional = wave.Type == EWaveType.Condition ? index : -1;
		}
		if (onWaveStarted != null) onWaveStarted.Invoke(wave.WaveId);

		return true;
	}

	public WaveLoaded GetWave(int index)
	{
		if (index < 0 || index >= waves.Length) return null;
		return waves[index];
	}

	public WaveObject[] GetAllSpawnableUnits()
	{
		List<WaveObject> objs = new List<WaveObject>();

		for (int i = 0; i < waves.Length; i++)
		{
			objs.AddRange(waves[i].GetSpawnableUnits());
		}

		return objs.ToArray();
	}
	/// <summary>
	/// Example: with 5 waves, startIndex 3 and length 10, the length is clamped to 2, so waves 3
	/// and 4 are used.
	/// </summary>
	public WaveObject[] GetAllSpawnableUnits(int startIndex, int length)
	{
		List<WaveObject> objs = new List<WaveObject>();

		length = Mathf.Clamp(length, 0, waves.Length - startIndex);

		for (int i = startIndex; i < startIndex + length; i++)
		{
			objs.AddRange(waves[i].GetSpawnableUnits());
		}

		return objs.ToArray();
	}

	public T GetOption<T>() where T : WaveOption
	{
		for (int i = 0; i < options.Length; i++)
		{
			WaveOption option = options[i];
			if (option is T) return (T)option;
		}
		return null;
	}

	/// <summary>
	/// Waves that have not started add their full object count; started waves add only their live
	/// units.
	/// </summary>
	public int GetUnitsRemaining()
	{
		int remaining = 0;

		for (int i = 0; i < waves.Length; i++)
		{
			remaining += waves[i].GetUnitCount();
		}

		return remaining;
	}
	/// <summary>
	/// Ignores ConditionalRepeatable waves. If every other wave has Ended, returns the last index,
	/// or -1 when there are no waves.
	/// </summary>
	public int GetFirstUnfinishedWave()
	{
		for (int i = 0; i < waves.Length; i++)
		{
			WaveLoaded wave = waves[i];

			if (wave.State != WaveLoaded.EState.Ended &&
				wave.Type != EWaveType.ConditionalRepeatable)
			{
				return i;
			}
		}

		return waves.Length - 1;
	}

	/// <summary>
	/// Counts the ConditionalRepeatable waves that directly follow the condition wave and picks the
	/// one after current, wrapping around. Example: conditional 2 with repeatables at 3 and 4 gives
	/// 3 from current 2, 4 from current 3, and 3 again from current 4.
	/// </summary>
	private bool TryGetNextConditionalRepeatable(out int index)
	{
		int start = conditional + 1;

		int repeats = start;

		for (; repeats < waves.Length; repeats++)
		{
			if (waves[repeats].Type != EWaveType.ConditionalRepeatable)
			{
				break;
			}
		}

		int count = repeats - start;

		index = count != 0 ? start + ((current + 1 - start) % count) : start;

		return count != 0;
	}

	private bool TryGetLayerInformation(int id, LayerInformation[] layerInformation, out LayerInformation information)
	{
		for (int i = 0; i < layerInformation.Length; i++)
		{
			information = layerInformation[i];

			if (information.Id == id)
			{
				return true;
			}
		}
		information = null;
		return false;
	}

	/// <summary>
	/// The state is saved only when it isn't already Waiting, so a second Pause keeps the saved
	/// state.
	/// </summary>
	public void Pause()
	{
		if (_state != State.Waiting) pausedState = _state;
		_state = State.Waiting;
	}
	/// <summary>
	/// Resets the saved state to Running, so an Unpause without a Pause resumes as Running.
	/// </summary>
	public void Unpause()
	{
		_state = pausedState;
		pausedState = State.Running;
	}

	/// <summary>
	/// Leaves an idle loader with no waves and the timer set to timeBeforeStart; the options are
	/// cleared but kept.
	/// </summary>
	public override void Clear()
	{
		base.Clear();

		_isLoading = true;
		startTimer = timeBeforeStart;
		_state = State.Waiting;

		waves = new WaveLoaded[0];
		current = startIndex;
		conditional = -1;

		for (int i = 0; i < options.Length; i++)
		{
			options[i].Clear();
		}
	}
}
