using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Data;

public class UIFormPause : UIForm
{
	#region Private Variables
	[Header("Title")]
	[SerializeField] Text levelNumber;
	[SerializeField] Text levelName;

	[Header("Pause screen")]
	[SerializeField] UIButtonBehaviour pauseHomeButton;
	[SerializeField] UIButtonEnergy pauseReplayButton;
	[SerializeField] UIButtonBehaviour pauseResumeButton;

	[SerializeField] UIButtonBehaviour facebookButton;
	[SerializeField] UIButtonBehaviour inviteButton;

	[SerializeField] ScrollRect unitScrollRect;
	[SerializeField] RectTransform unitContentTransform;
	[SerializeField] RectTransform unitPrefab;
	[SerializeField] SpriteAtlas unitAtlas;

	[SerializeField] RectTransform unitContent;

	[Header("Leaderboards")]
	[SerializeField] UILeaderboardContent	leaderboardContent;

	[Header("Units")]
	[SerializeField] float unitSpacing = 4.0f;
	[SerializeField] float frameSpacing = 12.0f;
	[SerializeField] int maxUnitCount = 5;

	[SerializeField] UILargeObjective[] currentObjectives = new UILargeObjective[0];
	Image[] unitImages = new Image[0];
	LevelInfo	currentLevelInfo;

	bool hasSetEnemyScrollPosition	= false;
	#endregion
	/// <summary>
	/// Handlers are bound before base.Awake runs. Login-related events are subscribed only when not
	/// yet logged in, and the facebook button gets no handler otherwise.
	/// </summary>
	protected override void Awake()
	{
		// Bind events.
		pauseHomeButton.onClicked		+= OnHomeButtonClicked;
		pauseReplayButton.onClicked		+= OnReplayButtonClicked;
		pauseResumeButton.onClicked		+= OnResumeButtonClicked;

		inviteButton.onClicked		+= OnInviteClicked;

		if (MonoSingleton<Energy>.Instance != null)
		{
			MonoSingleton<Energy>.Instance.onEnergyCountChanged += OnEnergyCountChanged;
		}

		if (MonoSingleton<Leaderboard>.Instance != null)
		{
			MonoSingleton<Leaderboard>.Instance.onGetLeaderboardComplete += OnGetLeaderboardComplete;
		}

		if( MonoSingleton<WebBackendHandler>.Instance != null )
		{
			// Subscribe ONLY if we're not logged in.
			if( MonoSingleton<WebBackendHandler>.Instance.IsLoggedIn == false )
			{
				MonoSingleton<WebBackendHandler>.Instance.onLoggedInChanged		+= OnLoggedInChanged;

				FacebookLoginHandler	fh = MonoSingleton<FacebookLoginHandler>.Instance;
				if( fh != null)
				{		
					fh.onAchievementsRecieved	+= OnGetAllAchievementsCompleted;
					fh.onLoginProcessCompleted	+= OnLoginProcessCompleted;
				}

				facebookButton.onClicked	+= OnFacebookButtonClicked;
			}
		}

		// Always call base so forms are maintained correctly.
		base.Awake();
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();

		if (MonoSingleton<Energy>.Instance != null)
		{
			MonoSingleton<Energy>.Instance.onEnergyCountChanged -= OnEnergyCountChanged;
		}

		if (MonoSingleton<Leaderboard>.Instance != null)
		{
			MonoSingleton<Leaderboard>.Instance.onGetLeaderboardComplete -= OnGetLeaderboardComplete;
		}

		// Unsubscribe from events of the webbackend.
		if (MonoSingleton<WebBackendHandler>.Instance != null)
		{
			// Removing a handler that was never added has no effect, so these unsubscribes need
			// not repeat the logged-in check made in Awake.
			MonoSingleton<WebBackendHandler>.Instance.onLoggedInChanged -= OnLoggedInChanged;
		}

		// Unsubscribe from FBLogin process process completion.
		// Login process could have completed while the level was running but we have not acted upon that yet.
		FacebookLoginHandler	fh = MonoSingleton<FacebookLoginHandler>.Instance;
		if( fh != null )
		{		
			fh.onAchievementsRecieved	-= OnGetAllAchievementsCompleted;
			fh.onLoginProcessCompleted	-= OnLoginProcessCompleted;
		}
	}

	/// <summary>
	/// Fills the title, objectives and unit icons, then pauses the game. Objective slots beyond the
	/// level's ObjectiveInfo keep whatever visibility they had before.
	/// </summary>
	public void Setup(Objective[] objectives)
	{		
		currentLevelInfo = MonoSingleton<LevelController>.Instance.CurrentInfo;
		World world = DataStorage.Worlds.Get(currentLevelInfo.WorldId);
		
		levelName.text = world.Title;
		levelNumber.text = currentLevelInfo.GetAbsoluteLevelNumber().ToString();
		
		for (int i = 0; i < currentObjectives.Length; i++)
		{
			UILargeObjective uio = currentObjectives[i];
			
			if (i >= currentLevelInfo.ObjectiveInfo.Length)
			{
				continue;
			}
			
			ObjectiveInfo objectiveInfo = currentLevelInfo.ObjectiveInfo[i];
			Objective o = DataStorage.Objectives.Get(objectiveInfo.Id);

			uio.SetVisibility(o != null);

			if (o == null)
			{
				continue;
			}

			// Setup is applied to the result of Clone, not to the instance held by DataStorage.
			Objective clonedObjective = (Objective)o.Clone();
			clonedObjective.Setup(
				currentLevelInfo.WorldId, 
				currentLevelInfo.Id, 
				i,
				objectiveInfo);

			uio.Set(clonedObjective, objectiveInfo);
			uio.SetVisibility(true);
		}

		// Units setup
		LevelInfo levelInfo = MonoSingleton<LevelController>.Instance.CurrentInfo;
		Level level = DataStorage.GetLevel(levelInfo.LevelId);
		int[] unitIDs = level.GetUniqueUnits(levelInfo.Waves);

		// Icons are shown in ascending IconSortingOrder.
		Array.Sort(unitIDs, (id0, id1) =>
		{
			return DataStorage.Units.Get(id0).IconSortingOrder.CompareTo(DataStorage.Units.Get(id1).IconSortingOrder);
		});


		// Units that share an icon name show it once, and the first unit in sorted order fixes its
		// position.
		ArrayList iconNames = new ArrayList(unitIDs.Length);

		for (int i = 0; i < unitIDs.Length; i++)
		{
			Unit unit = DataStorage.Units.Get(unitIDs[i]);

			if (!iconNames.Contains(unit.IconName))
			{
				iconNames.Add(unit.IconName);
			}
		}

		unitImages = new Image[iconNames.Count];

		for (int i = 0; i < unitImages.Length; i++)
		{
			// Do not substitute this GetSprite variant for a game-time sprite.
			// It would be deleted right after.
			Sprite	activeSprite = unitAtlas.GetSprite((string)iconNames[i]);

			if (activeSprite == null)
			{
				// Icons missing from the atlas fall back to the "Unknown" sprite.
				activeSprite = unitAtlas.GetSprite("Unknown");
			}

			RectTransform	rt		= Instantiate(unitPrefab);
			rt.SetParent(unitContentTransform);
			rt.localScale			= Vector3.one;

			Image			image	= rt.GetComponent<Image>();
			image.sprite = activeSprite;

			unitImages[i] = image;
		}

		// Needs at least one icon, since unitImages[0] is read. The width covers at most
		// maxUnitCount icons. With 7 icons, maxUnitCount 5, unitSpacing 4, preferredWidth 64 and
		// frameSpacing 12, spacingCount is 5 and width is 4*5 + 64*5 = 340, so the content becomes
		// 364 wide.
		LayoutElement le = unitImages[0].GetComponent<LayoutElement>();
		int spacingCount = Mathf.Clamp(unitImages.Length - 1, 0, maxUnitCount);
		float width = (unitSpacing * spacingCount) + (le.preferredWidth * Mathf.Clamp(unitImages.Length, 0, maxUnitCount));

		unitContent.sizeDelta = new Vector2(width + (2.0f * frameSpacing), unitContent.sizeDelta.y);

		this.leaderboardContent.RefreshLeaderboard(levelInfo, false);
		MonoSingleton<Leaderboard>.Instance.Fetch(levelInfo.WorldId, levelInfo.Id);

		// Enable or disable the replay button depending on available energy.
		bool hasEnergy = MonoSingleton<Energy>.Instance == null || MonoSingleton<Energy>.Instance.Value != 0;
		// Without an Energy instance the replay button is treated as having energy.
		pauseReplayButton.Set(currentLevelInfo.RequiresEnergy, hasEnergy);

		// Initialize form invisible so we can fade them in for a more seamless transition.
		SetVisibility(false, true);

		// Stop the game when the pause form is shown.
		MonoSingleton<LevelController>.Instance.SetPlayState(EPlayState.Paused);
	}

	public void UpdateObjectives()
	{
		LevelInfo lvlInfo = MonoSingleton<LevelController>.Instance.CurrentInfo;

		for (int i = 0; i < currentObjectives.Length; i++)
		{
			UILargeObjective uio = currentObjectives[i];

			if (i >= lvlInfo.ObjectiveInfo.Length)
			{
				continue;
			}

			ObjectiveInfo objectiveInfo = lvlInfo.ObjectiveInfo[i];
			Objective o = DataStorage.Objectives.Get(objectiveInfo.Id);

			uio.SetVisibility(o != null);

			if (o == null)
			{
				continue;
			}

			Objective clonedObjective = (Objective)o.Clone();
			clonedObjective.Setup(
				lvlInfo.WorldId, 
				lvlInfo.Id, 
				i,
				objectiveInfo);

			uio.Set(clonedObjective, objectiveInfo);
			uio.SetVisibility(true);
		}
	}
	IEnumerator DoAnimatePlay()
	{
		UIFormBase ui = MonoSingleton<UIManager>.Instance.GetForm<UIFormBase>();

		// The restart waits until both the energy bar and the replay button have finished
		// animating.
		pauseReplayButton.Use();

		while (ui.IsEnergyIsAnimating() || pauseReplayButton.IsAnimating())
		{
			yield return null;
		}
		
		RestartGame();

	}

	/// <summary>
	/// Input may have been disabled by the replay click, and it is re-enabled here just before
	/// restarting.
	/// </summary>
	void RestartGame()
	{
		// Resume the game when the player presses play
		MonoSingleton<LevelController>.Instance.SetPlayState(EPlayState.Playing);

		// Update objective info that has changed.
		UpdateObjectives();

		// Hide the form.
		SetVisibility(false, false);

		// Re-enable UI after the energy animation has played.
		MonoSingleton<UIManager>.Instance.SetInputEnabled(true);
		MonoSingleton<Game>.Instance.Restart();
	}

	#region Public override Methods

	/// <summary>
	/// Close this form.
	/// </summary>
	public override void Close()
	{
		base.Close();

		// Closing hands the screen back to the game and countdown forms.
		UIFormGame gameform = MonoSingleton<UIManager>.Instance.GetForm<UIFormGame>();
		gameform.SetVisibility(true, false);

		UIFormCountdown countdownform = MonoSingleton<UIManager>.Instance.GetForm<UIFormCountdown>();
		countdownform.SetVisibility(true, false);

		
	}
	#endregion

	#region On Click Events
	void OnHomeButtonClicked(params object[] obj)
	{
		MonoSingleton<UIManager>.Instance.SetInputEnabled(false);
		MonoSingleton<SceneChanger>.Instance.ChangeTo(EScene.Main);

		if (MonoSingleton<UIAudioController>.Instance != null)
		{
			MonoSingleton<UIAudioController>.Instance.MultiStageMusicController.FadeOut();
		}
	}

	void OnReplayButtonClicked(params object[] obj)
	{
		// Energy is spent only for levels that require it and only when an Energy instance exists.
		// Otherwise the level restarts at once without the energy animation.
		if (MonoSingleton<LevelController>.Instance.CurrentInfo.RequiresEnergy && MonoSingleton<Energy>.Instance != null)
		{
			if (MonoSingleton<Energy>.Instance.UseEnergy())
			{
				MonoSingleton<UIManager>.Instance.SetInputEnabled(false);
				StartCoroutine(DoAnimatePlay());

			}
			else
			{
				// Can't replay, not enough energy!
				UIFormShopEnergy shopEnergyForm = MonoSingleton<UIManager>.Instance.GetForm<UIFormShopEnergy>();
				shopEnergyForm.SetVisibility(true, false);
			}
		}
		else
		{
			RestartGame();
		}
	}

	void OnResumeButtonClicked(params object[] obj)
	{
		// Simply close the pause form.
		Close();
	}

	void OnEnergyCountChanged(int value)
	{
		// Because the pause form is a popup, the time value will not be directly set. 
		// We need to check whether the form is visible first, if that's true we may set energy without having an animation.
		if (value != 0 && IsVisible)
		{
			pauseReplayButton.Refill();
		}
	}

	void OnGetLeaderboardComplete(int world, int level, bool success)
	{
		if (success)
		{
			leaderboardContent.RefreshLeaderboard(currentLevelInfo, false);
		}
	}

	void OnFacebookButtonClicked(object[] objs)
	{
		if (MonoSingleton<FacebookLoginHandler>.Instance != null)
		{
			MonoSingleton<FacebookLoginHandler>.Instance.Login();
		}
	}

	void OnLoggedInChanged(bool state)
	{
		// Only the change to logged in is handled. While a login is still in progress the handlers
		// stay bound, so OnLoginProcessCompleted can still refresh the leaderboard.
		if( state )
		{
			FacebookLoginHandler	fh			= MonoSingleton<FacebookLoginHandler>.Instance;
			if( fh != null )
			{
				// If we're logging in, don't progress. We're gonna receive a callback from LoginProcessCompleted.
				if(fh.IsLoggingIn)
				{
					return;
				}
				else
				{
					// Otherwise, unsubscribe because we're completely done.
					fh.onAchievementsRecieved	-= OnGetAllAchievementsCompleted;
					fh.onLoginProcessCompleted	-= OnLoginProcessCompleted;					
				}
			}
		}
	}

	/// <summary>
	/// Raises the get all achievements completed event.
	/// Get all achievements has complete. We know whether they're succesfully received.
	/// </summary>
	/// <param name="success">If set to <c>true</c> success.</param>
	void OnGetAllAchievementsCompleted(bool success)
	{
		if( success &&
			IsVisible )
		{
			UpdateObjectives();
		}
	}

	// Called when the login process for Facebook has completed. (fetched-all-incl-leaderboard-scores)
	void OnLoginProcessCompleted(bool success)
	{
		// Results that arrive while the form is hidden are ignored, since showing the form
		// refreshes and fetches the leaderboard itself.
		if( success == false || IsVisible == false )
		{
			return;
		}

		leaderboardContent.RefreshLeaderboard(currentLevelInfo, false);
		if (MonoSingleton<Leaderboard>.Instance != null)
		{
			MonoSingleton<Leaderboard>.Instance.Fetch(currentLevelInfo.WorldId, currentLevelInfo.Id);
		}

		FacebookLoginHandler	fh			= MonoSingleton<FacebookLoginHandler>.Instance;				
		MonoSingleton<Leaderboard>.Instance.Fetch(currentLevelInfo.WorldId, currentLevelInfo.Id);

		// Unsubscribe only here because we're the ones who subscribed for it in the first place.
		// Do it immediately so we're only receiving it once.
		// OnDestroy is called after this method anyway.
		if( fh != null )
		{
			fh.onAchievementsRecieved	-= OnGetAllAchievementsCompleted;
			fh.onLoginProcessCompleted	-= OnLoginProcessCompleted;

			if(Debug.isDebugBuild)
			{
				Debug.Log("Unsubscribing from login process completed");
			}
		}
	}

	void OnInviteClicked(object[] objs)
	{
		Facebook.ShowAppInviteDialog();
	}

	#endregion

	#region Public Overrides
	public override void SetVisibility(bool visible, bool immediately = false)
	{
		base.SetVisibility(visible, immediately);

		if (visible)
		{
			LevelInfo levelInfo = MonoSingleton<LevelController>.Instance.CurrentInfo;
			bool hasEnergy = MonoSingleton<Energy>.Instance == null || MonoSingleton<Energy>.Instance.Value != 0;
			pauseReplayButton.Set(levelInfo.RequiresEnergy, hasEnergy);

			// The unit strip scrolls to the start only the first time the form is shown, and later
			// shows keep the player's scroll position.
			if(hasSetEnemyScrollPosition == false)
			{
				unitScrollRect.horizontalNormalizedPosition = 0;
			}

			hasSetEnemyScrollPosition = true;

			// Update leaderboard with available received scores.
			leaderboardContent.RefreshLeaderboard(levelInfo, true);

			// Try to re-fetch the maybe-new score from backend or facebook.
			if (MonoSingleton<Leaderboard>.Instance != null)
			{
				MonoSingleton<Leaderboard>.Instance.Fetch(levelInfo.WorldId, levelInfo.Id);
			}
		}

		// The base form is shown and hidden together with this one. When shown, its energy and IAP
		// buttons are enabled.
		UIFormBase ui = MonoSingleton<UIManager>.Instance.GetForm<UIFormBase>();
		ui.SetVisibility(visible, false);

		if (visible)
		{
			ui.EnableEnergyButton(true);
			ui.EnableIAPButton(true);
		}

	}
	#endregion
}
