/*
 * Scripts one player through a cutscene. Enable takes the player unit, places it, turns off its
 * input and holds it frozen on the first clip's pose. After startTime, each DoUpdate advances the
 * current animation clip, the current movement and the current audio clip on their own, moving
 * each list to its next entry when the current one finishes. It can also attach the weapon and
 * throw it along waypoints. Stop restores input, rewinds every list and drops the cached
 * components so a later Enable starts fresh.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CCPlayer : CutsceneControls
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

		[Header("Flipped")]
		[SerializeField]
		private bool _isFlipped;

		private bool isStarted;

		private float time;

		public string ClipName => _clipName;

		public float TimeScale => _timeScale;

		public float Duration => _duration;

		public bool IsFlipped => _isFlipped;

		/// <summary>
		/// A clip counts as playing only after Start and until its own time reaches _duration; once
		/// finished it stays not playing until Reset.
		/// </summary>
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

		public void Setup(PlayerControls controls, AnimationController animationController)
		{
			animationController.Play(_clipName);
			Vector3 localScale = controls.transform.localScale;
			localScale.x = (_isFlipped ? (-1f) : 1f);
			controls.transform.localScale = localScale;
			// A time scale of 0 holds the player on the clip's first pose until Start runs.
			controls.Controller.SetTimeScale(0f);
		}

		public void Start(PlayerControls controls, AnimationController animationController)
		{
			animationController.Play(_clipName);
			Vector3 localScale = controls.transform.localScale;
			localScale.x = (_isFlipped ? (-1f) : 1f);
			controls.transform.localScale = localScale;
			controls.Controller.SetTimeScale(_timeScale * GameTime.TimeScale);
			time = 0f;
			// When game time is slowed below 1, the clip is not marked started, so the next
			// DoUpdateClips calls Start again and the clip begins over.
			isStarted = !(GameTime.TimeScale < 1f);
		}

		public bool DoUpdate(AnimationController animationController, float dt)
		{
			time += dt;
			return IsPlaying;
		}

		public void Reset(PlayerControls controls)
		{
			isStarted = false;
			time = 0f;
			if (controls != null)
			{
				// Gives the animator back the plain game time scale, dropping the clip's
				// multiplier.
				controls.Controller.SetTimeScale(GameTime.TimeScale);
			}
		}
	}

	[Serializable]
	public class Movement
	{
		[Header("Animation")]
		[SerializeField]
		private float _delay;

		[SerializeField]
		private float _duration = 1f;

		private bool isStarted;

		private float time;

		private Transform transform;

		[Header("Movement")]
		[SerializeField]
		private float xLength = 1f;

		[SerializeField]
		private AnimationCurve xMovementCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 0f));

		[SerializeField]
		private float yLength = 1f;

		[SerializeField]
		private AnimationCurve yMovementCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 0f));

		private Vector3 startPosition = Vector3.zero;

		public float Delay => _delay;

		public float Duration => _duration;

		public bool IsPlaying
		{
			get
			{
				if (isStarted)
				{
					// The delay is part of the playing window: with _delay 0.5 and _duration 2,
					// the movement plays until time 2.5.
					return time < _delay + _duration;
				}
				return false;
			}
		}

		public void Start(Transform transform)
		{
			this.transform = transform;
			startPosition = transform.position;
			time = 0f;
			isStarted = true;
		}

		public bool DoUpdate(float dt)
		{
			time += dt;
			if (time < _delay)
			{
				return true;
			}
			// Example: _delay 0.5, _duration 2 and time 1.5 give normalized 0.5, so the offset is
			// each curve at 0.5 times its length, added to the position captured in Start.
			float normalized = (time - _delay) / _duration;
			transform.position = startPosition + GetPosition(normalized, transform.position.z);
			return IsPlaying;
		}

		public Vector3 GetPosition(float normalized, float zValue)
		{
			return new Vector3(xMovementCurve.Evaluate(normalized) * xLength, yMovementCurve.Evaluate(normalized) * yLength, zValue);
		}

		public void Reset()
		{
			isStarted = false;
			time = 0f;
		}

		/// <summary>
		/// Draws the path in the editor as short yellow segments, sampling the curves in steps of
		/// 0.0025 from 0 to about 1.
		/// </summary>
		public void OnDrawGizmos(Vector3 startPosition)
		{
			Gizmos.color = Color.yellow;
			float step = 0.0025f;
			float normalized = 0f;
			Vector3 previous = startPosition + GetPosition(0f, 0f);
			while (normalized < 1f)
			{
				normalized += step;
				Vector3 position = startPosition + GetPosition(normalized, 0f);
				Gizmos.DrawLine(previous, position);
				previous = position;
			}
		}
	}

	[Header("Player")]
	[SerializeField]
	private int playerId;

	[SerializeField]
	private Clip[] clips = new Clip[0];

	[Header("Clips")]
	[SerializeField]
	private float startTime;

	[Header("Movement")]
	[SerializeField]
	private Movement[] movements = new Movement[0];

	[Header("Position")]
	[SerializeField]
	private Vector2 startPosition = Vector2.zero;

	[Header("Weapon")]
	[SerializeField]
	private bool useWeapon;

	[SerializeField]
	private float throwWeaponTime;

	[SerializeField]
	private float weaponAttatchTime;

	[SerializeField]
	private Vector2 weaponOffset = Vector3.zero;

	[SerializeField]
	private Vector3[] weaponWaypoints = new Vector3[0];

	[Header("Audio clips")]
	[SerializeField]
	private CutsceneAudioClip[] audioClips = new CutsceneAudioClip[0];

	private PlayerControls controls;

	private AnimationController controller;

	private UnitController unitController;

	private ZSorting sorting;

	private int currentIndex;

	private int currentMovementIndex;

	private int currentAudioIndex;

	private float progress;

	private bool hasUsedWeapon;

	/// <summary>
	/// True while either clips or movements remain; audio and the weapon are not counted.
	/// </summary>
	public bool IsPlaying => currentIndex < clips.Length || currentMovementIndex < movements.Length;

	public override void Enable()
	{
		base.Enable();
		unitController = MonoSingleton<Game>.Instance.GetPlayer(playerId);
		unitController.transform.position = startPosition;
		unitController.isMovementUserControlled = false;
		controller = unitController.Animator;
		controller.DoReset();
		controller.DoUpdate(0f, GameTime.TimeScale);
		controller.Enable();
		controls = (unitController.Controls as PlayerControls);
		controls.EnableInput(enabled: false);
		sorting = unitController.Animator.GetComponent<ZSorting>();
		// Needs at least one clip; currentIndex is 0 here on first use or after Stop.
		clips[currentIndex].Setup(controls, controller);
	}

	public override void DoUpdate(float dt)
	{
		progress += dt;
		// Nothing runs until progress reaches startTime, and the weapon times below are measured
		// from startTime, not from Enable.
		if (!(progress < startTime))
		{
			DoUpdateClips(dt);
			DoUpdateMovement(dt);
			DoUpdateAudioClips(dt);
			if (useWeapon && !hasUsedWeapon && progress - startTime > weaponAttatchTime)
			{
				controls.WeaponAttacher.Detach();
				controls.WeaponAttacher.Attach();
			}
			if (useWeapon && !hasUsedWeapon && progress - startTime > throwWeaponTime)
			{
				// The first point is the player's current position plus weaponOffset, and each
				// waypoint is relative to it: a player at (3, 1), offset (0, 0.5) and waypoint (2,
				// 0) give (5, 1.5).
				Vector2[] points = new Vector2[weaponWaypoints.Length + 1];
				points[0] = controls.transform.position + (Vector3)weaponOffset;
				for (int i = 0; i < weaponWaypoints.Length; i++)
				{
					points[i + 1] = (Vector2)weaponWaypoints[i] + points[0];
				}
				// Weapon state listeners are detached for the throw and put back afterwards, so
				// the throw raises no state-changed callbacks.
				Action<EIWeapon.EState> onStateChanged = controls.Weapon.onStateChanged;
				controls.Weapon.onStateChanged = null;
				controls.Weapon.Throw(points);
				controls.Weapon.onStateChanged = onStateChanged;
				// Stops the throw and the attach step from running again in this playback.
				hasUsedWeapon = true;
			}
			sorting.Refresh();
		}
	}

	private void DoUpdateClips(float dt)
	{
		if (currentIndex >= clips.Length)
		{
			return;
		}
		Clip clip = clips[currentIndex];
		// A clip starts on the first frame it is current. A clip that finishes moves the index on
		// that same frame, and the next clip starts on the following frame.
		if (!clip.IsPlaying)
		{
			clip.Start(controls, controller);
		}
		if (!clip.DoUpdate(controller, dt))
		{
			currentIndex++;
		}
	}

	private void DoUpdateMovement(float dt)
	{
		if (currentMovementIndex >= movements.Length)
			return;
		Movement movement = movements[currentMovementIndex];
		if (!movement.IsPlaying)
		{
			// Each movement captures the transform's position when it starts, so movements chain
			// from wherever the previous one ended.
			movement.Start(controls.transform);
		}
		if (!movement.DoUpdate(dt))
		{
			currentMovementIndex++;
		}
	}

	private void DoUpdateAudioClips(float dt)
	{
		if (currentAudioIndex >= audioClips.Length)
		{
			return;
		}
		CutsceneAudioClip cutsceneAudioClip = audioClips[currentAudioIndex];
		// Only the current audio clip's timer runs, so each delay counts from the previous sound:
		// delays 1 and 0.5 fire about 1 and 1.5 after startTime.
		if (cutsceneAudioClip.DoUpdate(dt))
		{
			PlayAudio(cutsceneAudioClip.SoundClip);
			currentAudioIndex++;
		}
	}

	public override void Stop()
	{
		base.Stop();
		if (controls != null)
		{
			controls.EnableInput(enabled: true);
			controls.Reset();
			controls.Restart();
		}
		currentIndex = 0;
		currentMovementIndex = 0;
		currentAudioIndex = 0;
		progress = 0f;
		hasUsedWeapon = false;
		for (int i = 0; i < clips.Length; i++)
		{
			// Clips are reset before controls is cleared below, since Clip.Reset restores the time
			// scale only when it is given the controls.
			clips[i].Reset(controls);
		}
		for (int j = 0; j < movements.Length; j++)
		{
			movements[j].Reset();
		}
		for (int k = 0; k < audioClips.Length; k++)
		{
			audioClips[k].Reset();
		}
		controls = null;
		controller = null;
		sorting = null;
	}

	private void OnDrawGizmos()
	{
		Vector3 movementStart = startPosition;
		for (int i = 0; i < movements.Length; i++)
		{
			Movement movement = movements[i];
			movement.OnDrawGizmos(movementStart);
			// Each movement's gizmo starts at startPosition plus the end offsets (normalized 1) of
			// the movements before it.
			movementStart += movement.GetPosition(1f, 0f);
		}
		if (!useWeapon || weaponWaypoints.Length <= 1)
		{
			return;
		}
		Gizmos.color = Color.red;
		// The first and last waypoints are added twice, so the list holds Length + 2 points; fewer
		// than two waypoints draw nothing.
		List<Vector3> list = new List<Vector3>(2 + weaponWaypoints.Length);
		list.Add(weaponWaypoints[0]);
		list.AddRange(weaponWaypoints);
		list.Add(weaponWaypoints[weaponWaypoints.Length - 1]);
		GoSpline goSpline = new GoSpline(list, closed: false);
		goSpline.buildPath();
		float step = 0.01f;
		float normalized = 0f;
		Vector3 previous = goSpline.getPointOnPath(0f) + (Vector3)startPosition + (Vector3)weaponOffset;
		while (normalized < 1f)
		{
			normalized += step;
			Vector2 position = goSpline.getPointOnPath(normalized) + (Vector3)startPosition + (Vector3)weaponOffset;
			Gizmos.DrawLine(previous, position);
			previous = position;
		}
	}
}
