/*
 * Turns a drag on the screen into a weapon throw for the player unit. Setup must finish first: it
 * casts the behaviour, takes the weapon from the equipment slot and subscribes to animation,
 * weapon, game and play-state events. Each DoUpdate fades a finished line. Then, while the weapon
 * is held and play is running, it feeds the owned touch into SetWeaponInput, which records
 * samples, draws the shared line and throws once the finger stops or the path grows too long.
 * Weapon and game events pick the next animation, and Reset clears the stroke.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

// Handles player input.
public class PlayerControls : Controls, IInput {

	[SerializeField][Header("Control Behaviour")] private Data.ControlBehaviourPlayer behaviour;
	[SerializeField][Header("Weapon")] private EIThrowableWeapon _weapon;
	[SerializeField] private SpineSpriteAttacher weaponAttacher;

	[Header("Line")]
	[SerializeField] private ContinuousLine line;
	[SerializeField] private LineParticles lineParticles;
	[SerializeField][HideInInspector] private Renderer lineRenderer;

	/// <summary>
	/// Line colour and related settings for the current environment, chosen in Setup.
	/// </summary>
	private Data.ControlBehaviourPlayer.LineSettings lineSettings;

	/// <summary>
	/// World-space points of the current stroke; the first comes from Began, and later ones are
	/// added only after moving far enough from the last one.
	/// </summary>
	private List<Vector2> samples;

	/// <summary>
	/// Summed length of the recorded segments, compared against the weapon's maximum throw
	/// distance.
	/// </summary>
	private float sampleDistance;
	/// <summary>
	/// Seconds since the line ended; drives its fade-out.
	/// </summary>
	private float lineTime;

	/// <summary>
	/// Set by any game state change and cleared by Reset; while set, animation completion is
	/// ignored and weapon changes only reattach the weapon.
	/// </summary>
	private bool isPlayingEndGameAnimation;
	private bool isInputEnabled = true;


	/// <summary>
	/// Claims a touch only when a zero-length 2D raycast at its world point, limited to the Player
	/// layer, hits this very transform.
	/// </summary>
	bool IInput.Usable(CTouch touch) {

		RaycastHit2D hit = Physics2D.Raycast(Camera.main.ScreenToWorldPoint(touch.Position), Vector2.zero, 1f, 1 << LayerMask.NameToLayer("Player"));
		return (hit.transform != null && hit.transform.Equals(transform));
	}
	public EIThrowableWeapon Weapon { get { return _weapon; } }
	public SpineSpriteAttacher WeaponAttacher { get { return weaponAttacher; } }


	private void Awake() {

		// The line is looked up in the scene at wake-up, replacing whatever was serialized, and
		// its particles and renderer come from that same object.
		line = FindObjectOfType<ContinuousLine>();
		lineParticles = line.GetComponent<LineParticles>();
		lineRenderer = line.GetComponent<Renderer>();

		colliders = new EventCollider2D[] { GetComponent<EventCollider2D>() };
	}

	private void OnDestroy() {

		if (_weapon != null) {
			GameObject.Destroy(_weapon.gameObject);
		}

		SpriteAttachmentLoader.atlasTable.Clear();

		if (MonoSingleton<Game>.Instance != null) {
			MonoSingleton<Game>.Instance.onGameStateChanged -= OnGameStateChanged;
		}

		GameTime.onPlayStateChanged -= OnPlayStateChanged;
	}

	public override IEnumerator Setup(UnitController controller, Data.ControlBehaviour behaviour) {

		// Waits for the base setup before casting the behaviour, so the fields below stay unset
		// until this coroutine completes.
		yield return StartCoroutine(base.Setup(controller, behaviour));

		this.behaviour = (Data.ControlBehaviourPlayer)behaviour;

		_weapon = (EIThrowableWeapon)controller.Slots.Get(EEquipmentType.Weapon);
		_weapon.onStateChanged += OnWeaponStateChanged;

		weaponAttacher = GetComponentInChildren<SpineSpriteAttacher>();
		samples = new List<Vector2>(this.behaviour.InitialSampleCount);

		// Falls back to settings id 0 when there is no level controller or no current environment.
		int settingsId = 0;

		if (MonoSingleton<LevelController>.Instance != null && MonoSingleton<LevelController>.Instance.CurrentEnvironment != null) {
			settingsId = MonoSingleton<LevelController>.Instance.CurrentEnvironment.Id;
		}

		lineSettings = this.behaviour.GetSettings(settingsId);

		Controller.Animator.onAnimationStarted += OnAnimationStarted;
		Controller.Animator.onAnimationCompleted += OnAnimationCompleted;

		if (MonoSingleton<Game>.Instance != null) {
			MonoSingleton<Game>.Instance.onGameStateChanged += OnGameStateChanged;
		}

		GameTime.onPlayStateChanged += OnPlayStateChanged;
	}

	public override void DoUpdate(float dt) {

		base.DoUpdate(dt);

		// Alpha scales by 1 - lineTime / LineFadeTime: with a fade time of 0.5 s, after 0.25 s the
		// line shows half its alpha, and past 0.5 s the renderer is switched off.
		if (line.HasEnded && lineRenderer.enabled) {

			lineTime += dt;

			Color color = lineSettings.Color;
			color.a = lineSettings.Color.a * (1f - (lineTime / behaviour.LineFadeTime));

			lineRenderer.sharedMaterial.color = color;

			if (lineTime > behaviour.LineFadeTime) {
				lineRenderer.enabled = false;
			}
		}

		// Input is read only while enabled, while the weapon exists and is held, and while play is
		// running.
		if (!isInputEnabled || _weapon == null || _weapon.State != EIWeapon.EState.Held || GameTime.PlayState != EPlayState.Playing) {
			return;
		}

		CTouch touch = null;

		if (!CInput.TryGetTouch(this, out touch)) {
			return;
		}

		// A touch not owned here is skipped when this object already has input.
		if (!touch.IsOwner(this) && CInput.HasInput(this)) {
			return;
		}

		Vector2 point = Camera.main.ScreenToWorldPoint(touch.Position);
		// Removing the camera shake offset keeps the stroke in unshaken world coordinates.
		point = point - CameraShake.ShakeOffset;

		// A true result means the touch was consumed; if the weapon left the hand during this
		// call, the touch is reset instead of claimed.
		if (SetWeaponInput(touch.Phase, point, touch.FingerId)) {

			if (Weapon.State == EIWeapon.EState.Held) {
				touch.Use(this);
			} else {
				touch.Reset();
			}
		}
	}

	/// <summary>
	/// Returns true for Began, Moved and Stationary; Ended and other phases change nothing and
	/// return false.
	/// </summary>
	public bool SetWeaponInput(TouchPhase phase, Vector2 worldPosition, int inputId) {

		// Y is clamped into MinYPosition..MaxYPosition before any use.
		if (worldPosition.y > behaviour.MaxYPosition) {
			worldPosition.y = behaviour.MaxYPosition;
		}

		if (worldPosition.y < behaviour.MinYPosition) {
			worldPosition.y = behaviour.MinYPosition;
		}

		// Began starts a fresh line at full colour; samples are not cleared here, because Reset
		// does that.
		if (phase == TouchPhase.Began) {

			samples.Add(worldPosition);

			line.Clear();
			line.BeginDraw(worldPosition);
			line.Redraw();

			lineRenderer.sharedMaterial.color = lineSettings.Color;
			lineRenderer.enabled = true;

			lineTime = 0f;

			lineParticles.Show(worldPosition);

			PlayAnimation("DrawStart", true);

		} else if ((phase == TouchPhase.Moved || phase == TouchPhase.Stationary) && samples.Count > 0) {

			// Example: with DistanceBetweenSamples 0.2, a point 0.15 from the last sample adds
			// nothing, while one 0.3 away is appended and adds 0.3 to sampleDistance.
			float distance = (worldPosition - samples[samples.Count - 1]).magnitude;

			if (distance > behaviour.DistanceBetweenSamples) {

				samples.Add(worldPosition);
				sampleDistance += distance;

				line.AddPoint(worldPosition);
				line.Redraw();

				lineParticles.AddSample(worldPosition);
			}

			// A finger held still, or a path longer than the weapon's maximum, ends the stroke:
			// the weapon is thrown and the stroke reset.
			if (phase == TouchPhase.Stationary || sampleDistance > GetMaximumThrowDistance()) {

				ThrowWeapon();
				Reset();
			}
		}

		return (phase == TouchPhase.Began || phase == TouchPhase.Moved || phase == TouchPhase.Stationary);
	}

	/// <summary>
	/// Drops leading samples and throws along the rest when the path is long enough, otherwise goes
	/// back to idle; it is reached only with at least one sample.
	/// </summary>
	private void ThrowWeapon() {

		Data.Configuration config = DataStorage.Configuration;

		float totalDistance = 0f;
		int startIndex = 0;

		// totalDistance ends as the whole path length, and startIndex is the last segment whose
		// running length is still under MinimumDistanceSampleRemoval. Example: segments 1, 1, 1
		// with a limit of 1.5 give startIndex 0, so only the first sample is dropped.
		for (int i = 0; i < samples.Count - 1; ++i) {

			totalDistance += (samples[i] - samples[i + 1]).magnitude;

			if (totalDistance < config.MinimumDistanceSampleRemoval) {
				startIndex = i;
			}
		}

		// The first sample is removed in every case.
		samples.RemoveRange(0, startIndex + 1);

		// The throw needs the full path length to exceed MinimumDistanceToThrowWeapon; a lone
		// sample gives a length of 0.
		if (config.MinimumDistanceToThrowWeapon < totalDistance) {
			_weapon.Throw(samples.ToArray());
		} else {
			PlayAnimation("Idle", true);
		}
	}

	/// <summary>
	/// Disabling input also discards any stroke in progress.
	/// </summary>
	public void EnableInput(bool enabled) {

		isInputEnabled = enabled;
		
		if (!isInputEnabled) {
			Reset();
		}
	}

	private float GetMaximumThrowDistance() {
		return _weapon.MaximumThrowDistance;
	}

	/// <summary>
	/// Returns to a playable state: clears the stroke, resets weapon and stats, re-enables input
	/// and idles.
	/// </summary>
	public void Restart() {

		Reset();
		_weapon.Reset();
		Controller.Stats.Reset(false);

		EnableInput(true);
		PlayAnimation("Idle", true);
	}

	public override void Reset() {

		// Clears samples, ends the line and hides the particles, but leaves the renderer's enabled
		// state to DoUpdate's fade.
		base.Reset();
		samples.Clear();

		sampleDistance = 0f;

		line.EndDraw();
		line.Redraw();

		lineParticles.Hide();

		isPlayingEndGameAnimation = false;
	}

	/// <summary>
	/// The weapon is detached first and reattached only when requested and still held, so a thrown
	/// weapon is not attached to the clip.
	/// </summary>
	public void PlayAnimation(string clipName, bool attachWeapon) {

		Controller.Animator.Play(clipName);

		weaponAttacher.Detach();

		if (attachWeapon && Weapon.State == EIWeapon.EState.Held) {
			weaponAttacher.Attach();
		}
	}

	private void OnAnimationStarted(string clipname) {

		// Entering either loop clip re-seats a held weapon by detaching and attaching it again.
		if (clipname.Equals("WinnerLoop") || clipname.Equals("LooserLoop")) {

			if (Weapon.State == EIWeapon.EState.Held) {

				weaponAttacher.Detach();
				weaponAttacher.Attach();
			}
		}
	}

	/// <summary>
	/// Chains follow-up clips: Throw leads to IdleNoAxe, DrawStart to DrawIdle, and CatchAxe to
	/// Idle.
	/// </summary>
	private void OnAnimationCompleted(string clipName) {

		if (isPlayingEndGameAnimation) {
			return;
		}

		if (clipName.Equals("Throw")) {
			PlayAnimation("IdleNoAxe", false);
		} else if (clipName.Equals("DrawStart")) {
			PlayAnimation("DrawIdle", true);
		} else if (clipName.Equals("CatchAxe")) {
			PlayAnimation("Idle", true);
		}
	}

	/// <summary>
	/// During the end-game animation, a caught weapon is only reattached, with no clip or sound.
	/// </summary>
	private void OnWeaponStateChanged(EIWeapon.EState state) {

		if (isPlayingEndGameAnimation) {

			if (state == EIWeapon.EState.Held) {
				weaponAttacher.Attach();
			}

			return;
		}

		if (state == EIWeapon.EState.Thrown) {

			PlayAnimation("Throw", false);
			AudioController.Play(EAudioClip.Throw);

		} else if (state == EIWeapon.EState.Held) {

			PlayAnimation("Catch", true);
			AudioController.Play(EAudioClip.Catch);
		}
	}

	/// <summary>
	/// Won and Lost each pick a clip and sound, and any state change then sets the end-game flag.
	/// </summary>
	private void OnGameStateChanged(Game.EState previous, Game.EState state) {

		if (state == Game.EState.Lost) {

			PlayAnimation("Loser", true);
			AudioController.Play(EAudioClip.LooseRound);

		} else if (state == Game.EState.Won) {

			PlayAnimation("Winner", true);
			AudioController.Play(EAudioClip.WinALife);
		}

		isPlayingEndGameAnimation = true;
	}

	private void OnPlayStateChanged(EPlayState playState) {

		// Pausing mid-stroke discards the stroke instead of throwing.
		if (playState == EPlayState.Paused && samples.Count > 0) {
			Reset();
		}
	}

	/// <summary>
	/// Editor view: a red line at MaxYPosition from x -15 to 15, plus the sample path drawn as
	/// spheres joined by lines.
	/// </summary>
	private void OnDrawGizmosSelected() {

		if (behaviour != null) {

			Gizmos.color = Color.red;
			Gizmos.DrawLine(new Vector3(-15, behaviour.MaxYPosition), new Vector3(15, behaviour.MaxYPosition));
		}

		if (samples == null || samples.Count == 0) {
			return;
		}

		Gizmos.color = Color.red;

		for (int i = 0; i < samples.Count; ++i) {

			Gizmos.DrawSphere(samples[i], .1f);

			if (i != samples.Count - 1) {
				Gizmos.DrawLine(samples[i], samples[i + 1]);
			}
		}
	}
}
