/*
 * Drives the map screen's overlay: it routes button clicks to other forms, swaps the login button
 * for the social gifts button as the login state changes, and keeps the badges on the daily chest,
 * achievements and gifts buttons in step with events from the reward, gift and achievement
 * singletons. Awake subscribes to those events and OnDestroy removes its handlers, null-checking
 * each singleton first. Setup must run before MapSetupIcons, MapSetupLevels or any level click,
 * since they all read root. SetVisibility switches the camera clear flags and the map root along
 * with the form.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIFormMap : UIForm {
    [Header("Button")]
    [SerializeField] UIButtonBehaviour settingsButton = null;
    [SerializeField] UIButtonBehaviour facebookButton = null;
    [SerializeField] UIButtonBehaviour shopButton = null;
    [SerializeField] UIButtonNotification achievementsButton = null;
    [SerializeField] UIButtonNotification dailyChestButton = null;
    [SerializeField] UIButtonNotification socialGiftsButton = null;

    [Header("Locked")]
    [SerializeField] bool useLockedUi = false;
    [SerializeField] GameObject lockedObj = null;
    [SerializeField] UIButton lockedButton = null;
    [SerializeField] UIScaleModifier lockedModifier = null;
    [SerializeField] Text lockedText = null;


    [Header("World sign"), SerializeField] UIMapWorldSign worldSign = null;

    [Header("Coming soon"), SerializeField] UIMapComingSoon comingSoon = null;

    [Header("Animations")]
    [SerializeField] UIModifier[] facebookDisappearAnimations = new UIModifier[0];

    [Header("Shop"), SerializeField] UIShopGround shopGround = null;

    MapRoot root = null;
    /// <summary>
    /// True from ShowLocked until the locked button is clicked; OnLockedCompleted reads it to tell
    /// the closing animation from the opening one.
    /// </summary>
    bool isLockedScreenOpen = false;

    protected override void Awake() {
        base.Awake();

        lockedButton.onClicked += OnLockedButtonClicked;
        lockedModifier.onComplete += OnLockedCompleted;

        settingsButton.onClicked += OnSettingsClicked;
        shopButton.onClicked += OnShopButtonClicked;
        achievementsButton.onClicked += OnAchievementsButtonClicked;
        facebookButton.onClicked += OnFacebookButtonClicked;
        dailyChestButton.onClicked += OnDailyChestButtonClicked;
        socialGiftsButton.onClicked += OnSocialGiftsButtonClicked;

        // The login state is read at wake-up to set the first button layout; later changes arrive
        // through onLoggedInChanged and onLoginProcessCompleted.
        MonoSingleton<WebBackendHandler>.Instance.onLoggedInChanged += OnFacebookLoggedInChanged;
        FacebookLoginHandler facebook = MonoSingleton<FacebookLoginHandler>.Instance;
        if (facebook != null) {
            facebook.onAchievementsRecieved += OnGetAllAchievementsCompleted;
            facebook.onLoginProcessCompleted += OnLoginProcessCompleted;
        }
        // Already logged in: the login button is hidden and the disappear animations get false as
        // first argument, as OnLoginProcessCompleted does after a successful login, but true as
        // second argument where the event handlers pass false.
        if (MonoSingleton<WebBackendHandler>.Instance.IsLoggedIn) {
            facebookButton.gameObject.SetActive(false);
            for (int i = 0; i < facebookDisappearAnimations.Length; i++) facebookDisappearAnimations[i].Go(false, true);

            if (MonoSingleton<GiftReward>.Instance != null) {
                MonoSingleton<GiftReward>.Instance.onReceivedList += OnGiftsReceived;
            }
        }
        // DailyReward raises static events, so these handlers must be removed in OnDestroy or the
        // static delegates would keep calling into a destroyed form.
        DailyReward.onDayChanged += OnRewardDayChanged;
        DailyReward.onCollected += OnRewardCollected;
        DailyReward.onUnlockedChanged += OnRewardUnlockedChanged;
        MonoSingleton<AchievementManager>.Instance.onAchievementCompleted += OnAchievementCompleted;
        socialGiftsButton.gameObject.SetActive(MonoSingleton<WebBackendHandler>.Instance.IsLoggedIn);
        if (MonoSingleton<GiftReward>.Instance != null) {
            MonoSingleton<GiftReward>.Instance.onReceivedList += OnGiftsReceived;
            MonoSingleton<GiftReward>.Instance.onCollected += OnGiftCollected;
        }
    }

    protected override void Start() {
        base.Start();
        // The daily chest button starts out matching DailyReward.IsUnlocked;
        // OnRewardUnlockedChanged keeps it in sync afterwards.
        dailyChestButton.gameObject.SetActive(DailyReward.IsUnlocked);
        // The locked panel starts hidden; only ShowLocked activates it.
        lockedObj.SetActive(false);
    }

    protected override void OnDestroy() {
        base.OnDestroy();
        // Each singleton is null-checked before unsubscribing, since it may already be gone when
        // this form is destroyed.
        if (MonoSingleton<WebBackendHandler>.Instance != null) {
            MonoSingleton<WebBackendHandler>.Instance.onLoggedInChanged -= OnFacebookLoggedInChanged;
        }
        FacebookLoginHandler facebook = MonoSingleton<FacebookLoginHandler>.Instance;
        if (facebook != null) {
            facebook.onAchievementsRecieved -= OnGetAllAchievementsCompleted;
            facebook.onLoginProcessCompleted -= OnLoginProcessCompleted;
        }
        if (MonoSingleton<AchievementManager>.Instance != null) {
            MonoSingleton<AchievementManager>.Instance.onAchievementCompleted -= OnAchievementCompleted;
        }
        DailyReward.onDayChanged -= OnRewardDayChanged;
        DailyReward.onCollected -= OnRewardCollected;
        DailyReward.onUnlockedChanged -= OnRewardUnlockedChanged;

        if (MonoSingleton<GiftReward>.Instance != null) {
            MonoSingleton<GiftReward>.Instance.onReceivedList -= OnGiftsReceived;
            MonoSingleton<GiftReward>.Instance.onCollected -= OnGiftCollected;
        }
    }

    /// <summary>
    /// Stores the root that every later map call reads and hands it to the world sign and shop
    /// ground, and its camera to the coming-soon part. Each call adds OnLevelClicked to every level
    /// again, so calling it twice for one root would handle each click twice.
    /// </summary>
    public void Setup(MapRoot root) {
        this.root = root;
       
        comingSoon.Setup(root.MapCamera);
        worldSign.Setup(root);
        shopGround.Setup(root);
        
        for (int i = 0; i < root.Levels.Length; i++) {
            root.Levels[i].onClick += OnLevelClicked;
        }
    }

    public void MapSetupIcons() {
        // The player icon moves to the last level; friends' icons are shown only when logged in.
        root.PlayerIcons.SetPlayerIconToLast(true);
        if (MonoSingleton<WebBackendHandler>.Instance.IsLoggedIn) {
            root.PlayerIcons.SetFriendsVisibility(true);
        }
    }

    /// <summary>
    /// Does nothing before Setup has stored a root. Otherwise rebuilds the levels, then moves the
    /// player icons from their current position to the last level; cameraFollow is passed through
    /// so callers choose whether the camera tracks the move.
    /// </summary>
    public void MapSetupLevels(bool cameraFollow = true) {
        if (root != null) {
            root.SetupLevels();

            MapLevel last = root.GetLastLevel();
            root.PlayerIcons.SetToLastFromCurrent(last.WorldId, last.LevelId, cameraFollow, false);
        }
    }

    public void ShowLocked(Data.World world) {
        if (!useLockedUi) {
            return;
        }
        // Example: with world.Requirement 30 and 22 stars collected the text reads "You need 8
        // stars!". An unlocked world means the world is open but this level is not.
        if (world.IsUnlocked) {
            lockedText.text = "Level locked!";
        } else {
            lockedText.text = "You need " + (world.Requirement - DataStorage.Worlds.GetStarCount()) + " stars!";
        }
        // The animation starts and the flag is set before the object is activated, so
        // OnLockedCompleted leaves the panel visible when this opening animation ends.
        lockedModifier.Go(false, false);
        lockedButton.interactable = isLockedScreenOpen = true;
        lockedObj.SetActive(true);
    }

    /// <summary>
    /// The map is never closed from here; a close request shows the quit confirmation form instead.
    /// </summary>
    public override void Close() {
        UIFormQuitConfirmation quit = MonoSingleton<UIManager>.Instance.GetForm<UIFormQuitConfirmation>();
        quit.SetVisibility(true, false);
    }

    void OnLockedButtonClicked(object[] objs) {
        // Clearing the flag before the reverse animation lets OnLockedCompleted deactivate the
        // panel once it finishes.
        lockedButton.interactable = false;
        isLockedScreenOpen = false;
        lockedModifier.Go(true, false);
    }

    void OnLevelClicked(InteractiveMapElement element) {
        // Clicks are ignored while the play form is already showing, so a second tap cannot reopen
        // or overwrite it. The element is cast to MapLevel because Setup subscribes only
        // root.Levels.
        UIFormPlay play = MonoSingleton<UIManager>.Instance.GetForm<UIFormPlay>();
        if (play.IsVisible) {
            return;
        }

        MapLevel mapLevel = element as MapLevel;
        Data.World world = DataStorage.Worlds.Get(mapLevel.WorldId);
        Data.LevelInfo levelInfo = world.Get(mapLevel.LevelId);
        if (levelInfo.IsUnlocked) {
            Data.Level level = DataStorage.GetLevel(levelInfo.LevelId);
            play.SetVisibility(true, false);
            // Visibility is checked again after the request, and the level is passed in only if
            // the play form actually became visible.
            if (play.IsVisible) {
                play.Set(levelInfo, level);
            }
        } else {
            ShowLocked(world);
        }
    }

    void OnLockedCompleted(UIModifier modifier) {
        // Runs after both the open and the close animation; only the close case, with the flag
        // cleared, hides the panel.
        if (!isLockedScreenOpen) {
            lockedObj.SetActive(false);
        }
    }

    void OnSettingsClicked(object[] objs) {
        UIFormSettings settings = MonoSingleton<UIManager>.Instance.GetForm<UIFormSettings>();
        settings.SetVisibility(true, false);    
    }

    void OnShopButtonClicked(object[] objs) {
        // A hidden bookmark is pushed before the character form opens.
        UIBookmark bookmark = MonoSingleton<UIManager>.Instance.PushBookmark();
        bookmark.SetVisibility(false);

        UIFormCharacter shop = MonoSingleton<UIManager>.Instance.GetForm<UIFormCharacter>();
        shop.SetVisibility(true, false);
    }

    void OnAchievementsButtonClicked(object[] objs) {
        UIFormAchievements achievements = MonoSingleton<UIManager>.Instance.GetForm<UIFormAchievements>();
        achievements.SetVisibility(true, false);
    }

    void OnRewardDayChanged(int day, bool collected) {
        // A new day shows the chest badge only while that day's reward is still uncollected.
        if (!collected) {
            dailyChestButton.ShowNotification(0);
        }
    }

    void OnRewardCollected() {
        dailyChestButton.HideNotification();
    }

    void OnRewardUnlockedChanged(bool isUnlocked) {
        dailyChestButton.gameObject.SetActive(isUnlocked);
    }

    void OnDailyChestButtonClicked(object[] objs) {
        dailyChestButton.HideNotification();
        UIFormDailyReward formReward = MonoSingleton<UIManager>.Instance.GetForm<UIFormDailyReward>();
        if (formReward != null) {
            formReward.SetVisibility(true, false);
        }
    }

    void OnSocialGiftsButtonClicked(object[] objs) {
        socialGiftsButton.HideNotification();
        UIFormShopSocialGifts shopGift = MonoSingleton<UIManager>.Instance.GetForm<UIFormShopSocialGifts>();
        if (shopGift != null) {
            shopGift.SetVisibility(true, false);
        }
    }

    void OnFacebookButtonClicked(object[] objs) {
        if(MonoSingleton<FacebookLoginHandler>.Instance != null) {
            MonoSingleton<FacebookLoginHandler>.Instance.Login();
        }    
    }

    void OnGetAllAchievementsCompleted(bool success) {
        // After a successful achievements fetch the levels are rebuilt with the camera following
        // the player icon.
        if (success) {
            MapSetupLevels(true);
        }
    }

    void OnLoginProcessCompleted(bool success) {
        // Success hides the login button and shows the social gifts button; failure restores the
        // logged-out layout.
        facebookButton.gameObject.SetActive(!success);
        socialGiftsButton.gameObject.SetActive(success);
        for (int i = 0; i < facebookDisappearAnimations.Length; i++) {
            facebookDisappearAnimations[i].Go(!success, false);
        }
    }

    void OnFacebookLoggedInChanged(bool isLoggedIn) {
        //if relogged out
        if (!isLoggedIn) {
            facebookButton.gameObject.SetActive(true);
            socialGiftsButton.gameObject.SetActive(false);
            for (int i = 0; i < facebookDisappearAnimations.Length; i++) {
                facebookDisappearAnimations[i].Go(true, false);
            }
        }
    }

    void OnAchievementCompleted(Data.Achievement achievement) {
        achievementsButton.ShowNotification(0);
    }

    void OnGiftsReceived(bool success) {
        // The badge shows while the received gift list has entries and hides when it is empty; a
        // failed fetch leaves it unchanged.
        if (success && socialGiftsButton != null) {
            if (MonoSingleton<GiftReward>.Instance.Gifts.Length > 0) {
                socialGiftsButton.ShowNotification(0);
            } else {
                socialGiftsButton.HideNotification();
            }
        }
    }

    void OnGiftCollected(GiftReward.ERespons respons, long id) {
        // After a successful collect the badge is cleared only once no gifts remain.
        if (respons == GiftReward.ERespons.Success) {
            if (MonoSingleton<GiftReward>.Instance.Gifts.Length < 1) {
                socialGiftsButton.HideNotification();
            }
        }
    }

    public override void SetVisibility(bool visible, bool immediately = false) {
        base.SetVisibility(visible, immediately);

        UIFormBase ui = MonoSingleton<UIManager>.Instance.GetForm<UIFormBase>();
        // On show, the base form's IAP and energy buttons are enabled, the world sign appears,
        // progress is requested if logged in but not yet retrieved, and the achievements badge
        // shows the claimable count.
        if (visible) {
            ui.EnableIAPButton(true);
            ui.EnableEnergyButton(true);

            worldSign.Show();
            bool isLoggedIn = MonoSingleton<WebBackendHandler>.Instance.IsLoggedIn;
            if (isLoggedIn && !MonoSingleton<WebBackendHandler>.Instance.HasRetrievedProgress) {
                MonoSingleton<FacebookLoginHandler>.Instance.GetProgress();
            }

            UIFormAchievements achievements = MonoSingleton<UIManager>.Instance.GetForm<UIFormAchievements>();
            if (achievements.HasClaimable()) {
                achievementsButton.ShowNotification(achievements.ClaimableCount());
            }
        } else {
            worldSign.Hide(true);

        }

        // The main camera clears only depth while the map is visible and a solid colour otherwise,
        // and the map root is enabled or disabled to match.
        Camera.main.clearFlags = visible ? CameraClearFlags.Depth : CameraClearFlags.SolidColor;
        if (root != null) {
            root.SetEnabled(visible);
        }
    }
}
