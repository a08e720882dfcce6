/*
 * Scripts a pooled non-player unit through a cutscene. Enable takes a unit from the pool, places
 * it at startPosition and holds it still with no movement direction and no collision events. After
 * startTime, each DoUpdate plays the clips in order, each one setting the unit's direction,
 * triggers and animation, and fires audio clips one after another. Stop returns the unit to the
 * pool and rewinds all clips and timers.
 */
using System;
using UnityEngine;

public class CCUnit : CutsceneControls
{
	[Serializable]
	public class Clip
	{
		[SerializeField]
		[Header("Animation")]
		private string _clipName = string.Empty;

		[SerializeField]
		private float _timeScale = 1f;

		[SerializeField]
		private float _duration = 1f;

		[SerializeField]
		private bool _isFlipped;

		[SerializeField]
		[Header("Movement")]
		private Vector2 _direction = new Vector2(-1f, 0f);

		[SerializeField]
		[Header("Triggers")]
		private bool _allowTriggers = true;

		private bool isStarted;

		private float time;

		public string ClipName => _clipName;

		public float TimeScale => _timeScale;

		public float Duration => _duration;

		public Vector2 Direction => _direction;

		public bool IsFlipped => _isFlipped;

		public bool AllowTriggers => _allowTriggers;

		public bool IsPlaying
		{
			get
			{
				if (isStarted)
				{
					return time < _duration;
				}
				return false;
			}
		}

		public void Start(AiControls controls, AnimationController animationController)
		{
			animationController.Play(_clipName);
			Vector3 localScale = controls.transform.localScale;
			localScale.x = (_isFlipped ? (-1f) : 1f);
			controls.transform.localScale = localScale;
			controls.SetMovementDirection(_direction);
			// Collision events follow each clip's _allowTriggers, so triggers can be off for some
			// clips and on for others.
			controls.useCollisionEvents = _allowTriggers;
			controls.SetState(AiControls.EState.Alive);
			// The clip's speed multiplies the game time scale: _timeScale 2 at a game scale of 0.5
			// gives the animator 1.
			controls.Controller.SetTimeScale(_timeScale * GameTime.TimeScale);
			time = 0f;
			isStarted = true;
		}

		public bool DoUpdate(AnimationController animationController, float dt)
		{
			time += dt;
			return IsPlaying;
		}

		public void Reset()
		{
			isStarted = false;
			time = 0f;
		}
	}

	[SerializeField]
	[Header("Unit id")]
	private int unitId;

	[SerializeField]
	private Clip[] clips = new Clip[0];

	[SerializeField]
	[Header("Clips")]
	private float startTime;

	[Header("Audio")]
	[SerializeField]
	private CutsceneAudioClip[] audioClips = new CutsceneAudioClip[0];

	[SerializeField]
	[Header("Position")]
	private Vector2 startPosition = Vector2.zero;

	private MonoPoolable poolableObject;

	private AiControls controls;

	private AnimationController controller;

	private UnitController unitController;

	private int currentIndex;

	private int currentAudioIndex;

	private float progress;

	/// <summary>
	/// True until every clip has finished; audio clips are not counted.
	/// </summary>
	public bool IsPlaying => currentIndex < clips.Length;

	public override void Enable()
	{
		base.Enable();
		// The pool key is unitId offset by 1024, the same key CutsceneMoving uses.
		poolableObject = (MonoPoolable)Pool.Get(1024 + unitId);
		unitController = poolableObject.GetComponent<UnitController>();
		unitController.transform.position = startPosition;
		unitController.isMovementUserControlled = false;
		controller = unitController.Animator;
		controller.DoReset();
		controller.DoUpdate(0f, GameTime.TimeScale);
		controller.GetComponent<ZSorting>().Refresh();
		controller.Enable();
		controls = (unitController.Controls as AiControls);
		controls.SetMovementDirection(Vector2.zero);
		// With no direction and collision events off, the unit stays put and triggers nothing
		// until the first clip starts.
		controls.useCollisionEvents = false;
	}

	public override void DoUpdate(float dt)
	{
		progress += dt;
		// A clip starts on the first frame it is current; a clip that finishes moves the index on
		// that frame, and the next clip starts on the following frame.
		if (!(progress < startTime) && currentIndex < clips.Length)
		{
			Clip clip = clips[currentIndex];
			if (!clip.IsPlaying)
			{
				clip.Start(controls, controller);
			}
			if (!clip.DoUpdate(controller, dt))
			{
				currentIndex++;
			}
			// Audio timers advance only on frames where startTime has passed and a clip is still
			// pending; each delay counts from when the previous sound fired.
			if (currentAudioIndex < audioClips.Length)
			{
				CutsceneAudioClip cutsceneAudioClip = audioClips[currentAudioIndex];
				if (cutsceneAudioClip.DoUpdate(dt))
				{
					PlayAudio(cutsceneAudioClip.SoundClip);
					currentAudioIndex++;
				}
			}
		}
	}

	public override void Stop()
	{
		base.Stop();
		if (poolableObject != null)
		{
			// The unit goes back to the pool before its controls are reset, and all references are
			// cleared so a later Enable fetches a new unit.
			Pool.Return(poolableObject);
		}
		if (controls != null)
		{
			controls.Reset();
		}
		poolableObject = null;
		controls = null;
		controller = null;
		currentIndex = 0;
		currentAudioIndex = 0;
		progress = 0f;
		for (int i = 0; i < clips.Length; i++)
		{
			clips[i].Reset();
		}
		for (int j = 0; j < audioClips.Length; j++)
		{
			audioClips[j].Reset();
		}
	}
}
