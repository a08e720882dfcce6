/*
 * Scene step for the Main level that also loads the Map level additively. What it does depends on
 * the previous scene. Returning from a game shows the map UI, places the player icon according to
 * Set, hides the loading screen and plays a tutorial. Arriving from the start scene sets up the
 * main form and hides the start loading screen. Set stores a world and level for the next return,
 * and Clear resets them once used.
 */
using System.Collections;
using UnityEngine;


public class MainScene : Scene
{
    /// <summary>
    /// worldId and levelId use -1 for none.
    /// </summary>
    private bool unlock = false;
    private int worldId = -1;
    private int levelId = -1;

    public override string Level
    {
        get
        {
            return "Main";
        }
    }

    #region Methods

    public override IEnumerator Prepare()
    {
        yield return StartCoroutine(base.Prepare());

        // Coming from the start scene skips the play loading screen and the achievements call.
        if (MonoSingleton<SceneChanger>.Instance.PreviousScene != EScene.Start)
        {
            if (LoadingScreenPlay.Instance == null)
            {
                yield break;
            }

            LoadingScreenPlay.Instance.Show();

            yield return new WaitForSeconds(0.5f);

            MonoSingleton<WebBackendHandler>.Instance.SetAllAchievements(null);
        }
    }

    public override IEnumerator Unload()
    {
        yield return StartCoroutine(base.Unload());
    }

    public override IEnumerator Load()
    {
        yield return StartCoroutine(base.Load());

        AsyncOperation operation = Application.LoadLevelAdditiveAsync("Map");

        while (!operation.isDone)
        {
            yield return null;
        }
    }

    public override IEnumerator Post()
    {
        yield return StartCoroutine(base.Post());

        MapRoot mapRoot = FindObjectOfType<MapRoot>();
        // The map stays disabled until its UI and player icons are set up.
        mapRoot.SetEnabled(false);

        UIFormMap uiMap = MonoSingleton<UIManager>.Instance.GetForm<UIFormMap>();
        uiMap.Setup(mapRoot);

        if (MonoSingleton<SceneChanger>.Instance.PreviousScene == EScene.Game)
        {
            if (MonoSingleton<UIAudioController>.Instance != null)
            {
                MonoSingleton<UIAudioController>.Instance.MultiStageMusicController.PlayFromLoop();
            }

            UIFormRateMyApp uiRate = MonoSingleton<UIManager>.Instance.GetForm<UIFormRateMyApp>();
            uiRate.SetupEvent();

            UIFormMain uiMain = MonoSingleton<UIManager>.Instance.GetForm<UIFormMain>();
            uiMain.SetVisibility(false, true);

            uiMap.SetVisibility(true, true);
            // Waits for the end of the frame before showing the base form.
            yield return new WaitForEndOfFrame();

            UIFormBase uiBase = MonoSingleton<UIManager>.Instance.GetForm<UIFormBase>();
            uiBase.EnableIAPButton(true);
            uiBase.SetVisibility(true, true);

            mapRoot.SetEnabled(true);
            mapRoot.PlayerIcons.SetFriendsVisibility(true);

            // An unlock sets the player icon at the given world and level; otherwise the last
            // played level is used.
            if (unlock)
            {
                mapRoot.SetPlayerIconUnlock(worldId, levelId);
                yield return null;
            }
            else
            {
                int world;
                int level;
                Prefs.GetLastPlayedLevel(out world, out level);

                mapRoot.SetPlayerIconAndCamera(false, world, level);

                // A world set without an unlock is shown as locked.
                if (worldId != -1)
                {
                    uiMap.ShowLocked(DataStorage.Worlds.Get(worldId));
                }
                yield return null;
            }

            // Cleared so the next return falls back to the last played level.
            Clear();
            yield return new WaitForEndOfFrame();

            if (LoadingScreenPlay.Instance != null)
            {
                LoadingScreenPlay.Instance.Hide();
            }

            MonoSingleton<UITutorialManager>.Instance.Play("EnergyLong");
        }
        else if (MonoSingleton<SceneChanger>.Instance.PreviousScene == EScene.Start)
        {
            if (MonoSingleton<UIAudioController>.Instance != null)
            {
                MonoSingleton<UIAudioController>.Instance.MultiStageMusicController.PlayFromIntro();
            }

            UIFormMain uiStart = MonoSingleton<UIManager>.Instance.GetForm<UIFormMain>();

            yield return StartCoroutine(uiStart.Setup());

            if (LoadingScreenStart.Instance != null)
            {
                LoadingScreenStart.Instance.Hide();
            }

            if (GameServices.IsLoggedIn)
            {
                GameServices.LoginSilently();
            }
        }

        // Game time is reset to playing at scale 1 whatever the previous scene was.
        GameTime.SetPlayState(EPlayState.Playing);
        GameTime.SetTimeScale(1f);
        yield return new WaitForEndOfFrame();
    }

    public void Set(int worldId, int levelId, bool unlock)
    {
        this.worldId = worldId;
        this.levelId = levelId;
        this.unlock = unlock;

        if (unlock)
        {
            // An unlock also stores the next level in prefs.
            Prefs.SetNextLevel(worldId, levelId);
        }
    }

    public void Clear()
    {
        this.worldId = -1;
        this.levelId = -1;
        this.unlock = false;
    }

    #endregion
}
