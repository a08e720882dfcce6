/*
 * Drives the in-game HUD. It copies the score from the game statistics into an eased on-screen
 * counter, shows kill-streak banners and a floating bonus-points label, lays out orbs for the
 * available consumables, and keeps objective markers updated. Statistics and level events feed it;
 * they are subscribed in Start and removed in OnDestroy. OnLevelLoaded calls Reset to clear old
 * orb clones, rebuilds the orbs and sets up the nested helpers. Update advances the score counter,
 * the objective handler and the score modifier each frame. The nested Killstreak and
 * UIScoreModifier classes pool their instantiated objects and treat an inactive GameObject as
 * free.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class UIFormGame : UIForm {

	[Header("Buttons")]
	[SerializeField] private UIButtonBehaviour backButton;

	[Header("Points")]
	[SerializeField] private Text pointText;
	[SerializeField] private Killstreak killstreak;
	[SerializeField] private UIScoreModifier scoreModifier;
	[SerializeField] private UIObjectiveHandler objectiveHandler;
	[SerializeField]
	[Header("Points - Bar")]
	private UIPointBar pointBar;

	[SerializeField]
	[Header("Orbs")]
	private UIOrbBackground orbBackground;
	[SerializeField] private RectTransform orbRootTransform;
	[SerializeField] private UIOrb defaultOrb;
	/// <summary>
	/// Slots for orb placement. OnLevelLoaded wraps the consumable index with modulo, so with three
	/// slots a fourth consumable lands on slot 0 again.
	/// </summary>
	[SerializeField] private Vector2[] orbPositions = new Vector2[3];
	/// <summary>
	/// Orbs built into the scene. GetOrb matches them by ConsumableId before any clone in
	/// defaultOrbs, and Reset only hides them, never destroys them.
	/// </summary>
	[SerializeField] private UIOrb[] orbs = new UIOrb[0];

	/// <summary>
	/// Score currently shown. Update eases it toward targetPointValue each frame.
	/// </summary>
	private int		currentPointValue;
	private int		targetPointValue;

	private bool	isVisibilityAnimating;

	private int		currentMultiplierPoints;
	private int		targetMultiplierPoints;

	private bool	shouldAnimate = true;
	/// <summary>
	/// Highest streak tier shown in the current streak, or -1 when no streak is active. A new
	/// banner appears only when the tier rises above this value.
	/// </summary>
	private int		currentKillstreakIndex = -1;



	/// <summary>
	/// Clones of the fallback orb made in OnLevelLoaded for consumables with no dedicated orb.
	/// Reset destroys them, so reloading a level does not pile up copies.
	/// </summary>
	private UIOrb[]								defaultOrbs = new UIOrb[0];

	#region - Unity methods -
	protected override void Awake() {
		base.Awake();

		backButton.onClicked += OnBackButtonClicked;
	}

	protected override void Start() {
		base.Start();

		// OnDestroy checks both singletons for null before unsubscribing these handlers.
		Game.Instance.Statistics.onThrowEnded	+= OnThrowEnded;
		Game.Instance.Statistics.Points.onValueChanged	+= OnPointValueChanged;
		Game.Instance.Statistics.Points.onKillstreak += OnKillstreakValueChanged;

		LevelController.Instance.onLevelLoaded			+= OnLevelLoaded;
		LevelController.Instance.onLevelRestarted		+= OnLevelRestarted;
		LevelController.Instance.onLevelRestartedFrom	+= OnLevelRestartedFrom;
		LevelController.Instance.onLevelUnloaded		+= OnLevelUnloaded;
	}

	protected override void OnDestroy() {
		base.OnDestroy();

		if (Game.Instance != null) {
			Game.Instance.Statistics.onThrowEnded	-= OnThrowEnded;
			Game.Instance.Statistics.Points.onValueChanged	-= OnPointValueChanged;
			Game.Instance.Statistics.Points.onKillstreak -= OnKillstreakValueChanged;
		}

		if (LevelController.Instance != null) {
			LevelController.Instance.onLevelLoaded			-= OnLevelLoaded;
			LevelController.Instance.onLevelRestarted		-= OnLevelRestarted;
			LevelController.Instance.onLevelRestartedFrom	-= OnLevelRestartedFrom;
			LevelController.Instance.onLevelUnloaded		-= OnLevelUnloaded;
		}
	}

	private void Update() {
		if (currentPointValue != targetPointValue) {
			// Only the int result is stored, and the label is rewritten only while the two values
			// differ. The format "#,##0" groups thousands, so 12345 shows as 12,345 and 0 shows as
			// 0.
			currentPointValue	= (int)CMath.Lerp(currentPointValue, targetPointValue, Time.deltaTime * 10.0f);
			pointText.text		= currentPointValue.ToString("#,##0");
		}

		// Objectives run even when shouldAnimate is false, and they are also scaled by
		// GameTime.TimeScale. The score counter above does not use that scale.
		objectiveHandler.DoUpdate(Time.deltaTime * GameTime.TimeScale);

		// When shouldAnimate is false, only the score counter and the objectives keep updating.
		if (!shouldAnimate) {
			return;
		}

		if (currentMultiplierPoints != targetMultiplierPoints) {
			currentMultiplierPoints	= (int)CMath.Lerp(currentMultiplierPoints, targetMultiplierPoints, Time.deltaTime * 10.0f);
		}
		scoreModifier.DoUpdate();
	}
	#endregion

	#region - Public methods -
	/// <summary>
	/// Searches the scene orbs first, then the clones. When neither matches, it returns defaultOrb
	/// itself. OnLevelLoaded clones any returned orb whose ConsumableId is -1 instead of
	/// reparenting it.
	/// </summary>
	public UIOrb GetOrb(int id) {
		for (int i = 0; i < orbs.Length; ++i) {
			UIOrb orb = orbs[i];

			if (orb.ConsumableId == id) {
				return orb;
			}
		}

		for (int i = 0; i < defaultOrbs.Length; ++i) {
			UIOrb orb = defaultOrbs[i];

			if (orb.ConsumableId == id) {
				return orb;
			}
		}

		return defaultOrb;
	}

	/// <summary>
	/// Sets the target that Update eases toward. isForced also snaps the text and the current
	/// value, so a reset to 0 jumps at once instead of counting down.
	/// </summary>
	public void SetPoints(int points, bool isForced = false) {
		targetPointValue	= points;

		if (isForced) {
			pointText.text		= points.ToString("#,##0");
			currentPointValue	= points;
		}
	}

	/// <summary>
	/// Only disables input; the success flag is not used here.
	/// </summary>
	public void EndGame(bool success) {
		SetInputEnabled(false, false);
	}

	/// <summary>
	/// Returns the HUD to a fresh state without touching orbs or objectives. The score snaps to 0,
	/// banners and the bonus label hide immediately, and the form moves back to its anchored
	/// origin.
	/// </summary>
	public void Restart() {
		backButton.interactable = true;

		SetPoints(0, true);
		SetVisibility(true, false);
		killstreak.HideAll(true);
		scoreModifier.Hide(true);
		
		RectTransform	rectTransform = GetComponent<RectTransform>();
						rectTransform.anchoredPosition = Vector2.zero;
	}

	/// <summary>
	/// Called by the back button. It does nothing while a visibility animation runs or a level is
	/// loading. Otherwise it hides this form and the countdown, shows the pause form and pauses
	/// play.
	/// </summary>
	public override void Close() {
		if (isVisibilityAnimating || LevelController.Instance.IsLoading) {
			return;
		}

		base.Close();

		UIFormCountdown	countdownForm	= UIManager.Instance.GetForm<UIFormCountdown>();
						countdownForm.SetVisibility(false, false);

		UIFormPause pauseForm = UIManager.Instance.GetForm<UIFormPause>();
					pauseForm.SetVisibility(true, false);
			
		LevelController.Instance.SetPlayState(EPlayState.Paused);
	}
	#endregion

	#region - Private methods -
	private void OnBackButtonClicked(params object[] obj) {
		Close();
	}

	/// <summary>
	/// A value of 0 forces the display, so a score reset jumps at once while increases ease upward.
	/// </summary>
	private void OnPointValueChanged(int value) {
		SetPoints(value, value == 0);
	}

	private void OnKillstreakValueChanged(int points, int killCount, Vector2 killPosition, bool isDone) {
		if (isDone) {
			// GetKillstreakIndex never returns 0, so this holds once any tier of 1 or more was
			// reached. Streaks that stayed at -1 end without hiding anything. SetEffect(-1) hides
			// the label and commits its value to the scoreboard.
			if (currentKillstreakIndex > 0) {
				killstreak.HideAll();
				scoreModifier.SetEffect(-1);
			}

			currentKillstreakIndex = -1;
			return;
		}

		int killstreakIndex	= GetKillstreakIndex(killCount);
		// A banner appears only when the tier rises. For example, crossing the multi and then the
		// monster threshold gives tiers 1 then 2, and further kills in the same tier only add
		// points. If no banner is free, the method returns before adding points and before
		// recording the tier.
		if (killstreakIndex > currentKillstreakIndex) {
			killstreak.HideAll();

			UIKillStreak instance = killstreak.GetAvailable();
			if (instance == null) {
				return;
			}
			scoreModifier.SetEffect(killstreakIndex);
			instance.Set(killstreakIndex);
		}

		// Points go to the floating bonus label whether or not the tier changed.
		scoreModifier.AddPoints(points);

		currentKillstreakIndex = killstreakIndex;
	}

	/// <summary>
	/// Maps a kill count to a tier using the configured thresholds. Below PointMultiKillCount it
	/// gives -1, then 1 and 2, and 3 at or above PointUltraKillCount. Tier 0 comes only from
	/// OnThrowEnded. The tier indexes UIScoreModifier's colour arrays, so those need at least four
	/// entries.
	/// </summary>
	private int GetKillstreakIndex(int killCount) {
		Data.Configuration configuration = DataStorage.Configuration;
		if (killCount < configuration.PointMultiKillCount) {
			return -1;
		}

		if (killCount < configuration.PointMonsterKillCount) {
			return 1;
		}

		if (killCount < configuration.PointUltraKillCount) {
			return 2;
		}
		return 3;
	}

	/// <summary>
	/// Maps a kill count to bonus points using the same thresholds as GetKillstreakIndex, returning
	/// 0 below PointMultiKillCount.
	/// </summary>
	private int GetKillstreakPoints(int killCount) {
		Data.Configuration configuration	= DataStorage.Configuration;

		if (killCount < configuration.PointMultiKillCount) {
			return 0;
		}

		if (killCount < configuration.PointMonsterKillCount) {
			return configuration.PointMultiKillPoints;
		}

		if (killCount < configuration.PointUltraKillCount) {
			return configuration.PointUltraKillPoints;
		}

		return configuration.PointMonsterKillPoints;
	}

	/// <summary>
	/// Rebuilds the HUD for a new level. The orb root is hidden when no consumable is available,
	/// and the background gets a count only when there are some.
	/// </summary>
	private void OnLevelLoaded() {
		Reset();

		Data.Consumable[]	consumables	= DataStorage.Consumables.GetAvailable(false);
							orbRootTransform.gameObject.SetActive(consumables.Length != 0);

		if (consumables.Length != 0) {
			orbBackground.SetValue(consumables.Length);
		}

		ArrayList orbList	= new ArrayList();
		for (int i = 0; i < consumables.Length; ++i) {
			Data.Consumable	consumableData	= consumables[i];
			UIOrb			orb				= GetOrb(consumableData.Id);

			if (orb != null) {
				// A ConsumableId of -1 marks a shared orb. It is cloned so that each such
				// consumable gets its own instance, and the clone is kept for Reset to destroy.
				// defaultOrbs is only reassigned after the loop, so GetOrb does not see clones
				// made in this pass.
				if (orb.ConsumableId == -1) {
					GameObject orbObject = Instantiate(orb.gameObject);
					orb = orbObject.GetComponent<UIOrb>();
					orbList.Add(orb);
				}

				RectTransform	rectTransform = orb.GetComponent<RectTransform>();
								rectTransform.SetParent(orbBackground.transform);
								// Sibling index 1 makes the orb the second child of the
								// background, which sets its draw order.
								rectTransform.SetSiblingIndex(1);
								// With three slots, consumable index 3 gives 3 % 3 = 0 and reuses
								// slot 0.
								rectTransform.anchoredPosition = orbPositions[i % orbPositions.Length];
								rectTransform.localScale = Vector3.one;
								orb.SetConsumable(consumableData);
								orb.gameObject.SetActive(true);
			} else {
				Debug.LogWarning("Missing orb for consumable with id <" + consumableData.Id + ">");
			}
		}
		defaultOrbs = (UIOrb[])orbList.ToArray(typeof(UIOrb));

		// The helpers are set up after the orbs. objectiveHandler.Setup subscribes to
		// onLevelRestarted each time it runs.
		pointBar.Setup(LevelController.Instance.CurrentInfo.Objectives);
		killstreak.Setup();
		objectiveHandler.Setup();
		scoreModifier.Setup();
		SetVisibility(true, false);
	}

	private void OnLevelRestarted() {
		SetInputEnabled(true, false);
	}

	private void OnLevelRestartedFrom(int index) {
		SetInputEnabled(true, false);
	}

	/// <summary>
	/// The HUD is reset on unload only in the editor scene. Otherwise it keeps its state until the
	/// next load calls Reset.
	/// </summary>
	private void OnLevelUnloaded() {
		if (SceneChanger.Instance != null && SceneChanger.Instance.Current == EScene.Editor) {
			Reset();
		}
	}

	/// <summary>
	/// A throw that kills exactly one enemy counts as a precision shot. Its configured points go to
	/// the bonus label in tier 0 colours, with a tier 0 banner if one is free.
	/// </summary>
	private void OnThrowEnded(ThrowSession session) {
		if (session.KillCount == 1) {
			scoreModifier.AddPoints(DataStorage.Configuration.PointPrecisionShot);
			scoreModifier.SetEffect(0);

			UIKillStreak ks = killstreak.GetAvailable();
			if (ks != null) {
				ks.Set(0);
			}
		}
	}

	/// <summary>
	/// Clears the score and multiplier, recentres the form, hides every orb and destroys the
	/// fallback clones. It also clears isVisibilityAnimating, which makes Close return early while
	/// set.
	/// </summary>
	public void Reset() {
		SetPoints(0, true);
		targetMultiplierPoints			= 0;
		currentMultiplierPoints			= 0;
		isVisibilityAnimating			= false;

		RectTransform rectTransform		= GetComponent<RectTransform>();
		rectTransform.anchoredPosition	= Vector2.zero;

		defaultOrb.gameObject.SetActive(false);
		for (int i = 0; i < orbs.Length; ++i) {
			orbs[i].gameObject.SetActive(false);
		}

		for (int i = 0; i < defaultOrbs.Length; ++i) {
			if (defaultOrbs[i] != null) {
				Destroy(defaultOrbs[i].gameObject);
			}
		}
		defaultOrbs = new UIOrb[0];
	}

	/// <summary>
	/// Re-enables the back button on every call. Hiding also drops the banners immediately.
	/// </summary>
	public override void SetVisibility(bool visible, bool immediately = false) {
		base.SetVisibility(visible, immediately);

		backButton.interactable	= true;

		if (!visible) {
			killstreak.HideAll(true);
		}
	}
	#endregion

	#region - Nested types -
	[System.Serializable]
	private class Killstreak {

		public UIKillStreak prefab;
		public int			amount;
		public Transform	rootObject;

		private ArrayList elements = new ArrayList();

		/// <summary>
		/// Appends amount new instances on each call. They start inactive under rootObject at unit
		/// scale.
		/// </summary>
		public void Setup() {
			for (int i = 0; i < amount; ++i) {
				UIKillStreak instance = Instantiate(prefab);
				instance.gameObject.SetActive(false);
				instance.transform.SetParent(rootObject);
				instance.transform.localScale = Vector2.one;
				elements.Add(instance);
			}
		}

		public UIKillStreak GetAvailable() {
			for (int i = 0; i < elements.Count; ++i) {
				UIKillStreak element = (UIKillStreak)elements[i];

				if (!element.gameObject.activeSelf) {
					element.gameObject.SetActive(true);
					return element;
				}
			}

			return null;
		}

		public void HideAll(bool immediately = false) {
			for (int i = 0; i < elements.Count; ++i) {
				UIKillStreak element = (UIKillStreak)elements[i];

				if (element.gameObject.activeSelf) {
					element.Hide(immediately);
				}
			}
		}
	}

	[System.Serializable]
	private class UIObjectiveHandler {
		public UIObjective prefab;
		public Transform rootObject;
		public UIModifier cogRotationModifier;

		private ArrayList objectives = new ArrayList(3);
		public ArrayList Objectives {
			get {
				return objectives;
			}
		}

		#region - Public methods -
		public void Setup() {
			LevelController.Instance.onLevelRestarted += OnLevelRestarted;

			Data.LevelInfo	levelInfo	= LevelController.Instance.CurrentInfo;

			// The objective's index in the level list is passed on, so skipped objectives leave
			// gaps. For example, with objective 1 collected, the markers get indices 0 and 2.
			for (int i = 0; i < levelInfo.Objectives.Length; ++i) {
				Data.Objective	objective	= levelInfo.Objectives[i];
				bool			isQuest		= LevelController.Instance.CurrentInfo.IsQuest(objective);
				if (objective.IsCollected || isQuest) {
					continue;
				}

				Create(i, objective);
			}
		}

		private void Create(int objectiveIndex, Data.Objective objective) {
			UIObjective	instance	= Instantiate(prefab);
						instance.transform.SetParent(rootObject);
						instance.Setup(objectiveIndex, objective);
						instance.onShow += OnShow;
			objectives.Add(instance);
		}

		/// <summary>
		/// Markers hide only together. currentCount counts the visible ones and targetCount those
		/// ready to hide, and nothing happens until the two match: 3 visible with 2 ready keeps
		/// waiting. Then each active, ready marker hides, and the cog modifier is started if it is
		/// not already animating. With no markers both counts are 0 and nothing hides.
		/// </summary>
		public void DoUpdate(float deltaTime) {
			int currentCount = 0;
			int targetCount = 0;
			for (int i = 0; i < objectives.Count; ++i) {
				UIObjective objective = (UIObjective)objectives[i];
				objective.DoUpdate(deltaTime);

				currentCount += objective.IsVisible ? 1 : 0;
				targetCount += objective.IsReadyToHide ? 1 : 0;
			}

			bool readyToHide = currentCount == targetCount;
			if (!readyToHide) {
				return;
			}

			for (int i = 0; i < objectives.Count; ++i) {
				UIObjective objective = (UIObjective)objectives[i];

				if (objective.isActiveAndEnabled && objective.IsReadyToHide) {	
					objective.Hide(0f);

					if (!cogRotationModifier.IsAnimating) {
						cogRotationModifier.Go(true, false);
					}
				}
			}
		}
		#endregion

		#region - Private methods -
		private void OnLevelRestarted() {
			for (int i = 0; i < objectives.Count; ++i) {
				UIObjective objective = (UIObjective)objectives[i];
				objective.Reset();
			}
		}

		/// <summary>
		/// Each time a marker shows, the cog animation restarts from its reset state.
		/// </summary>
		private void OnShow() {
			cogRotationModifier.Reset(false);
			cogRotationModifier.Go(false);
		}
		#endregion
	}

	[System.Serializable]
	private class UIScoreModifier {

		[Header("Kill streak additional")]
		public Color[] colors;
		public Color[] outlineColors;
		public Text pointsObject;
		public Text original;
		public Transform rootObject;

		[Header("Text objects")]
		public Text additionalPointsText;
		public Outline additionalOutline;

		[Header("Modifiers")]
		public UITextColorModifier showModifier;
		public UIScaleModifier addPointsModifier;

		private int currentDisplayedPoints;

		/// <summary>
		/// Size of the effect pool. When every effect is active, a further one finds no free slot
		/// and is skipped.
		/// </summary>
		private int amount = 3;
		private TextEffect[] textEffectObjects;
		/// <summary>
		/// Tier whose colour Hide uses for the scoreboard copy. It goes back to 0 after each Hide.
		/// </summary>
		private int lastIndex = 0;
		private bool isVisible;


		/// <summary>
		/// Clones original amount times as the effect pool, places each clone where original sits,
		/// then hides original.
		/// </summary>
		public void Setup() {
			currentDisplayedPoints = 0;
			additionalPointsText.gameObject.SetActive(false);

			textEffectObjects = new TextEffect[amount];
			for (int i = 0; i < amount; i++) {
				Text instance = Instantiate(original).GetComponent<Text>();
				TextEffect wrapper = new TextEffect();
				wrapper.gameObject = instance.gameObject;
				wrapper.text = instance;
				wrapper.modifiers = instance.gameObject.GetComponents<UIModifier>();
				wrapper.outline = instance.GetComponent<Outline>();

				textEffectObjects[i] = wrapper;
				instance.transform.SetParent(rootObject);
				instance.transform.localScale = Vector3.one;
				instance.transform.localPosition = original.transform.localPosition;
				instance.gameObject.SetActive(false);
			}
			original.gameObject.SetActive(false);
		}

		/// <summary>
		/// While hidden, the number eases toward 0. Each frame, active effects are shifted left by
		/// half their width and keep mirroring pointsObject's text. textEffectObjects stays null
		/// until Setup runs.
		/// </summary>
		public void DoUpdate() {
			if (!isVisible) {
				currentDisplayedPoints = CMath.Lerp(currentDisplayedPoints, 0, Time.deltaTime * 10.0f);
				additionalPointsText.text = '+' + currentDisplayedPoints.ToString();
			}

			if (textEffectObjects == null) {
				return;
			}

			for (int i = 0; i < textEffectObjects.Length; i++) {
				if (textEffectObjects[i].gameObject.activeSelf) {
					TextEffect effect = textEffectObjects[i];

					RectTransform effectRectTransform = effect.gameObject.GetComponent<RectTransform>();
					effectRectTransform.anchoredPosition = new Vector2(-effectRectTransform.sizeDelta.x * 0.5f, 0);

					textEffectObjects[i].text.text = pointsObject.text;
				}
			}
		}

		public void AddPoints(int points) {
			currentDisplayedPoints = points;
			additionalPointsText.text = '+' + currentDisplayedPoints.ToString();

			addPointsModifier.Reset(false);
			addPointsModifier.Go(false);
		}

		/// <summary>
		/// A negative index hides the label. Otherwise the label is recoloured for the tier, and if
		/// it was not shown it fades in from transparent white. For tier 0, OnHide is hooked to
		/// onComplete so the label hides itself after the fade-in. Higher tiers set onComplete to
		/// null and stay up until the streak ends. If the label is already showing, only the fade
		/// target colour changes.
		/// </summary>
		public void SetEffect(int index) {
			if (index < 0) {
				Hide();
				return;
			}

			additionalPointsText.color = colors[index];
			additionalOutline.effectColor = outlineColors[index];

			if (!isVisible) {
				additionalPointsText.gameObject.SetActive(true);
				isVisible = true;

				showModifier.SetFrom(new Color(1.0f, 1.0f, 1.0f, 0));
				Color target = colors[index];
				if (index > 0) {
					showModifier.onComplete = null;
				} else {
					showModifier.onComplete += OnHide;
				}
				showModifier.SetTo(target);
				showModifier.Reset(false);
				showModifier.Go(false);
			} else {
				showModifier.SetTo(additionalPointsText.color);

			}
			lastIndex = index;
		}

		private void OnHide(UIModifier mod) {
			mod.onComplete -= OnHide;
			Hide();
		}

		/// <summary>
		/// Spawns a scoreboard copy in lastIndex's colour, then fades the label to transparent.
		/// OnComplete clears the number and the state when the fade finishes.
		/// </summary>
		public void Hide(bool immediately = false) {
			isVisible = false;

			SetPointsOnScoreboard(lastIndex);

			Color original = additionalPointsText.color;
			showModifier.SetFrom(new Color(original.r, original.g, original.b, 0));
			showModifier.onComplete += OnComplete;
			showModifier.Go(true, immediately);
			lastIndex = 0;
		}

		/// <summary>
		/// Takes a free pooled text and tints it and its UITextColorModifier in the tier colour,
		/// keeping each endpoint's alpha. It then copies pointsObject's text and restarts every
		/// modifier on it. Each completion deactivates the effect's GameObject through OnComplete,
		/// which frees it for GetAvailable. With no free effect, it does nothing.
		/// </summary>
		private void SetPointsOnScoreboard(int index) {
			TextEffect effect = GetAvailable();
			if (effect == null) {
				return;
			}

			effect.gameObject.SetActive(true);

			Color color = colors[index];
			effect.text.color = color;
			effect.text.text = pointsObject.text;

			UITextColorModifier textColorModifier = effect.gameObject.GetComponent<UITextColorModifier>();
			textColorModifier.SetFrom(new Color(color.r, color.g, color.b, textColorModifier.From.a));
			textColorModifier.SetTo(new Color(color.r, color.g, color.b, textColorModifier.To.a));

			UIModifier[] modifiers = effect.text.gameObject.GetComponents<UIModifier>();
			for (int i = 0; i < modifiers.Length; i++) {
				modifiers[i].Reset(false);
				modifiers[i].onComplete += OnComplete;
				modifiers[i].Go(false);
			}
		}

		/// <summary>
		/// Completion handler shared by the fade and the effects. It zeroes the number, marks the
		/// label hidden, restores the tier 0 outline, unsubscribes itself and deactivates the
		/// modifier's GameObject.
		/// </summary>
		private void OnComplete(UIModifier mod) {
			currentDisplayedPoints = 0;
			isVisible = false;
			additionalOutline.effectColor = outlineColors[0];

			mod.onComplete -= OnComplete;
			mod.gameObject.SetActive(false);
		}

		private TextEffect GetAvailable() {
			for (int i = 0; i < textEffectObjects.Length; i++) {
				TextEffect element = textEffectObjects[i];
				if (!element.gameObject.activeSelf) {
					return element;
				}
			}
			return null;
		}
	}

	/// <summary>
	/// Bundles a pooled clone's GameObject and components; an inactive gameObject marks the clone
	/// free.
	/// </summary>
	public class TextEffect {
		public GameObject gameObject;
		public Text text;
		public Outline outline;
		public UIModifier[] modifiers;
	}
	#endregion
}
