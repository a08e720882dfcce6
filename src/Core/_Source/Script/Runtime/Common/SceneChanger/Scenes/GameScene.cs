/*
 * Scene step for the Game level; Set must be called before the change so Prepare and Post know
 * which level to show and set up. Prepare shows the play loading screen when coming from the main
 * scene. Unload may show an interstitial ad and clears level data. Post loads GameUI additively,
 * sets the level up asynchronously, waits for the loading screen to close, then starts play. The
 * first entry from the start scene pauses waves and plays a logo animation before resuming them.
 */
using System;
using System.Collections;
using UnityEngine;

public class GameScene : Scene
{
    [SerializeField]
    [HideInInspector]
    private Data.LevelInfo levelInfo;
    [HideInInspector]
    [SerializeField]
    private Data.Level level;
    /// <summary>
    /// Not serialized and changed only by Set.
    /// </summary>
    private bool isFirstTime;

    [PAAsset]
    [Header("Options - Intro")]
    [SerializeField]
    private int logoAssetId = -1;
    [SerializeField]
    private float logoAnimationDuration = 3f;

    public override string Level
    {
        get
        {
            return "Game";
        }
    }

    public void Set(Data.LevelInfo levelInfo, bool isFirstTime)
    {
        this.levelInfo = levelInfo;
        this.isFirstTime = isFirstTime;
        // Resolved here so Prepare can pass the level to the loading screen.
        this.level = DataStorage.GetLevel(levelInfo.LevelId);
    }

    public override IEnumerator Prepare()
    {
        yield return StartCoroutine(base.Prepare());

        // Without a loading screen the half-second wait is skipped as well.
        if (LoadingScreenPlay.Instance == null)
        {
            yield break;
        }

        if (MonoSingleton<SceneChanger>.Instance.PreviousScene == EScene.Main)
        {
            LoadingScreenPlay.Instance.Show(levelInfo, level);

            UIFormPlay ui = MonoSingleton<UIManager>.Instance.GetForm<UIFormPlay>();
            
            if (ui != null)
            {
                LoadingScreenPlay.Instance.SetContentSize(ui.UnitContentSize);
                LoadingScreenPlay.Instance.SetEnemyScrollPosition(ui.EnemyScrollPosition);
            }
        }

        yield return new WaitForSeconds(0.5f);
    }

    public override IEnumerator Unload()
    {
        //wait for interstitial to disappear
        AdsManager adsManager = MonoSingleton<AdsManager>.Instance;
        // Shows an interstitial only when the ad manager asks for one, and waits for it to close
        // before unloading.
        if (adsManager != null && adsManager.ShouldShowInterstitial())
        {
            adsManager.ShowInterstitial(global::Data.EAdPlacement.postLevelWin, true);
            while (adsManager.IsShowingInterstitial) yield return null;
        }

        yield return StartCoroutine(base.Unload());

        // Clears the level controller and the loaded assets after the base unload.
        MonoSingleton<LevelController>.Instance.Clear();

        AssetLoader.Clear();
        Resources.UnloadUnusedAssets();

        yield return null;
    }

    public override IEnumerator Post()
    {
        yield return StartCoroutine(base.Post());

        AsyncOperation operation = Application.LoadLevelAdditiveAsync("GameUI");

        while (!operation.isDone)
        {
            yield return null;
        }

        Canvas canvas = MonoSingleton<UIManager>.Instance.GetComponent<Canvas>();
        canvas.worldCamera = Camera.main;

        LevelController controller = MonoSingleton<LevelController>.Instance;
        // Subscribed before AsyncSetup so OnLevelLoaded can hide the loading screens; the handler
        // removes itself.
        controller.onLevelLoaded += OnLevelLoaded;

        Data.Environment environment = DataStorage.GetEnvironment(levelInfo.EnvironmentId);

        yield return StartCoroutine(controller.AsyncSetup(levelInfo, level, environment, levelInfo.Mode));

        UIFormGame uiGame = MonoSingleton<UIManager>.Instance.GetForm<UIFormGame>();
        if (uiGame != null)
        {
            // Game input and UI stay hidden while the level is set up.
            uiGame.SetInputEnabled(false, false);
            uiGame.SetVisibility(false, true);
        }

        UIFormPause uiPause = MonoSingleton<UIManager>.Instance.GetForm<UIFormPause>();
        Data.Objective[] objectives = MonoSingleton<LevelController>.Instance.CurrentInfo.Objectives;
        uiPause.Setup(objectives);

        // Waits until the play loading screen is gone, which OnLevelLoaded triggers.
        while (LoadingScreenPlay.Instance != null && LoadingScreenPlay.Instance.gameObject.activeSelf)
        {
            yield return null;
        }

        MonoSingleton<LevelController>.Instance.SetPlayState(EPlayState.Playing);

        // Only the first entry from the start scene pauses waves and shows the logo.
        if (MonoSingleton<SceneChanger>.Instance.PreviousScene == EScene.Start && isFirstTime)
        {
            MonoSingleton<LevelController>.Instance.WaveLoader.SetPlayState(EPlayState.Paused);
            StartCoroutine(ShowLogo());
        }
        else
        {
            if (uiGame != null)
            {
                // Game UI is shown only when the level has no content tutorial; otherwise it stays
                // hidden.
                if (!MonoSingleton<TutorialController>.Instance.HasTutorial(MonoSingleton<LevelController>.Instance.CurrentInfo, ETutorialType.Content))
                {
                    uiGame.SetInputEnabled(true, false);
                    uiGame.SetVisibility(true, false);
                }
            }
        }

        PlayWorldIntroEffects();
    }

    private void PlayWorldIntroEffects()
    {
        if (MonoSingleton<UIAudioController>.Instance == null)
        {
            return;
        }

        int world = levelInfo.WorldId;

        // World intro clips must follow each other in EAudioClip starting at WorldIntro0; world 2
        // plays the clip two places after it.
        int clip = (int)EAudioClip.WorldIntro0;

        EAudioClip audioClip = (EAudioClip)(world + clip);

        MonoSingleton<UIAudioController>.Instance.PlaySfx(audioClip);
    }

    private IEnumerator ShowLogo()
    {
        Data.Asset asset = DataStorage.Assets.Get(logoAssetId);
        GameObject obj = AssetLoader.Get(asset) as GameObject;
        GameObject temp = Instantiate(obj);
        // Places the logo at the screen center with z set to 0.
        Vector3 p = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width * 0.5f, Screen.height * 0.5f, 0));
        p.z = 0;
        temp.transform.position = p;

        SpineAnimationController sac = temp.GetComponentInChildren<SpineAnimationController>();
        // Held stopped until the start loading screen has hidden.
        sac.Stop();

        while (LoadingScreenStart.Instance != null && LoadingScreenStart.Instance.gameObject.activeSelf)
        {
            yield return null;
        }

        float time = 0f;

        sac.Play("Start");

        // Updates the animation by hand for logoAnimationDuration seconds.
        while (time < logoAnimationDuration)
        {
            time += Time.deltaTime;

            sac.DoUpdate(Time.deltaTime, 1f);

            yield return null;
        }

        MapTranslateModifier modifier = temp.GetComponentInChildren<MapTranslateModifier>();
        modifier.Go();

        // Steps the move animation each frame until it ends, then removes the logo.
        while (modifier.IsAnimating)
        {
            modifier.DoUpdate(Time.deltaTime);

            yield return null;
        }

        Destroy(temp);
        AssetLoader.Unload(obj);

        // Waves resume only once the logo sequence ends.
        MonoSingleton<LevelController>.Instance.WaveLoader.SetPlayState(EPlayState.Playing);
    }

    private void OnLevelLoaded()
    {
        if (LoadingScreenPlay.Instance != null)
        {
            LoadingScreenPlay.Instance.Hide();
        }

        if (LoadingScreenStart.Instance != null)
        {
            LoadingScreenStart.Instance.Hide();
        }

        if (MonoSingleton<UIAudioController>.Instance != null)
        {
            MonoSingleton<UIAudioController>.Instance.PlayMusic(EAudioClip.Music_InGame);
        }

        // Unsubscribes so each Post gets a single call.
        MonoSingleton<LevelController>.Instance.onLevelLoaded -= OnLevelLoaded;
    }
}
