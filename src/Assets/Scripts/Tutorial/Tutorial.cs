/*
 * Runs a tutorial step as a state machine advanced by external DoUpdate calls. Prepare takes input
 * away, recalls the local player's weapon and marks the wave user-controlled. Play enters
 * PreWaiting, and updates then cycle PreWaiting, Playing, PostWaiting and back to PreWaiting until
 * Stop. PreWaiting keeps the wave populated and waits for SetTriggered before counting preDelay,
 * Playing shows and presses a cursor at handPosition on a timeline, and PostWaiting waits for the
 * wave to empty and the weapon to be held again. Stop restores input and records the tutorial as
 * seen for the current level.
 */
using UnityEngine;

public class Tutorial : MonoBehaviour
{
    /// <summary>
    /// IsPlaying is true for every state except Stopped.
    /// </summary>
    protected enum EState : byte
    {
        Stopped,
        PreWaiting,
        Playing,
        PostWaiting,
        Done,
    }

    [Header("Level")]
    [SerializeField]
    private int _id = -1;
    public int Id { get { return _id; } }

    [Header("UI")]
    [SerializeField]
    private bool _hideGameUi = true;
    public bool HideGameUi { get { return _hideGameUi; } }

    [SerializeField]
    private bool _hideContinue = false;
    public bool HideContinue { get { return _hideContinue; } }
    private TutorialText tutorialText;

    [SerializeField]
    private bool _showNarrator = true;
    public bool ShowNarrator { get { return _showNarrator; } }

    [Header("Enable input")]
    [SerializeField]
    private bool _inputEnabled = false;
    public bool InputEnabled { get { return _inputEnabled; } }

    [Header("Pre")]
    [SerializeField]
    protected float preDelay = 0;

    [Header("Hand")]
    [SerializeField]
    protected float handStartDelay = 0;
    [SerializeField]
    protected float handStartPressTime = 0;
    [SerializeField]
    protected float handDuration = 0;

    [Header("Post")]
    [SerializeField]
    protected float postDelayTime = 0;
    [SerializeField]
    protected float handPostRemoveTime = 0;

    protected PlayerControls player;
    protected EIThrowableWeapon weapon;
    /// <summary>
    /// One timer shared by all phases, reset to 0 at each transition out of PreWaiting, Playing and
    /// PostWaiting.
    /// </summary>
    protected float time = 0;

    protected Vector2 handPosition = Vector2.zero;
    protected TutorialCursor cursor;
    protected TutorialTap tap;

    protected EState state;

    protected WaveLoaded wave;

    /// <summary>
    /// Gates the PreWaiting timer. It is set by SetTriggered and cleared when PostWaiting loops
    /// back.
    /// </summary>
    private bool isTriggered = false;

    public bool IsPlaying { get { return state != EState.Stopped; } }

    /// <summary>
    /// The wave is stored before the null check. Global input is disabled before the player search,
    /// and the first player whose Controls is a PlayerControls has its weapon recorded and
    /// recalled.
    /// </summary>
    public virtual bool Prepare(WaveLoaded wave)
    {
        this.wave = wave;
        if (wave == null)
            return false;

        CInput.SetEnabled(false);

        // find the local player
        for (int i = 0; i < MonoSingleton<Game>.Instance.PlayerCount; i++)
        {
            UnitController controller = MonoSingleton<Game>.Instance.GetPlayer(i);
            player = controller.Controls as PlayerControls;
            if (player != null)
            {
                weapon = player.Weapon;
                player.Weapon.ReturnToSender();
                break;
            }
        }

        if (player == null)
            return false;

        MonoSingleton<UIManager>.Instance.SetInputEnabled(false);

        wave.MarkAsUserControlled(true);
        return true;
    }

    /// <summary>
    /// A null text keeps any earlier tutorialText, while cursor and tap are overwritten even with
    /// null.
    /// </summary>
    public void Setup(TutorialCursor cursor, TutorialTap tap, TutorialText text)
    {
        this.cursor = cursor;
        this.tap = tap;

        if (text != null)
            this.tutorialText = text;
    }

    /// <summary>
    /// If this tutorial was already seen for the current level and world, the tutorial form's input
    /// is enabled at once instead of after the first PostWaiting cycle.
    /// </summary>
    public virtual void Play()
    {
        SetState(EState.PreWaiting);

        Data.LevelInfo levelInfo = MonoSingleton<LevelController>.Instance.CurrentInfo;
        if (Prefs.GetHasSeenTutorial(levelInfo.WorldId, levelInfo.Id, Id))
        {
            var uiTutorial = MonoSingleton<UIManager>.Instance.GetForm<UIFormTutorial>();
            uiTutorial.SetInputEnabled(true, _hideContinue);
        }
    }

    /// <summary>
    /// Returns early when there is no player or the state is already Stopped. Since player is
    /// nulled below, repeated calls do nothing until Prepare finds a player again. The seen flag is
    /// saved only when level info exists.
    /// </summary>
    public virtual void Stop()
    {
        if (player == null || state == EState.Stopped)
            return;

        SetState(EState.Stopped);

        // hide things
        if (tutorialText != null)
            tutorialText.HideAllElements();

        if (cursor != null)
            cursor.Hide(false);

        player.EnableInput(true);
        player = null;

        if (wave != null)
            wave.MarkAsUserControlled(false);

        MonoSingleton<UIManager>.Instance.SetInputEnabled(true);

        CInput.SetEnabled(true);

        // Tutorial is completed and we store it
        Data.LevelInfo levelInfo = MonoSingleton<LevelController>.Instance.CurrentInfo;
        if (levelInfo != null) Prefs.SetHasSeenTutorial(levelInfo.WorldId, levelInfo.Id, Id, true);
    }

    /// <summary>
    /// Stopped and Done do nothing.
    /// </summary>
    public virtual void DoUpdate(float dt)
    {
        if (state == EState.PreWaiting)
            DoUpdatePreWaiting(dt);
        else if (state == EState.Playing)
            DoUpdatePlaying(dt);
        else if (state == EState.PostWaiting)
            DoUpdatePostWaiting(dt);
    }

    /// <summary>
    /// The wave is recreated whenever it is empty, even before the trigger. time only advances
    /// after SetTriggered, and the switch to Playing happens once it reaches preDelay.
    /// </summary>
    protected virtual void DoUpdatePreWaiting(float dt)
    {
        if (wave.UnitCount == 0)
            wave.Create();

        if (!isTriggered)
            return;

        time += dt;

        if (tutorialText != null)
            tutorialText.DoUpdatePreWaiting(dt);

        if (time < preDelay)
            return;

        time = 0;
        SetState(EState.Playing);
    }

    /// <summary>
    /// Example with handStartDelay 1, handStartPressTime 0.5 and handDuration 2: nothing happens
    /// before 1s, the cursor is shown and positioned every frame from 1s, pressed after 1.5s, and
    /// at 3s the state moves to PostWaiting and the cursor is unpressed. cursor is used without a
    /// null check.
    /// </summary>
    protected virtual void DoUpdatePlaying(float dt)
    {
        time += dt;

        // Update UI fingers..
        if (tutorialText != null)
            tutorialText.DoUpdatePlaying(dt);

        // wait for hand to start
        if (time < handStartDelay)
            return;

        cursor.Show();
        cursor.SetPosition(handPosition);

        // touch press flag
        if (time > handStartDelay + handStartPressTime)
            cursor.Press();

        // when hand duration reaches time for it to move off-screen (unused time)
        if (time > handStartDelay + handDuration)
        {
            SetState(EState.PostWaiting);
            time = 0;
            cursor.Unpress();
        }
    }

    /// <summary>
    /// The cursor is hidden every frame once time exceeds handPostRemoveTime. Leaving needs an
    /// empty wave, a held weapon, and time past the larger delay, for example at least 2s with
    /// values of 0.5 and 2. isTriggered is cleared so the next cycle waits for another
    /// SetTriggered.
    /// </summary>
    protected virtual void DoUpdatePostWaiting(float dt)
    {
        time += dt;

        if (tutorialText != null)
            tutorialText.DoUpdatePost(dt);

        if (time > handPostRemoveTime)
            cursor.Hide(false);

        // wait for throw to complete
        if (wave.UnitCount == 0 && weapon.State == EIThrowableWeapon.EState.Held && time > Mathf.Max(handPostRemoveTime, postDelayTime))
        {
            SetState(EState.PreWaiting);
            time = 0;
            isTriggered = false;
            var uiTutorial = MonoSingleton<UIManager>.Instance.GetForm<UIFormTutorial>();
            uiTutorial.SetInputEnabled(true, _hideContinue);
        }
    }

    protected virtual void SetState(EState state)
    {
        this.state = state;
    }

    /// <summary>
    /// Affects only units currently in use in the pool. Units taken from it later keep their own
    /// time scale.
    /// </summary>
    public void PauseUnits()
    {
        UnitController[] controllers = Pool.GetAllUsed<UnitController>();
        for (int i = 0; i < controllers.Length; i++)
            controllers[i].SetTimeScale(0f);
    }

    public void UnPauseUnits()
    {
        UnitController[] controllers = Pool.GetAllUsed<UnitController>();
        for (int i = 0; i < controllers.Length; i++)
            controllers[i].SetTimeScale(1f);
    }

    public void SetTriggered() { isTriggered = true; }

    /// <summary>
    /// Stop may return early, so Clear sets Stopped and resets the fields itself afterwards.
    /// </summary>
    public virtual void Clear()
    {
        Stop();
        player = null;
        weapon = null;
        time = 0;
        isTriggered = false;
        state = EState.Stopped;
    }
}
