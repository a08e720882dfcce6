/*
 * Drives the tutorial overlay: top and bottom bars that slide in and out along an animation curve,
 * a timed narrator, and a continue button that fades in after a delay. Update animates both bars
 * and hides the form once both are fully retracted. It then either counts down the narrator or,
 * when no narrator is showing, counts down to enabling input and fades the continue button. Clear
 * restores the initial timers and must run before a step for the button delay to apply. Tutorial
 * texts are found among the children once, and GetText shows only the one with the requested id.
 */
using UnityEngine;

/// <summary>
/// UI class that belongs to tutorial's Tutorial Canvas.
/// Contains multiple UI elements that all can be disabled according to tutorial progress.
/// </summary>
public class UIFormTutorial : UIForm {
  #region Inspector
  [Header("Bars")]
  [SerializeField]
  private RectTransform topBarTransform;
  [SerializeField]
  private RectTransform bottomBarTransform;

  [Header("Button")]
  [SerializeField]
  private UIButtonBehaviour continueButton;
  [SerializeField]
  private UIContinueText continueText;
  [SerializeField]
  private CanvasGroup continueGroup;

  [Header("Narrator")]
  [SerializeField]
  private UIFormNarrator narrator;
  [SerializeField]
  [PALocalization]
  private string defaultText;

  [SerializeField]
  private AnimationCurve barAnimationCurve = new AnimationCurve();
  [SerializeField]
  private float barAppearSpeed = 2;
  [SerializeField]
  private float continueAlphaSpeed = 1;
  [SerializeField]
  private float continueButtonShowTime = 5;
  [SerializeField]
  private float narratorDuration = 1;
  [SerializeField]
  private float _narratorDelay = 0.5f;

  #endregion

  #region Private variables
  /// <summary>
  /// Counts down while the narrator shows; restored to narratorDuration by Clear and Awake.
  /// </summary>
  private float narratorDurationLeft = 1;
  private bool isTopBarVisible = false;
  private bool isBottomBarVisible = false;
  private float topBarTime = 0;
  private float bottomBarTime = 0;
  private bool buttonFadeUp = false;

  /// <summary>
  /// Starts at 0, so before any Clear the button delay expires on the first frame that runs it.
  /// </summary>
  private float buttonShowTime = 0;
  private bool buttonShow = true;
  private TutorialText[] tutorialTexts;
  private int lastTutorialTextId = -1;
  #endregion

  #region Public variables
  public float NarratorDelay {
    get { return _narratorDelay; }
  }
  public bool NarratorVisible {
    get; private set;
  }
  #endregion


  #region Monobehaviour functions
  protected override void Awake() {
    base.Awake();

    // Bars start at their curve(0) offset, which keeps them hidden if the curve starts at 0.
    topBarTransform.anchoredPosition = new Vector3(0, topBarTransform.sizeDelta.y * barAnimationCurve.Evaluate(0));
    bottomBarTransform.anchoredPosition = new Vector3(0, -bottomBarTransform.sizeDelta.y * barAnimationCurve.Evaluate(bottomBarTime));

    continueGroup.alpha = 0;
    Canvas canvas = GetComponentInParent<Canvas>();
    // Makes the canvas render through the tutorial controller's camera.
    canvas.worldCamera = MonoSingleton<TutorialController>.Instance.TutorialCamera;

    continueButton.onClicked += OnContinueButtonClicked;

    tutorialTexts = GetComponentsInChildren<TutorialText>();
    for (int i = 0; i < tutorialTexts.Length; i++) {
      tutorialTexts[i].Setup();
    }

    narratorDurationLeft = narratorDuration;
  }
  void Update() {
    // Top
    if (isTopBarVisible) {
      // Bar time moves between 0 and 1 at barAppearSpeed per second, e.g. a speed of 2 takes 0.5 s
      // for a full slide.
      topBarTime = Mathf.Clamp01(topBarTime + Time.deltaTime * barAppearSpeed);
    } else {
      topBarTime = Mathf.Clamp01(topBarTime - Time.deltaTime * barAppearSpeed);
    }
    float value = barAnimationCurve.Evaluate(topBarTime);
    // The top bar moves up by its own height times the curve value; the bottom bar moves down by
    // the same rule.
    float position = topBarTransform.sizeDelta.y * value;
    topBarTransform.anchoredPosition = new Vector3(0, position);

    // Bottom
    if (isBottomBarVisible) {
      bottomBarTime = Mathf.Clamp01(bottomBarTime + Time.deltaTime * barAppearSpeed);
    } else {
      bottomBarTime = Mathf.Clamp01(bottomBarTime - Time.deltaTime * barAppearSpeed);
    }
    value = barAnimationCurve.Evaluate(bottomBarTime);
    position = -bottomBarTransform.sizeDelta.y * value;
    bottomBarTransform.anchoredPosition = new Vector3(0, position);

    // Check visibility
    if (!isTopBarVisible && !isBottomBarVisible && topBarTime == 0 && bottomBarTime == 0) {
      SetVisibility(false);
    }

    // Wait for narrator
    if (NarratorVisible) {
      narratorDurationLeft -= Time.deltaTime;
      // The narrator phase ends when time runs out or the narrator closes itself, but only running
      // out of time hides it here.
      NarratorVisible = narratorDurationLeft > 0 && narrator.IsVisible;
      if (narrator != null) {
        if (narratorDurationLeft <= 0) {
          narrator.Hide();
          NarratorVisible = false;
        }
      }
    } else {
      // Update text
      if (buttonShow) {
        buttonShowTime -= Time.deltaTime;
        // When the delay expires, input is enabled and the button snaps to full alpha; this
        // happens once until SetButtonShow or Clear re-arms it.
        if (buttonShowTime < 0) {
          SetInputEnabled(true);
          continueGroup.alpha = 1;
          buttonShow = false;
        }
      }
      // Afterwards the alpha eases toward 1 or 0 according to buttonFadeUp, which SetInputEnabled
      // sets.
      if (buttonFadeUp) {
        continueGroup.alpha = Mathf.Clamp01(continueGroup.alpha + Time.deltaTime * continueAlphaSpeed);
      } else {
        continueGroup.alpha = Mathf.Clamp01(continueGroup.alpha - Time.deltaTime * continueAlphaSpeed);
      }
      continueText.DoUpdate(continueGroup.alpha);
    }
  }
  #endregion

  #region Overrides
  /// <summary>
  /// Only enabled is passed on to the base. The extra flag cancels the pending delayed button
  /// reveal.
  /// </summary>
  public override void SetInputEnabled(bool enabled, bool disableButtonFade = false) {
    base.SetInputEnabled(enabled);
    if (disableButtonFade) {
      SetButtonShow(false);
    }
    buttonFadeUp = enabled;
  }
  #endregion

  #region Public functions
  public void SetButtonShow(bool value) {
    buttonShow = value;
  }
  #endregion


  #region Button fade functions
  private void OnContinueButtonClicked(params object[] objs) {
    // A running cutscene takes priority; otherwise the tutorial closes only when input is enabled.
    if (MonoSingleton<CutsceneController>.Instance.Current != null) {
      MonoSingleton<CutsceneController>.Instance.EndCutscene();
    } else if (IsInputEnabled) {
      MonoSingleton<TutorialController>.Instance.Hide();
    }
  }

  public void SetBarVisibility(bool bottomVisible, bool topVisible) {
    isBottomBarVisible = bottomVisible;
    isTopBarVisible = topVisible;
    // Only shows the form; hiding is left to Update once both bars finish retracting.
    if (bottomVisible || topVisible) {
      SetVisibility(true);  
    }
  }
  public void HideBarVisibility() {
    SetVisibility(false);
  }
  public void HideContinueButton(bool hide) {
    continueButton.gameObject.SetActive(!hide);
    // Re-showing starts the button transparent, so it fades in instead of popping.
    if (hide == false) {
      continueGroup.alpha = 0;
    }
  }
  #endregion


  #region Other functions
  /// <summary>
  /// Activates only the text whose Id matches and deactivates every other. The id is remembered for
  /// ShowNarrator only when a match is found.
  /// </summary>
  public TutorialText GetText(int id) {
    int activeText = -1;
    for (int i = 0; i < tutorialTexts.Length; i++) {
      TutorialText text = tutorialTexts[i];
      bool active = text.Id == id;
      text.gameObject.SetActive(active);
      if (active) {
        activeText = i;
      }
    }
    if (activeText < 0) {
      return null;
    }
    lastTutorialTextId = id;
    return tutorialTexts[activeText];
  }

  public void ShowNarrator() {
    // If no text matches lastTutorialTextId (initially -1), every text is deactivated and the
    // default narrator line is used.
    TutorialText text = GetText(lastTutorialTextId);
    string narratorText = string.Empty;
    // Falls back to the raw defaultText key when it has no translation.
    if (!Localization.TryGet(defaultText, out narratorText)) {
      narratorText = defaultText;
    }

    if (text == null) {
      narrator.Show(ENarrator.Neutral, narratorText);
    } else {
      if (!string.IsNullOrEmpty(text.NarratorText)) {
        // A text's own narrator key replaces the default line.
        Localization.TryGet(text.NarratorText, out narratorText);
      }
      narrator.Show(ENarrator.Neutral, narratorText);
    }
    NarratorVisible = true;
  }

  public void Clear() {
    buttonFadeUp = false;
    continueGroup.alpha = 0;
    topBarTime = 0;
    bottomBarTime = 0;
    isBottomBarVisible = false;
    isTopBarVisible = false;
    // Re-arms the delay so the continue button appears continueButtonShowTime seconds after the
    // next step starts.
    buttonShowTime = continueButtonShowTime;
    buttonShow = true;
    narratorDurationLeft = narratorDuration;
    NarratorVisible = false;
    SetVisibility(false);
  }
  #endregion
}
