/*
 * Singleton that owns the outcome of a level: it tracks whether the level is running, won or lost,
 * accumulates statistics while the LevelController is playing, and turns level events into
 * end-of-game handling. Awake subscribes to the controller's level-loaded and waves-depleted
 * events; running out of waves while Running ends the game as a win, while UnitEnteredFlowers and
 * KilledInnocent either pause for a revive form or end as a loss. EndGame updates the UI, disables
 * player input, computes stars, records points, unlocks the next level or world and changes state,
 * then DoEndGame waits before filling the end-game form. Restart returns to Running from the
 * start, RestartFromCurrentWave resumes after a revive.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class Game : MonoSingleton<Game>
{
    public enum EState : byte
    {
        Running         = 0,
        Won             = 1,
        Lost            = 2,
    }

    [SerializeField, Header("State")]
    private EState _current;
    [SerializeField] private GameSessionStatistics _statistics;
    [SerializeField, Header("Options")]
    private bool allowRevive = false;
    [Header("Players")]
    [SerializeField] protected List<UnitController> players    = new List<UnitController>();
    [SerializeField, Header("Delay")]
    protected float endWinGameDelay = 4;
    [SerializeField] protected float endLoseGameDelay = 4;

    protected LevelController controller = null;

    /// <summary>
    /// Invoked at the very start of EndGame, before any UI, input or state change.
    /// </summary>
    public Action onPreGameEnded = null;
    public Action<EState, EState> onGameStateChanged = null;

    public EState Current { get { return _current; } }
    public GameSessionStatistics Statistics { get { return _statistics; } }
    public int PlayerCount { get { return players.Count; } }

    protected override void Awake()
    {
        base.Awake();

        // LevelController.Instance must already exist when this Awake runs; both subscriptions are
        // removed in OnDestroy.
        controller = LevelController.Instance;
        controller.onLevelLoaded += OnLevelLoaded;
        controller.WaveLoader.onWavesDepleted += OnWavesDepleted;
    }
    protected override void OnDestroy()
    {
        base.OnDestroy();

        // Either object may already be gone during teardown; the WaveLoader check uses Unity's
        // object truth test, which is false for destroyed objects.
        if(controller != null)
        {
            controller.onLevelLoaded -= OnLevelLoaded;
            if(controller.WaveLoader)
            {
                controller.WaveLoader.onWavesDepleted -= OnWavesDepleted;
            }
        }
    }
    private void Update()
    {
        // Statistics tick with scaled time only while Running and Playing, so pausing or ending
        // the game freezes them.
        if(_current == EState.Running && controller.PlayState == EPlayState.Playing)
        {
            _statistics.DoUpdate(Time.deltaTime * GameTime.TimeScale);
        }
    }

    public void AddPlayer(UnitController player)
    {
        players.Add(player);
    }
    public UnitController GetPlayer(int index)
    {
        // An index past the end yields null instead of throwing.
        if(index < players.Count) return players[index];
        return null;
    }

    public void UnitEnteredFlowers()
    {
        // Ignored in the editor scene and once the game is won or lost, so repeated triggers
        // cannot end the game twice.
        if(SceneChanger.Instance.Current == EScene.Editor || _current != EState.Running) return;

        if(allowRevive)
        {
            UIFormRevive ui = UIManager.Instance.GetForm<UIFormRevive>();
            if(!ui.IsVisible)
            {
                ui.SetVisibility(true, true);
            }
            // The game stays Running while paused, which lets RestartFromCurrentWave resume the
            // same session.
            controller.SetPlayState(EPlayState.Paused);
        }
        else
        {
            Game.Instance.EndGame(false);
        }
    }
    /// <summary>
    /// Killing an innocent takes the same revive-or-lose path as a unit reaching the flowers.
    /// </summary>
    public void KilledInnocent()
    {
        UnitEnteredFlowers();
    }

    public void Restart()
    {
        CInput.SetEnabled(true);

        // Music restarts from its intro only when coming from a finished game; restarting mid-run
        // keeps the current track.
        if(Current != EState.Running && UIAudioController.Instance != null) UIAudioController.Instance.MultiStageMusicController.PlayFromIntro();

        ChangeState(EState.Running);

        UIFormGame gameUI = UIManager.Instance.GetForm<UIFormGame>();
        gameUI.Restart();

        UIFormEndGame endGameUI = UIManager.Instance.GetForm<UIFormEndGame>();
        endGameUI.SetVisibility(false);

        UIFormBase ui = UIManager.Instance.GetForm<UIFormBase>();
        ui.SetVisibility(false);

        UIFormPause pauseUI = UIManager.Instance.GetForm<UIFormPause>();
        pauseUI.UpdateObjectives();

        for(int i = 0; i < players.Count; i++)
        {
            UnitController player = players[i];
            // Only players driven by PlayerControls are reset; other controls are skipped.
            if(player.Controls is PlayerControls) ((PlayerControls)player.Controls).Restart();
        }

        // The level itself restarts after the UI and player controls have been reset.
        LevelController.Instance.Restart();

        Data.LevelInfo levelInfo = controller.CurrentInfo;
        if(levelInfo != null)
        {
            Analytics.LogLevelStarted(levelInfo.WorldId, levelInfo.Id);
        }
    }
    public void RestartFromCurrentWave()
    {
        UIFormRevive reviveUI = UIManager.Instance.GetForm<UIFormRevive>();
        reviveUI.SetVisibility(false);

        WaveLoader loader = LevelController.Instance.WaveLoader;
        // Resumes at the first unfinished wave rather than the level start; the game state is not
        // changed.
        LevelController.Instance.RestartFrom(loader.GetFirstUnfinishedWave());

        for(int i = 0; i < players.Count; i++)
        {
            UnitController player = players[i];
            if(player.Controls is PlayerControls) ((PlayerControls)player.Controls).Restart();
        }

        // Undoes the pause set by UnitEnteredFlowers when the revive form appeared.
        LevelController.Instance.SetPlayState(EPlayState.Playing);

        Data.LevelInfo levelInfo = controller.CurrentInfo;
        if(levelInfo != null)
        {
            Analytics.LogLevelContinue(levelInfo.WorldId, levelInfo.Id);
        }
    }
    public void PlayNextLevel()
    {
        Data.LevelInfo levelInfo = LevelController.Instance.CurrentInfo;
        
        Data.World nextWorld = null;
        Data.LevelInfo nextLevel = null;
        
        // When no next level exists, nothing happens and the current scene stays.
        if(DataStorage.Worlds.TryGetNext(levelInfo, out nextWorld, out nextLevel))
        {
            GameScene scene = (GameScene)SceneChanger.Instance.GetScene(EScene.Game);
            scene.Set(nextLevel, false);
            
            SceneChanger.Instance.ChangeTo(EScene.Game);
        }
    }

    protected void ChangeState(EState state)
    {
        EState prev = _current;
        _current = state;

        if(onGameStateChanged != null)
        {
            onGameStateChanged(prev, _current);
        }
    }

    public virtual void EndGame(bool success)
    {
        // Unlike UnitEnteredFlowers, this tolerates a missing SceneChanger.
        if(SceneChanger.Instance != null && SceneChanger.Instance.Current == EScene.Editor) return;

        if(onPreGameEnded != null) onPreGameEnded.Invoke();

        // The play state is forced to Playing whatever it was, so an earlier pause does not carry
        // into end-game handling.
        controller.SetPlayState(EPlayState.Playing);

        UIFormBase ui = UIManager.Instance.GetForm<UIFormBase>();
        ui.EnableIAPButton(true);
        ui.EnableEnergyButton(true);
        ui.SetVisibility(true);

        UIFormGame gameUI = UIManager.Instance.GetForm<UIFormGame>();
        gameUI.EndGame(success);
        gameUI.SetVisibility(false);

        for(int i = 0; i < players.Count; i++)
        {
            UnitController player = players[i];
            if(player.Controls is PlayerControls) ((PlayerControls)player.Controls).EnableInput(false);
        }

        Data.LevelInfo levelInfo = LevelController.Instance.CurrentInfo;

        // Calculate number of stars
        if(success)
        {
            // Cancel throw
            UnitController player = GetPlayer(0);
            PlayerControls playerControls = player.Controls as PlayerControls;
            // A weapon that is not Held counts as an unfinished throw: statistics close it and the
            // weapon is reset.
            if(playerControls != null && playerControls.Weapon.State != EIWeapon.EState.Held)
            {
                Statistics.EndThrow();
                playerControls.Weapon.Reset();
            }

            Analytics.LogLevelCompleted(levelInfo.WorldId, levelInfo.Id);

            int stars = 0;
            // Only the first four objectives count: each of the first three fulfilled gives a star
            // and the fourth marks the quest collected. Example: four objectives with 0, 2 and 3
            // fulfilled give 2 stars plus the quest.
            for(int i = 0; i < Mathf.Min(4, levelInfo.Objectives.Length); i++)
            {
                Data.Objective objective = levelInfo.Objectives[i];

                if(objective.IsFulfilled())
                {
                    if(i < 3) stars++;
                    if(i == 3)
                    {
                        levelInfo.SetQuestCollected();
                    }
                }
            }

            levelInfo.SetStars(stars);
            // The leaderboard is marked only when SetPoints reports true.
            if(levelInfo.SetPoints(Statistics.Points.Value))
            {
                // If leaderboards are available, try to post score if connected
                if(Leaderboard.Instance != null)
                {
                    Leaderboard.Instance.MarkAsDirty(levelInfo.WorldId, levelInfo.Id, levelInfo.Points);
                }
            }

            // If dirty, inform backend that a new score has to be submitted
            if(levelInfo.IsBackendMarkedAsDirty && WebBackendHandler.Instance != null)
            {
                WebBackendHandler.Instance.SetLevelPoints(levelInfo.WorldId, levelInfo.Id, levelInfo.Points, levelInfo.Stars, levelInfo.QuestCollected);
            }

            // Unlock next level
            MainScene scene = (MainScene)SceneChanger.Instance.GetScene(EScene.Main);

            Data.World nextWorld = null;
            Data.LevelInfo nextLevel = null;

            // Get next level
            if(DataStorage.Worlds.TryGetNext(levelInfo.WorldId, levelInfo.Id, out nextWorld, out nextLevel))
            {
                // Next level in another world: that world is unlocked only if the total star count
                // meets its requirement, and the main scene is pointed at level index 0 of it with
                // the result. Same world: the next level is unlocked and selected.
                if(nextWorld.Id != levelInfo.WorldId)
                {
                    if(!nextWorld.IsUnlocked || (nextLevel != null && !nextLevel.IsUnlocked))
                    {
                        bool worldUnlocked = nextWorld.FitsRequirement(DataStorage.Worlds.GetStarCount());
                        if(worldUnlocked)
                        {
                            nextWorld.Unlock();
                            if(nextLevel != null) nextLevel.Unlock();
                        }
                        // Runs even when the requirement fails, passing false so the main scene
                        // knows the world stayed locked.
                        scene.Set(nextWorld.Id, 0, worldUnlocked);
                    }
                }
                else if(nextLevel != null && !nextLevel.IsUnlocked)
                {
                    nextLevel.Unlock();
                    scene.Set(levelInfo.WorldId, nextLevel.Id, true);
                }
            }
        }
        else Analytics.LogLevelFailed(levelInfo.WorldId, levelInfo.Id);

        // Play loss music
        if(!success && UIAudioController.Instance != null)
            UIAudioController.Instance.MultiStageMusicController.PlayEndSound(true);

        // State changes after all bookkeeping, so listeners already see stars, points and unlocks.
        ChangeState(success ? EState.Won : EState.Lost);

        // Started by name, so the string must match DoEndGame and the coroutine can be stopped by
        // that name.
        StartCoroutine("DoEndGame", success);
    }
    protected IEnumerator DoEndGame(bool success)
    {
        // Waits one frame before any delay starts.
        yield return null;

        if(success)
        {
            // One time budget is shared by all drop items: the wait lasts while each item is
            // active, up to endWinGameDelay in total. Example: delay 4 and a first item active for
            // 1.5 s leave at most 2.5 s for the rest; with no drop items only the one frame
            // passes.
            float time = endWinGameDelay;
            DropItem[] dropItems = FindObjectsOfType<DropItem>();
            foreach(DropItem di in dropItems)
            {
                while(di.gameObject.activeSelf && time > 0)
                {
                    time -= Time.deltaTime;
                    yield return null;
                }
            }
        }
        else
        {
            // WaitForSeconds follows Unity's Time.timeScale, not GameTime.TimeScale.
            yield return new WaitForSeconds(endLoseGameDelay);
        }

        Data.Objective[] objectives = controller.CurrentInfo.Objectives;

        // Objectives are reloaded when the level info holds none, so the end-game form always gets
        // the loaded list.
        if(objectives.Length < 1)
        {
            Data.LevelInfo li = controller.CurrentInfo;
            li.LoadObjectives();
            objectives = li.Objectives;
        }

        UIFormEndGame endGameUi = UIManager.Instance.GetForm<UIFormEndGame>();
        endGameUi.Setup(objectives, _statistics.Points.Value, success);
    }

    private void OnLevelLoaded()
    {
        Data.LevelInfo levelInfo = LevelController.Instance.CurrentInfo;

        if(UIAudioController.Instance != null)
            UIAudioController.Instance.MultiStageMusicController.PlayFromIntro();

        if(levelInfo != null)
        {
            Analytics.LogLevelStarted(levelInfo.WorldId, levelInfo.Id);
        }
    }
    private void OnWavesDepleted()
    {
        // Ignored once won or lost, so a late wave event cannot turn a loss into a win.
        if(_current != EState.Running) return;
        EndGame(true);
    }

    /// <summary>
    /// Empties players, statistics and the pool; the game state is left as it is.
    /// </summary>
    public void Clear()
    {
        players.Clear();

        _statistics.Clear();

        Pool.Clear();
    }
}
