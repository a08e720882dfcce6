/*
 * Runs scripted cutscenes. A singleton controller picks a Cutscene by id when a level loads,
 * pauses waves and sets up the tutorial UI. A coroutine then waits while the Cutscene steps itself
 * through pre-delay, playing and post-delay states. Each Cutscene hands frame time to its child
 * CutsceneControls, passes their sound events to an audio controller it instantiates in Prepare,
 * and releases everything in Stop. Prepare must run before Play, and Stop can be called more than
 * once because it null-checks and clears what it releases.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class Cutscene : MonoBehaviour
{
	/// <summary>
	/// Stopped is the only state that IsPlaying treats as finished; DoUpdate does nothing in
	/// Stopped or Done.
	/// </summary>
	protected enum EState : byte
	{
		Stopped,
		PreWaiting,
		Playing,
		PostWaiting,
		Done
	}

	[Header("Level")]
	[SerializeField]
	private int _id = -1;

	[SerializeField]
	[Header("Duration")]
	private float duration;

	[SerializeField]
	protected float preDelay;

	[SerializeField]
	protected float postDelayTime;

	[Header("UI Settings")]
	[SerializeField]
	private bool _showBars;

	[SerializeField]
	private bool _showContinueButton;

	[SerializeField]
	private bool _showGameUI;

	[SerializeField]
	[Header("Properties")]
	private bool _pauseWave;

	protected EState state;

	protected float time;

	protected WaveLoaded wave;

	protected AudioController audioController;

	[Header("Audio")]
	[PAAsset]
	[SerializeField]
	private int audioControllerAsset = -1;

	/// <summary>
	/// Starts empty so that Stop can loop over it before Prepare has filled it.
	/// </summary>
	private CutsceneControls[] controls = new CutsceneControls[0];

	private GameObject instantiatedAudioObject;

	private GameObject audioObject;

	public int Id => _id;

	public float Duration => duration;

	public bool ShowBars => _showBars;

	public bool ShowContinueButton => _showContinueButton;

	public bool ShowGameUI => _showGameUI;

	public bool PauseWave => _pauseWave;

	public bool IsPlaying => state != EState.Stopped;

	/// <summary>
	/// Stops each child control first so it starts from its reset state, subscribes PlayAudio to
	/// its sounds, blocks game and UI input, recalls every player's weapon and loads the audio
	/// controller; Stop undoes each of these steps.
	/// </summary>
	public virtual bool Prepare(WaveLoaded wave)
	{
		this.wave = wave;
		SetState(EState.PreWaiting);
		controls = GetComponentsInChildren<CutsceneControls>();
		for (int i = 0; i < controls.Length; i++)
		{
			controls[i].Stop();
			controls[i].onSoundPlayed += PlayAudio;
		}
		CInput.SetEnabled(false);
		MonoSingleton<UIManager>.Instance.SetInputEnabled(false);
		for (int j = 0; j < MonoSingleton<Game>.Instance.PlayerCount; j++)
		{
			UnitController player = MonoSingleton<Game>.Instance.GetPlayer(j);
			PlayerControls playerControls = player.Controls as PlayerControls;
			if (playerControls != null)
			{
				playerControls.Weapon.ReturnToSender();
			}
		}
		wave.MarkAsUserControlled(userControlled: true);
		Data.Asset asset = DataStorage.Assets.Get(audioControllerAsset);
		audioObject = (GameObject)AssetLoader.Get(asset);
		instantiatedAudioObject = UnityEngine.Object.Instantiate(audioObject);
		audioController = instantiatedAudioObject.GetComponent<AudioController>();
		return true;
	}

	public virtual void Play()
	{
		time = 0f;
		// time is cleared here so the pre-delay counts from the call to Play rather than from
		// Prepare.
		SetState(EState.PreWaiting);
	}

	public virtual void Stop()
	{
		SetState(EState.Stopped);
		for (int i = 0; i < controls.Length; i++)
		{
			controls[i].Stop();
			controls[i].onSoundPlayed -= PlayAudio;
		}
		if (wave != null)
		{
			wave.MarkAsUserControlled(userControlled: false);
		}
		if (MonoSingleton<UIManager>.Instance != null)
		{
			MonoSingleton<UIManager>.Instance.SetInputEnabled(true);
		}
		CInput.SetEnabled(true);
		if (audioObject != null)
		{
			AssetLoader.Unload(audioObject);
		}
		if (instantiatedAudioObject != null)
		{
			UnityEngine.Object.Destroy(instantiatedAudioObject);
		}
		instantiatedAudioObject = null;
		audioObject = null;
		audioController = null;
	}

	public virtual void DoUpdate(float dt)
	{
		switch (state)
		{
		case EState.PreWaiting:
			DoUpdatePreWaiting(dt);
			break;
		case EState.Playing:
			DoUpdatePlaying(dt);
			break;
		case EState.PostWaiting:
			DoUpdatePostWaiting(dt);
			break;
		}
	}

	/// <summary>
	/// Time past preDelay is dropped. With preDelay 0.5 and dt 0.2, the controls enable on the
	/// third frame at time 0.6, and Playing starts at 0 rather than 0.1.
	/// </summary>
	protected virtual void DoUpdatePreWaiting(float dt)
	{
		time += dt;
		if (!(time < preDelay))
		{
			for (int i = 0; i < controls.Length; i++)
			{
				controls[i].Enable();
			}
			time = 0f;
			SetState(EState.Playing);
		}
	}

	/// <summary>
	/// While GameTime.TimeScale is below 1 nothing advances, so both the cutscene timer and its
	/// controls freeze; dt is already scaled by CutsceneController.Update.
	/// </summary>
	protected virtual void DoUpdatePlaying(float dt)
	{
		if (!(GameTime.TimeScale < 1f))
		{
			time += dt;
			for (int i = 0; i < controls.Length; i++)
			{
				controls[i].DoUpdate(dt);
			}
			if (!(time < duration))
			{
				time = 0f;
				SetState(EState.PostWaiting);
			}
		}
	}

	protected virtual void DoUpdatePostWaiting(float dt)
	{
		time += dt;
		if (!(time < postDelayTime))
		{
			// The wave resumes only at the end of the post delay, so it stays paused through the
			// pre-delay, the duration and the post-delay combined.
			wave.UnPause();
			SetState(EState.Stopped);
		}
	}

	protected virtual void SetState(EState newState)
	{
		state = newState;
	}

	protected void PlayAudio(EAudioClip clip)
	{
		// Sound events that arrive after Stop has cleared the controller are dropped.
		if (audioController != null)
		{
			audioController.Play(clip);
		}
	}
}
public class CutsceneController : MonoSingleton<CutsceneController>
{
	[Header("Camera")]
	[SerializeField]
	private Camera _tutorialCamera;

	[Header("Trigger")]
	[SerializeField]
	private EventCollider2D _trigger;

	/// <summary>
	/// Filled from child Cutscene components in Awake; Get searches it in order and returns the
	/// first match on id.
	/// </summary>
	private Cutscene[] cutscenes = new Cutscene[0];

	/// <summary>
	/// Set for each cutscene in PlayCutscene and read again by DoRun and EndCutscene to keep the
	/// tutorial camera and UI up.
	/// </summary>
	private bool followedByTutorial;

	public Camera TutorialCamera => _tutorialCamera;

	public Cutscene Current
	{
		get;
		private set;
	}

	protected override void Awake()
	{
		base.Awake();
		cutscenes = GetComponentsInChildren<Cutscene>();
		MonoSingleton<LevelController>.Instance.onLevelLoaded += OnLevelLoaded;
		MonoSingleton<LevelController>.Instance.onLevelUnloaded += OnLevelUnloaded;
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		if (MonoSingleton<LevelController>.Instance != null)
		{
			MonoSingleton<LevelController>.Instance.onLevelLoaded -= OnLevelLoaded;
			MonoSingleton<LevelController>.Instance.onLevelUnloaded -= OnLevelUnloaded;
		}
	}

	private void Update()
	{
		float dt = UnityEngine.Time.deltaTime * GameTime.TimeScale;
		if (Current != null && Current.IsPlaying)
		{
			Current.DoUpdate(dt);
		}
	}

	private void PlayCutscene(int cutsceneId, WaveLoaded wave)
	{
		Cutscene cutscene = Get(cutsceneId);
		followedByTutorial = FollowedByTutorial(cutsceneId);
		// The wave loader is paused when a tutorial follows, even if no cutscene with this id
		// exists.
		if (followedByTutorial || (cutscene != null && cutscene.PauseWave))
		{
			MonoSingleton<LevelController>.Instance.WaveLoader.Pause();
		}
		if (cutscene != null)
		{
			// Any earlier DoRun coroutine is stopped and the current cutscene released before the
			// new one takes over.
			StopAllCoroutines();
			if (Current != null)
			{
				Current.Stop();
			}
			Current = cutscene;
			if (Current.Prepare(wave))
			{
				_tutorialCamera.enabled = true;
				UIFormTutorial form = MonoSingleton<UIManager>.Instance.GetForm<UIFormTutorial>();
				form.SetInputEnabled(false, false);
				form.SetBarVisibility(cutscene.ShowBars, cutscene.ShowBars);
				form.HideContinueButton(cutscene.ShowContinueButton);
				UIFormGame gameForm = MonoSingleton<UIManager>.Instance.GetForm<UIFormGame>();
				gameForm.SetVisibility(cutscene.ShowGameUI, immediately: false);
				MonoSingleton<Game>.Instance.Statistics.isEnabled = false;
				StartCoroutine(DoRun(cutscene, wave));
			}
		}
	}

	private IEnumerator DoRun(Cutscene cutscene, WaveLoaded wl)
	{
		cutscene.Play();
		// The cutscene stops counting as playing only when it reaches Stopped, which its own
		// post-delay step or an outside Stop sets.
		while (cutscene.IsPlaying)
		{
			yield return null;
		}
		if (!followedByTutorial)
		{
			_tutorialCamera.enabled = false;
		}
		if (Current != null)
		{
			Current.Stop();
		}
		EndCutscene();
		yield return null;
	}

	public void EndCutscene()
	{
		if (Current != null)
		{
			Current.Stop();
		}
		// When a tutorial follows, its camera and UI are left as they are and the waves restart
		// from index 0 instead of the game UI being restored.
		if (!followedByTutorial)
		{
			UIFormTutorial form = MonoSingleton<UIManager>.Instance.GetForm<UIFormTutorial>();
			form.SetInputEnabled(false, false);
			form.HideBarVisibility();
			UIFormGame gameForm = MonoSingleton<UIManager>.Instance.GetForm<UIFormGame>();
			if (!gameForm.IsVisible)
			{
				gameForm.SetVisibility(visible: true, immediately: false);
			}
			_trigger.SetEnabled(enable: true);
		}
		else
		{
			MonoSingleton<LevelController>.Instance.WaveLoader.RestartFrom(0);
		}
		MonoSingleton<Game>.Instance.Statistics.isEnabled = true;
		Current = null;
	}

	private Cutscene Get(int id)
	{
		for (int i = 0; i < cutscenes.Length; i++)
		{
			Cutscene cutscene = cutscenes[i];
			if (cutscene.Id == id)
			{
				return cutscene;
			}
		}
		return null;
	}

	private bool FollowedByTutorial(int cutsceneId)
	{
		Data.LevelInfo currentInfo = MonoSingleton<LevelController>.Instance.CurrentInfo;
		// The result comes from the current level info alone. -1 marks an absent tutorial or wave
		// index, so this is true only when a tutorial exists and shares the cutscene's wave index.
		if (currentInfo.TutorialId != -1 && currentInfo.TutorialWaveIndex != -1 && currentInfo.TutorialWaveIndex == currentInfo.CutsceneWaveIndex)
		{
			return true;
		}
		return false;
	}

	private void OnLevelLoaded()
	{
		int firstWaveIndex = 0;
		Data.LevelInfo currentInfo = MonoSingleton<LevelController>.Instance.CurrentInfo;
		// Only cutscenes set on the first wave (index 0) are started from level load.
		if (currentInfo.CutsceneId != -1 && currentInfo.CutsceneWaveIndex == firstWaveIndex)
		{
			WaveLoaded wave = MonoSingleton<LevelController>.Instance.WaveLoader.GetWave(firstWaveIndex);
			if (wave != null)
			{
				PlayCutscene(currentInfo.CutsceneId, wave);
			}
		}
	}

	private void OnLevelUnloaded()
	{
		// Clears the current cutscene so nothing keeps updating into the next level.
		if (Current != null)
		{
			Current.Stop();
		}
		Current = null;
	}
}
