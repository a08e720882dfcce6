/*
 * A modal "please wait" form in one of two layouts: a plain message, or a message with a fill-bar
 * progress indicator. Show and ShowKey pick the layout, set the text, enable or disable the back
 * button, reset progress to zero and make the form visible. SetType must run before SetText,
 * because the stored type decides which text field receives the message. The back button closes
 * the form.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIFormPleaseWait : UIForm {
  #region Enum
  /// <summary>
  /// Byte-backed layout selector; each value matches one content object in the inspector.
  /// </summary>
  public enum EType : byte {
    TextOnly = 0,
    Progress = 1
  }
  #endregion

  #region Inspector
  [SerializeField]
  [Header("Content - Text only")]
  private GameObject contentTextOnlyObj;
  [SerializeField]
  private Text contentTextOnly;

  [Header("Content - Progress")]
  [SerializeField]
  private GameObject contentProgressObj;
  [SerializeField]
  private Text contentProgressText;
  [SerializeField]
  private Image contentProgressImage;

  [Header("Button")]
  [SerializeField]
  private UIButton button;
  [SerializeField]
  private UIModifier buttonModifier;
  #endregion

  #region Private variables
  private EType type;
  #endregion

  #region Monobehaviour functions
  protected override void Awake() {
    base.Awake();
    button.onClicked += OnBackButtonClicked;
  }
  #endregion

  #region Observers
  /// <summary>
  /// Uses the params signature required by the button's onClicked event; the arguments are ignored.
  /// </summary>
  private void OnBackButtonClicked(params object[] objs) {
    Close();
  }
  #endregion

  #region Setup
  public void SetType(EType type) {
    this.type = type;
    contentTextOnlyObj.SetActive(type == EType.TextOnly);
    contentProgressObj.SetActive(type == EType.Progress);
  }
  public void SetTextKey(string key) {
    string text = string.Empty;
    // If the key has no translation, the key itself is shown, so a missing entry stays visible
    // instead of blank.
    if (!Localization.TryGet(key, out text)) {
      text = key;
    }
    SetText(text);
  }
  public void SetText(string text) {
    // Any type other than TextOnly writes to the progress text.
    if (type == EType.TextOnly) {
      contentTextOnly.text = text;
    } else {
      contentProgressText.text = text;
    }
  }
  public void SetProgress(float normalizedValue) {
    // Out-of-range input is clamped, so 1.4 fills fully and -0.2 empties the bar.
    normalizedValue = Mathf.Clamp01(normalizedValue);
    // The image is optional; without it, progress calls do nothing.
    if (contentProgressImage != null) {
      contentProgressImage.fillAmount = normalizedValue;
    }
  }
  public void SetBackButton(bool enable) {
    if (enable) {
      // Enabling plays the button modifier forward; disabling resets it. Interactability is set
      // separately, so a hidden button also cannot be clicked.
      buttonModifier.Go(false);
    } else {
      buttonModifier.Reset();
    }
    button.interactable = enable;
  }
  #endregion

  #region Helper functions
  /// <summary>
  /// Shows the UI
  /// </summary>
  public void Show(string text, bool showBackbutton, bool showProgress) {
    SetType(showProgress ? EType.Progress : EType.TextOnly);
    SetText(text);
    SetBackButton(showBackbutton);
    SetProgress(0);

    // Only switches visibility when hidden, so calling Show again on an open form just updates its
    // content.
    if (!IsVisible) {
      SetVisibility(true);
    }
  }
  /// <summary>
  /// Shows the UI with a localization key startup.
  /// </summary>
  public void ShowKey (string textKey, bool showBackbutton = true, bool showProgress = false) {
    // Same sequence as Show, except the text is a localization key resolved through SetTextKey.
    SetType(showProgress ? EType.Progress : EType.TextOnly);
    SetTextKey(textKey);
    SetBackButton(showBackbutton);
    SetProgress(0);

    if (!IsVisible) {
      SetVisibility(true);
    }
  }
  #endregion
}
