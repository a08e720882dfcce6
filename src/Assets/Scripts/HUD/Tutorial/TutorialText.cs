/*
 * Shows the text parts of a tutorial on a timer, in three stages in a row. The stage updates add
 * to two clocks: totalTime runs through the whole tutorial and stateTime starts again at each
 * stage. The headline and the continuous elements use totalTime, and each stage's own elements use
 * stateTime. When the stage changes, the elements of the previous stage are hidden and stateTime
 * goes back to zero. Setup must run first so that the elements have their fade modifiers.
 */
using UnityEngine;

/// <summary>
/// Tutorial text.
/// </summary>
public class TutorialText : MonoBehaviour {

    #region Nested
    [System.Serializable]
    class TextElement {

        #region Fields
        public Transform transform;
        public float appearDelay;
        public float visibleTime;

        UIModifier[] modifiers;
        bool isVisible;
        #endregion

        #region Properties
        public bool IsVisible {
            get {
                return isVisible;
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Collects the UIModifiers under the element and resets each of them, the state that Show
        /// starts from.
        /// </summary>
        public void Setup() {
            // check if we have a game object
            if (transform == null)
                return;

            // get all modifiers we have to fade in/out
            modifiers = transform.GetComponentsInChildren<UIModifier>();

            // go to offscreen
            for (int i = 0; i < modifiers.Length; i++) {
                modifiers[i].Reset(false);
            }
        }
        public void Show() {
            // check if we're already visible
            if (isVisible)
                return;

            // update value
            isVisible = true;

            // show component
            if (modifiers == null)
                return;

            // start to show
            for (int i = 0; i < modifiers.Length; i++) {
                // Resets before playing, so every appearance restarts its animation from the
                // beginning.
                modifiers[i].Reset(false);
                modifiers[i].Go(false, false);
            }
        }
        public void Hide(bool immediately = false) {
            // check if we're already not visble
            if (!isVisible)
                return;

            // update value
            isVisible = false;

            // hide component
            if (modifiers == null) {
                // An element whose modifiers were never collected is hidden by deactivating its
                // object instead of animating.
                transform.gameObject.SetActive(false);
                return;
            }

            // start to hide
            for (int i = 0; i < modifiers.Length; i++) {
                modifiers[i].Go(true, immediately);
            }
        }
        #endregion
    }
    #endregion

    #region Fields
    [SerializeField]
    [Header("Id")]
    int _id;

    [Header("Headline")]
    [SerializeField]
    TextElement headline;

    [SerializeField]
    [Header("Text elements")]
    TextElement[] preWaitingElements;

    [SerializeField]
    TextElement[] playingElements;

    [SerializeField]
    TextElement[] postElements;

    [SerializeField]
    TextElement[] continuousElements;

    [Header("Narrator text")]
    [SerializeField, PALocalization]
    string _narratorText;

    /// <summary>
    /// Starts as PreWaiting, the enum default, so the first PreWaiting update does not trigger
    /// ChangeState.
    /// </summary>
    EState currentState;

    float totalTime;
    float stateTime;
    #endregion

    #region Properties
    public int Id {
        get {
            return _id;
        }
    }
    public string NarratorText {
        get {
            return _narratorText;
        }
    }
    #endregion

    #region Methods
    public void Setup() {
        totalTime = 0;
        stateTime = 0;

        // setup all components
        for (int i = 0; i < preWaitingElements.Length; i++) {
            preWaitingElements[i].Setup();
        }
        for (int i = 0; i < playingElements.Length; i++) {
            playingElements[i].Setup();
        }
        for (int i = 0; i < postElements.Length; i++) {
            postElements[i].Setup();
        }
        for (int i = 0; i < continuousElements.Length; i++) {
            continuousElements[i].Setup();
        }
        headline.Setup();
    }
    public void DoUpdatePreWaiting(float dt) {
        DoUpdateElements(EState.PreWaiting, preWaitingElements, dt);
    }
    public void DoUpdatePlaying(float dt) {
        DoUpdateElements(EState.Playing, playingElements, dt);
    }
    public void DoUpdatePost(float dt) {
        DoUpdateElements(EState.PostPlaying, postElements, dt);
    }
    void DoUpdateElements(EState state, TextElement[] elements, float dt) {
        // Both clocks advance before any checks. On a stage change ChangeState then resets
        // stateTime to zero, so that frame's dt counts toward totalTime but not toward the new
        // stage.
        stateTime += dt;
        totalTime += dt;

        // update headline
        if (headline.IsVisible && totalTime > headline.appearDelay + headline.visibleTime) {
            headline.Hide();
        } else if (!headline.IsVisible && totalTime > headline.appearDelay && totalTime < headline.appearDelay + headline.visibleTime) {
            headline.Show();
        }

        // check state
        if (currentState != state) {
            ChangeState(state);
        }

        // continuous elements
        for (int i = 0; i < continuousElements.Length; i++) {
            TextElement e = continuousElements[i];
            if (totalTime > e.appearDelay + e.visibleTime) {
                e.Hide();
            } else if (totalTime > e.appearDelay && totalTime < e.appearDelay + e.visibleTime) {
                e.Show();
            }
        }

        // update all elements
        for (int i = 0; i < elements.Length; i++) {
            TextElement e = elements[i];
            // Hide and Show return early when there is nothing to change, so calling them every
            // frame has no further effect.
            if (stateTime > e.appearDelay + e.visibleTime) {
                e.Hide();
            } else if (stateTime > e.appearDelay && stateTime < e.appearDelay + e.visibleTime) {
                e.Show();
            }
        }
    }
    /// <summary>
    /// Any state other than PreWaiting or Playing counts as PostPlaying, so leaving the post stage
    /// hides postElements.
    /// </summary>
    void ChangeState(EState newState) {
        // hide elemnts of last state
        if (currentState == EState.PreWaiting) {
            HidePreviousElements(preWaitingElements);
        } else if (currentState == EState.Playing) {
            HidePreviousElements(playingElements);
        } else {
            HidePreviousElements(postElements);
        }

        // update state
        stateTime = 0;
        currentState = newState;
    }
    void HidePreviousElements(TextElement[] elements) {
        if (elements == null) {
            return;
        }

        // hide elements
        for (int i = 0; i < elements.Length; i++) {
            elements[i].Hide();
        }
    }
    /// <summary>
    /// Both clocks are reset but currentState is kept, so if the next run begins in a different
    /// stage, its first update goes through ChangeState.
    /// </summary>
    public void HideAllElements() {
        HidePreviousElements(preWaitingElements);
        HidePreviousElements(playingElements);
        HidePreviousElements(postElements);
        HidePreviousElements(continuousElements);
        if (headline != null)
            headline.Hide();

        totalTime = 0;
        stateTime = 0;
    }
    #endregion

    #region Enums
    enum EState {
        PreWaiting,
        Playing,
        PostPlaying
    }
    #endregion
}
