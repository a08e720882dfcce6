using UnityEngine;
using System.Collections;
using Data;

/// <summary>
/// Tutorial controller.
/// </summary>
public class TutorialController : MonoSingleton<TutorialController> {

    #region Fields
    [Header("Camera")]
    [SerializeField]
    UnityEngine.Camera _tutorialCamera;

    [SerializeField]
    [Header("Grayscale")]
    Grayscale grayscale;

    [SerializeField]
    [Header("Cursor")]
    TutorialCursor cursor;

    [Header("Trigger")]
    [SerializeField]
    EventCollider2D trigger;

    [SerializeField]
    [Header("Tap")]
    TutorialTap tap;

    // current tutorial
    Tutorial current;

    // collection
    Tutorial[] tutorials = new Tutorial[0];
    #endregion

    #region Properties
    public UnityEngine.Camera TutorialCamera {
        get {
            return _tutorialCamera;
        }
    }
    #endregion

    #region Unity methods
    /// <summary>
    /// Tutorials are collected from children once, here, so `Get` only finds tutorials that exist
    /// at Awake. The trigger is subscribed here but stays disabled until `Show` turns it on.
    /// </summary>
    protected override void Awake() {
        // call base
        base.Awake();

        // get reference to tutorials
        tutorials = GetComponentsInChildren<Tutorial>();

        // disable trigger
        trigger.SetEnabled(false);

        // listen to trigger
        trigger.onTriggerEnter +=  new System.Action<Collider2D, Collider2D>(OnTriggerEntered);
    }
    /// <summary>
    /// `LevelController` subscriptions happen in Start, after every Awake has run. `OnDestroy`
    /// removes them only while `LevelController.Instance` still exists.
    /// </summary>
    void Start() {
        // hide cursor on start
        cursor.SetVisibility(false);

        // disable camera component by default
        _tutorialCamera.enabled = false;

        // listen to events
        LevelController.Instance.onLevelRestarted += OnLevelRestarted;
        LevelController.Instance.onLevelUnloaded += OnLevelUnloaded;
        LevelController.Instance.onLevelRestartedFrom += OnLevelRestartedFrom;
        LevelController.Instance.WaveLoader.onWavePreStarted += OnWavePreStarted;
    }
    protected override void OnDestroy() {
        // call base
        base.OnDestroy();

        // remove listener
        if (LevelController.Instance != null) {
            LevelController.Instance.onLevelRestarted -= OnLevelRestarted;
            LevelController.Instance.onLevelUnloaded -= OnLevelUnloaded;
            LevelController.Instance.onLevelRestartedFrom -= OnLevelRestartedFrom;
            LevelController.Instance.WaveLoader.onWavePreStarted -= OnWavePreStarted;
        }
    }
    /// <summary>
    /// Time is scaled by `GameTime.TimeScale`. The cursor and tap update even with no tutorial
    /// running, so a fade-out started by `Hide` can still finish.
    /// </summary>
    void Update() {
        // get delta
        float dt = Time.deltaTime * GameTime.TimeScale;

        // update current tutorial
        if (current != null && current.IsPlaying) {
            current.DoUpdate(dt);
        }

        // update cursor
        cursor.DoUpdate(dt);

        // update tap
        tap.DoUpdate(dt);
    }
    #endregion

    #region Callbacks
    /// <summary>
    /// Entering the trigger only flags the running tutorial. With no current tutorial the event is
    /// ignored.
    /// </summary>
    void OnTriggerEntered(Collider2D triggerCollider, Collider2D otherCollider) {
        // check if we have a tutorial
        if (current != null) {
            current.SetTriggered();
        }
    }

    void OnLevelRestarted() {
        Restart();
    }

    void OnLevelRestartedFrom(int index) {
        Restart();
    }

    /// <summary>
    /// `Restart` runs only while `LevelController` still exists. `Restart` itself also checks
    /// grayscale and `UIManager` for null.
    /// </summary>
    void OnLevelUnloaded() {
        if (LevelController.Instance != null) {
            Restart();
        }
    }

    /// <summary>
    /// A `TutorialId` of -1 means the level has no tutorial. Otherwise it is shown only on the
    /// matching wave, and only if that wave can be fetched.
    /// </summary>
    void OnWavePreStarted(int waveId) {
        LevelInfo li = LevelController.Instance.CurrentInfo;
        if (li.TutorialId != -1 && li.TutorialWaveIndex == waveId) {
            WaveLoaded wave = LevelController.Instance.WaveLoader.GetWave(waveId);
            if (wave != null) {
                Show(li.TutorialId, wave);
            }
        }
    }
    #endregion

    #region Methods
    /// <summary>
    /// The order matters. Players and the trigger are reset and all coroutines stopped before
    /// `current` is replaced, so an earlier `DoRun` cannot keep driving the old tutorial. If
    /// `Prepare` returns false, the game UI is restored and the camera and trigger stay off, while
    /// `current` still refers to `t`.
    /// </summary>
    public void Show(int id, WaveLoaded wave) {
        // get tutorial with correct id
        Tutorial t = Get(id);

        // tutorial exists?
        if (t == null)
            return;

        // stop auto-fire and disable controls until tutorial is finished
        for (int i = 0; i < Game.Instance.PlayerCount; i++) {
            UnitController player = Game.Instance.GetPlayer(i);
            PlayerControls controls = player.Controls as PlayerControls;
            if (controls != null) {
                controls.Reset();
                controls.PlayAnimation("Idle", true);
            }
        }

        // disable level ending trigger
        trigger.SetEnabled(false);

        // stop everything
        StopAllCoroutines();

        // stop current tutorial if there is one already running
        if (current != null) {
            current.Stop();
        }

        // get tutorial text
        UIFormTutorial uiTutorial = UIManager.Instance.GetForm<UIFormTutorial>();
        TutorialText text = uiTutorial.GetText(id);

        // setup new tutorial
        current = t;
        current.Setup(cursor, tap, text);

        // hide game ui
        UIFormGame uiGame = UIManager.Instance.GetForm<UIFormGame>();
        // The game UI is hidden before `Prepare`. `ReEnableUI` relies on this and re-shows the
        // form only when it is still hidden.
        uiGame.SetVisibility(false, true);

        // Is the wave to be spawned finished?
        if (!current.Prepare(wave)) {
            // re-enable input for game form
            uiGame.SetInputEnabled(true, false);

            // show game ui again
            uiGame.SetVisibility(true, false);

            return;
        }

        // enable tutorial components
        this._tutorialCamera.enabled = true;

        // show bar
        uiTutorial.SetBarVisibility(true, current.HideGameUi);

        // show / hide continue button
        uiTutorial.HideContinueButton(t.HideContinue);

        // disable input of tutorial form if continue button is not hidden
        uiTutorial.SetInputEnabled(t.InputEnabled, !t.HideContinue);

        // disable game input?
        if (!t.HideGameUi) {
            // This branch runs only when the tutorial keeps the game UI, so `!t.HideGameUi` is
            // always true here. Game input then follows the tutorial's `InputEnabled`.
            uiGame.SetInputEnabled(t.InputEnabled, false);
            uiGame.SetVisibility(!t.HideGameUi, false);
        }

        // disable statistics
        Game.Instance.Statistics.isEnabled = false;

        // reactivate level trigger
        trigger.SetEnabled(true);

        // start coroutine
        StartCoroutine(DoRun(current));
    }
    /// <summary>
    /// Unlike `ForceHide`, this leaves coroutines, grayscale, camera and UI as they are. A tutorial
    /// that is not playing is played first so that `Stop` runs from a playing state.
    /// </summary>
    public void Hide() {
        // deactivate current tutorial
        if (current != null) {
            // make sure we reset everythin correctly if it was not done at the end of the tutorial
            if (!current.IsPlaying)
                current.Play();

            // end it
            current.Stop();
        }

        // re-enable statistics
        Game.Instance.Statistics.isEnabled = true;

        // reset reference
        current = null;

        // disable level ending trigger
        trigger.SetEnabled(false);
    }
    /// <summary>
    /// This is the immediate teardown: it stops `DoRun`, clears grayscale and UI text, and turns
    /// the camera, trigger and statistics back to their normal state in one call.
    /// </summary>
    public void ForceHide() {
        // stop everything
        StopAllCoroutines();

        // stop current tutorial if there is one already running
        if (current != null)
            current.Stop();

        // reset reference
        current = null;

        // hide grayscale
        grayscale.Hide();

        // clear ui text
        UIFormTutorial uiTutorial = UIManager.Instance.GetForm<UIFormTutorial>();
        uiTutorial.Clear();

        // re-enable UI from game
        UIFormGame uiGame = UIManager.Instance.GetForm<UIFormGame>();
        uiGame.SetInputEnabled(true, false);
        uiGame.SetVisibility(true, true);

        // re-reactivate statistics
        Game.Instance.Statistics.isEnabled = true;

        // disable camera component
        this._tutorialCamera.enabled = false;

        // disable level ending trigger
        trigger.SetEnabled(false);
    }
    /// <summary>
    /// Linear search; with duplicate ids the first child found wins. Returns null when no tutorial
    /// has the id.
    /// </summary>
    public Tutorial Get(int id) {
        // search tutorial by id
        for (int i = 0; i < tutorials.Length; i++) {
            Tutorial t = tutorials[i];
            if (t.Id == id) {
                return t;
            }
        }

        // return none found
        return null;
    }
    public bool HasTutorial(LevelInfo li, int waveIndex) {
        // check if the waveIndex of the tutorial equals the passed one
        if (li.TutorialWaveIndex != waveIndex)
            return false;

        // get tutorial with correct id
        Tutorial t = Get(li.TutorialId);
        return t != null;
    }
    /// <summary>
    /// The result depends only on `li` and always equals `HasTutorial(li, 0)`.
    /// </summary>
    public bool HasTutorial(LevelInfo li, ETutorialType type) {
        // a content tutorial starts with the level's first wave
        return HasTutorial(li, 0);
    }
    #endregion

    #region Coroutines
    /// <summary>
    /// Sequence: optional narrator delay and unit pause, grayscale fade-in, wait for narrator to
    /// fade, play, wait until play ends, grayscale fade-out, stop, restore UI. Each wait yields one
    /// frame per check.
    /// </summary>
    IEnumerator DoRun(Tutorial t) {
        UIFormTutorial uiTutorial = UIManager.Instance.GetForm<UIFormTutorial>();
        UIFormNarrator narrator = UIManager.Instance.GetForm<UIFormNarrator>();

        // make sure the narration is shown before we show the actual tutorial
        if (t.ShowNarrator) {
            yield return StartCoroutine(WaitForSecondsGameTime.Go(uiTutorial.NarratorDelay));

            // show narrator and stop units
            uiTutorial.ShowNarrator();
            t.PauseUnits();
            yield return null;  // wait a frame, so everything is drawn correctly
        }

        // show grayscale and wait until it's finished
        grayscale.Show();
        while (!grayscale.IsDone()) {
            yield return null;
        }

        // wait, until narrator text has faded out
        while (narrator.IsVisible) {
            yield return null;
        }

        // start the tutorial
        t.UnPauseUnits();
        // check if the tutorial wasn't reset in the mean time
        if (t.Equals(current)) {
            t.Play();
        }

        // wait until tutorial is over
        while (t.IsPlaying) {
            yield return null;
        }

        // fade grayscale back in
        grayscale.Hide();

        // wait till it's not displayed anymore
        while (!grayscale.IsDone()) {
            yield return null;
        }

        // reset the state
        t.Stop();

        // re-enable ui
        ReEnableUI();

        // done
        yield return null;
    }
    /// <summary>
    /// Turns off the tutorial bar and tutorial input, then gives input back to the game form.
    /// </summary>
    void ReEnableUI() {
        // hide bar
        UIFormTutorial uiTutorial = UIManager.Instance.GetForm<UIFormTutorial>();
        uiTutorial.SetBarVisibility(false, false);

        // disable tutorial input
        uiTutorial.SetInputEnabled(false, false);

        // re-enable game input
        UIFormGame uiGame = UIManager.Instance.GetForm<UIFormGame>();
        // only re-show the game form, if it is currently hidden. This is the case, if the tutorial would hide it, but wait for the wave to spawn.
        if(!uiGame.IsVisible)
            uiGame.SetVisibility(true, false);
        uiGame.SetInputEnabled(true, false);
    }
    #endregion

    #region Helpers
    /// <summary>
    /// Puts every tutorial, the cursor, grayscale and tutorial text back to the idle state after a
    /// restart or unload. It does not stop coroutines or touch `current`.
    /// </summary>
    void Restart() {
        // let all tutorials clear
        for (int i = 0; i < tutorials.Length; i++) {
            tutorials[i].Clear();
        }

        // hide cursor
        cursor.Hide(true);

        // clear grayscale so tutorial is ready to popup when needed
        if (grayscale != null) {
            grayscale.Clear();
        }

        // clear ui
        if (UIManager.Instance != null) {
            UIFormTutorial uiTutorial = UIManager.Instance.GetForm<UIFormTutorial>();
            if (uiTutorial != null) {
                uiTutorial.Clear();
            }
        }

        // disable trigger
        trigger.SetEnabled(false);
    }
    #endregion
}
