/*
 * Shows the panel for one map level: its number, world title, up to three objective cards, the
 * distinct enemy icons and a leaderboard, plus a play button that spends energy before loading the
 * game scene. Set fills everything and starts a coroutine that reveals the icons one by one while
 * scrolling the strip; once the hide animation ends the icons are destroyed and currentLevelInfo
 * is cleared. Login handlers are subscribed only when the player starts logged out and are removed
 * once login completes. Closing returns to the map form.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;
using Data;

public class UIFormPlay : UIForm {
    [SerializeField, Header("Title")] Text levelNumber = null;
    [SerializeField] Text levelName = null;
    [SerializeField, Header("Objectives")] UILargeObjective[] objectives = new UILargeObjective[3];

    [SerializeField, Header("Buttons")] UIButton backButton = null;
    [SerializeField] UIButtonEnergy playButton = null;
    [SerializeField] UIButtonBehaviour facebookButton = null;
    [SerializeField] UIButtonBehaviour inviteButton = null;

    [SerializeField, Header("Units")] float unitSpacing = 4.0f;
    [SerializeField] UIHorizontalScrollRect unitScrollRect = null;
    [SerializeField] RectTransform unitContentTransform = null;
    [SerializeField] RectTransform unitPrefab = null;
    [SerializeField] float unitScrollRectSpeed = 10.0f;
    [SerializeField] SpriteAtlas unitAtlas = null;
    [SerializeField] RectTransform unitContent = null;
    [SerializeField] float frameSpacing = 5.0f;
    /// <summary>
    /// Most icons the visible frame is sized for; more than this makes the strip scroll.
    /// </summary>
    [SerializeField] int maxUnitCount = 5;

    [SerializeField, Header("Leaderboards")] UILeaderboardContent leaderboardContent = null;

    /// <summary>
    /// Icons created by the last Set, one per distinct icon name; destroyed once the form has
    /// finished hiding.
    /// </summary>
    UIEnemyIcon[] unitImages = new UIEnemyIcon[0];
    /// <summary>
    /// Level being shown; null after hiding, which makes late leaderboard results be ignored.
    /// </summary>
    LevelInfo currentLevelInfo = null;

    public Vector2 EnemyScrollPosition { get { return unitScrollRect.normalizedPosition; } }
    public Vector2 UnitContentSize { get { return unitContent.sizeDelta; } }

    protected override void Start() {
        backButton.onClicked += OnBackButtonClicked;
        playButton.onClicked += OnPlayButtonClicked;
        inviteButton.onClicked += OnInviteClicked;
        MonoSingleton<Leaderboard>.Instance.onGetLeaderboardComplete += OnGetLeaderboardComplete;
        MonoSingleton<Energy>.Instance.onEnergyCountChanged += OnEnergyCountChanged;
        // Login handlers are attached only if the player is logged out when the form starts.
        if (!MonoSingleton<WebBackendHandler>.Instance.IsLoggedIn) {
            MonoSingleton<WebBackendHandler>.Instance.onLoggedInChanged += OnLoggedInChanged;
            FacebookLoginHandler facebook = MonoSingleton<FacebookLoginHandler>.Instance;
            if (facebook != null) {
                facebook.onAchievementsRecieved += OnGetAllAchievementsCompleted;
                facebook.onLoginProcessCompleted += OnLoginProcessCompleted;
            }
            facebookButton.onClicked += OnFacebookButtonClicked;
        }
        base.Start();
    }

    protected override void OnDestroy() {
        base.OnDestroy();
        if (MonoSingleton<Leaderboard>.Instance != null) {
            MonoSingleton<Leaderboard>.Instance.onGetLeaderboardComplete -= OnGetLeaderboardComplete;
        }
        if (MonoSingleton<Energy>.Instance != null) {
            MonoSingleton<Energy>.Instance.onEnergyCountChanged -= OnEnergyCountChanged;
        }

        FacebookLoginHandler facebook = MonoSingleton<FacebookLoginHandler>.Instance;
        if (facebook != null) {
            facebook.onAchievementsRecieved -= OnGetAllAchievementsCompleted;
            facebook.onLoginProcessCompleted -= OnLoginProcessCompleted;
        }
        leaderboardContent.DisposeUnusedFriends();
    }

    public void Set(LevelInfo levelInfo, Level level) {
        currentLevelInfo = levelInfo;
        World world = DataStorage.Worlds.Get(levelInfo.WorldId);
        levelNumber.text = currentLevelInfo.GetAbsoluteLevelNumber().ToString();
        levelName.text = world.Title;

        // Card slots past the level's objective count are hidden. Each card is filled from the
        // Clone result rather than the stored objective, and stays hidden if the id has no stored
        // objective.
        for (int i = 0; i < objectives.Length; i++) {
            UILargeObjective obj = objectives[i];
            if (i < levelInfo.ObjectiveInfo.Length) {
                ObjectiveInfo objInfo = levelInfo.ObjectiveInfo[i];
                Objective objRef = DataStorage.Objectives.Get(objInfo.Id);
                obj.SetVisibility(objRef != null);
                if (objRef != null) {
                    Objective o = (Objective) objRef.Clone();
                    o.Setup(levelInfo.WorldId, levelInfo.Id, i, objInfo);
                    obj.Set(o, objInfo);
                    obj.SetVisibility(true);
                }   
            } else {
                obj.SetVisibility(false);
            }
        }
        playButton.SetParameters(levelInfo);
        // Unit ids are sorted by IconSortingOrder, then reduced to distinct icon names in that
        // order, so units sharing an icon appear once, at the place of the first of them.
        int[] levelUUIDs = level.GetUniqueUnits(levelInfo.Waves);
        Array.Sort(levelUUIDs, delegate (int id0, int id1) {
            return DataStorage.Units.Get(id0).IconSortingOrder.CompareTo(DataStorage.Units.Get(id1).IconSortingOrder);
        });
        var levelUUIaList = new System.Collections.ArrayList(levelUUIDs.Length);
        for(int i = 0; i < levelUUIDs.Length; i++) {
            var u = DataStorage.Units.Get(levelUUIDs[i]);
            if(! levelUUIaList.Contains(u.IconName)) {
                levelUUIaList.Add(u.IconName);
            }
        }
        unitImages = new UIEnemyIcon[levelUUIaList.Count];
        LayoutElement le = unitPrefab.GetComponent<LayoutElement>();
        // Full content width. Example: 3 icons, spacing 4 and preferred width 100 give 4*2 + 100*3
        // = 308.
        float viewWidth = unitSpacing * (unitImages.Length - 1) + (le.preferredWidth * unitImages.Length) * 1.0f;
        unitContentTransform.sizeDelta = new Vector2(viewWidth, unitContentTransform.sizeDelta.y);
        unitScrollRect.targetSpeed = unitScrollRectSpeed;
        // The visible frame is capped at maxUnitCount icons and spacings, plus a margin on each
        // side. Example with 8 icons, max 5, spacing 4, width 100 and frameSpacing 5: 4*5 + 100*5
        // + 10 = 530, while the content is 4*7 + 800 = 828.
        int count = Mathf.Clamp(unitImages.Length - 1, 0, maxUnitCount);
        float width = unitSpacing * count + le.preferredWidth * Mathf.Clamp(unitImages.Length, 0, maxUnitCount);
        unitContent.sizeDelta = new Vector2(width + 2.0f * frameSpacing, unitContent.sizeDelta.y);

        for (int i = 0; i < unitImages.Length; i++) {
            Sprite sprite = unitAtlas.GetSprite((string)levelUUIaList[i]);
            // Icons missing from the atlas fall back to the "Unknown" sprite.
            if (sprite == null) {
                sprite = unitAtlas.GetSprite("Unknown");
            }
            RectTransform go = (RectTransform) Instantiate(unitPrefab);
            go.SetParent(unitContentTransform);
            // New icons start at x 512; their final places are set by Show in DoAnimateEnemies.
            go.localPosition = new Vector3(512, 0.0f, 0.0f);
            go.localScale = Vector3.one;
            go.sizeDelta = new Vector2(le.preferredWidth, le.preferredHeight);
            Image img = go.GetComponent<Image>();
            img.sprite = sprite;
            unitImages[i] = go.GetComponent<UIEnemyIcon>();
        }

        unitScrollRect.horizontalNormalizedPosition = 0.5f;
        bool isLoggedIn = MonoSingleton<WebBackendHandler>.Instance.IsLoggedIn;
        // Logged in, the leaderboard is refreshed and a fetch is started whose result arrives in
        // OnGetLeaderboardComplete; logged out, it is only refreshed, with false.
        if (isLoggedIn) {
            leaderboardContent.RefreshLeaderboard(levelInfo, true);
            MonoSingleton<Leaderboard>.Instance.Fetch(levelInfo.WorldId, levelInfo.Id);
            
        } else {
            leaderboardContent.RefreshLeaderboard(levelInfo, false);
        }
        StartCoroutine(DoAnimateEnemies(0.0f, viewWidth, le.preferredWidth));

        // The play button is told whether the level needs energy and whether any energy is left.
        playButton.Set(levelInfo.RequiresEnergy, MonoSingleton<Energy>.Instance.Value != 0);
    }

    IEnumerator DoAnimateEnemies(float viewSize, float contentSize, float unitWidth) {
        // Icons are placed from half an icon inside the left edge of the content, which is centred
        // on zero: with content 308 and width 100 they land at -104, 0 and 104. Each icon's
        // animation must finish before the next is shown.
        float x = -contentSize * 0.5f + unitWidth * 0.5f;
        unitScrollRect.ResetTarget();
        unitScrollRect.horizontalNormalizedPosition = 0.0f;
        float diff = unitImages.Length - maxUnitCount;
        for (int i = 0; i < unitImages.Length; i++) {
            unitImages[i].Show(new Vector2(x, 0.0f));
            x += unitSpacing + unitWidth;

            while (unitImages[i].IsAnimating) {
                yield return null;
            }
            // The scroll target stays 0 for the first maxUnitCount icons, then steps up to 1 at
            // the last. Example: 8 icons, max 5, diff 3: i 5, 6 and 7 give 1/3, 2/3 and 1. With
            // maxUnitCount icons or fewer every i is below the cap, so diff, zero or negative, is
            // never divided by.
            float scrollRectValue = i < maxUnitCount ? 0.0f : (i + 1 - maxUnitCount) / diff;
            unitScrollRect.SetTarget(Mathf.Abs(scrollRectValue));
        }
        yield return null;
    }


    /// <summary>
    /// Map camera input is disabled and the button's use animation played; the level starts only
    /// after both that and the base form's energy animation have finished.
    /// </summary>
    IEnumerator DoAnimatePlay(LevelInfo li) {
        UIFormBase ui = MonoSingleton<UIManager>.Instance.GetForm<UIFormBase>();
        MapCamera camera = FindObjectOfType<MapCamera>();
        camera.SetInputEnabled(false);
        playButton.Use();
        while (ui.IsEnergyIsAnimating() || playButton.IsAnimating()) {
            yield return null;
        }
        StartLevel(li);    
    }

    /// <summary>
    /// Fades out the multi-stage music if the audio controller exists, records the level as last
    /// played, hands it to the game scene, then switches to that scene.
    /// </summary>
    void StartLevel(LevelInfo li) {
        if (MonoSingleton<UIAudioController>.Instance != null) {
            MonoSingleton<UIAudioController>.Instance.MultiStageMusicController.FadeOut();
        }
        Prefs.SetLastPlayedLevel(li.WorldId, li.Id);
        Scene game = MonoSingleton<SceneChanger>.Instance.GetScene(EScene.Game);
        ((GameScene) game).Set(li, false);
        MonoSingleton<SceneChanger>.Instance.ChangeTo(EScene.Game, false);
    }

    public override void Close() {
        // Closing the play panel brings the map form back.
        base.Close();
        UIFormMap formMap = MonoSingleton<UIManager>.Instance.GetForm<UIFormMap>();
        formMap.SetVisibility(true, false);
    }

    void OnBackButtonClicked(object[] objs) {
        Close();
    }

    void OnPlayButtonClicked(object[] objs) {
        // The button must pass exactly one argument, the LevelInfo; any other count ignores the
        // click. Energy is spent first: if UseEnergy fails the energy shop opens instead, and on
        // success all UI input is disabled before the animated start.
        if (objs.Length != 1) {
            return;
        }
        LevelInfo levelInfo = (LevelInfo) objs[0];
        if (levelInfo.RequiresEnergy) {
            if (MonoSingleton<Energy>.Instance.UseEnergy()) {
                MonoSingleton<UIManager>.Instance.SetInputEnabled(false);
                StartCoroutine(DoAnimatePlay(levelInfo));
            } else {
                UIFormShopEnergy shopEnergy = MonoSingleton<UIManager>.Instance.GetForm<UIFormShopEnergy>();
                shopEnergy.SetVisibility(true);
            }
        } else {
            StartLevel(levelInfo);
        }
    }

    void OnInviteClicked(object[] objs) {
        Facebook.ShowAppInviteDialog();
    }

    void OnGetLeaderboardComplete(int worldId, int levelId, bool success) {
        // A fetched leaderboard is applied only if the fetch succeeded, the main scene is current
        // and it belongs to the level still shown; results for a previous or closed level are
        // dropped.
        if (success && 
            MonoSingleton<SceneChanger>.Instance.Current == EScene.Main &&
            currentLevelInfo != null &&
            currentLevelInfo.IsEqual(worldId, levelId)
            ) {
            leaderboardContent.RefreshLeaderboard(currentLevelInfo, false);
        }
    }

    void OnEnergyCountChanged(int value) {
        // A drop to zero is ignored; any other count refills the play button, but only while the
        // form is visible.
        if (value == 0) {
            return;
        }
        if (IsVisible) {
            playButton.Refill();
        }
    }

    void OnFacebookButtonClicked(object[] objs) {
        if (MonoSingleton<FacebookLoginHandler>.Instance != null) {
            MonoSingleton<FacebookLoginHandler>.Instance.Login();
        }
    }

    void OnLoggedInChanged(bool state) {
        // Once logged in, the login handlers are removed unless a login is still in progress, in
        // which case OnLoginProcessCompleted removes them when it finishes.
        if (state) {
            FacebookLoginHandler facebook = MonoSingleton<FacebookLoginHandler>.Instance;
            if (facebook != null) {
                if (facebook.IsLoggingIn) {
                    return;
                }
                facebook.onAchievementsRecieved -= OnGetAllAchievementsCompleted;
                facebook.onLoginProcessCompleted -= OnLoginProcessCompleted;
            }
        }
    }

    void OnGetAllAchievementsCompleted(bool success) {
        // After achievements load, the map levels are rebuilt without camera follow, and the shown
        // objective cards are rebuilt as in Set so they reflect the new data.
        if (success) {
            UIFormMap formMap = MonoSingleton<UIManager>.Instance.GetForm<UIFormMap>();
            if (formMap != null) {
                formMap.MapSetupLevels(false);
            }

            if (currentLevelInfo != null) {
                for (int i = 0; i < objectives.Length; i++) {
                    UILargeObjective obj = objectives[i];
                    if (i < currentLevelInfo.ObjectiveInfo.Length) {
                        ObjectiveInfo objInfo = currentLevelInfo.ObjectiveInfo[i];
                        Objective objRef = DataStorage.Objectives.Get(objInfo.Id);
                        obj.SetVisibility(objRef != null);
                        if (objRef != null) {
                            Objective o = (Objective)objRef.Clone();
                            o.Setup(currentLevelInfo.WorldId, currentLevelInfo.Id, i, objInfo);
                            obj.Set(o, objInfo);
                            obj.SetVisibility(true);
                        }
                    } else {
                        obj.SetVisibility(false);
                    }
                }
            }
        }
    }

    void OnLoginProcessCompleted(bool success) {
        // Runs only for a successful login while visible, when currentLevelInfo has been set by
        // Set; the leaderboard is refreshed and fetched, then both login handlers are removed so
        // this happens once.
        if (!success || !IsVisible) {
            return;
        }
        leaderboardContent.RefreshLeaderboard(currentLevelInfo, false);
        MonoSingleton<Leaderboard>.Instance.Fetch(currentLevelInfo.WorldId, currentLevelInfo.Id);

        FacebookLoginHandler facebook = MonoSingleton<FacebookLoginHandler>.Instance;
        if (facebook != null) {
            facebook.onAchievementsRecieved -= OnGetAllAchievementsCompleted;
            facebook.onLoginProcessCompleted -= OnLoginProcessCompleted;
        }
    }

    protected override void OnAnimationCompleted(bool visible) {
        base.OnAnimationCompleted(visible);
        // Cleanup waits for the hide animation to finish; stopping coroutines first keeps
        // DoAnimateEnemies from touching destroyed icons, and clearing currentLevelInfo makes
        // later leaderboard results skip this level.
        if (!visible) {
            StopAllCoroutines();
            for (int i = 0; i < unitImages.Length; i++) {
                Destroy(unitImages[i].gameObject);
            }
            leaderboardContent.ClearLeaderboard(true);
            unitImages = new UIEnemyIcon[0];
            currentLevelInfo = null;
        }
    }

    public override void SetVisibility(bool visible, bool immediately = false) {
        base.SetVisibility(visible, immediately);
        // Input on this form follows its visibility.
        SetInputEnabled(visible, false);
    }
}
