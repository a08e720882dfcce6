/*
 * Runs the countdown shown before play resumes. Becoming visible resets the timer, restores the
 * overlay's starting alpha, restarts the pop animation and plays a sound. Each frame the remaining
 * time is rounded to a whole number for the label and the overlay is faded. Once time drops below
 * zero, the level is set to playing and the form hides itself. A restart of the level, or from a
 * wave, hides the form, and a language change refreshes the text shown at zero.
 */
#region Using Directives

using UnityEngine;
using UnityEngine.UI;

#endregion

/// <summary>
/// The class controlling the countdown in the begining of levels.
/// </summary>
public class UIFormCountdown : UIForm
{
    #region Settings

    [Header("Time")]
    [SerializeField]
    private float seconds = 3.0f;
    [SerializeField]
    private float speed = 1.0f;

    [SerializeField]
    [Header("Text")]
    private bool useCustomZeroText;
    [PALocalization][SerializeField]
    private string customZeroTextKey = "LABEL_GO";

    [Header("Overlay")]
    [SerializeField]
    private Image overlay;
    /// <summary>
    /// Overlay alpha captured from the image in Awake and restored each time the form is shown.
    /// </summary>
    private float originalAlpha = 0.5f;

    [Header("Audio")]
    [SerializeField]
    private EAudioClip countDownClip;

    #endregion
    #region Editor Properties

    [SerializeField]
    private Text label;
    [SerializeField]
    private UIModifier modifier;
    
    #endregion
    #region Variables

    private float time = 0.0f;
    private int currentValue = 0;
    /// <summary>
    /// Used only when useCustomZeroText is set; replaced on each language update by the localized
    /// text of customZeroTextKey.
    /// </summary>
    private string customZeroText = "GO!";

    #endregion
    #region Monobehaviour Functions

    /// <summary>
    /// Awake this instance.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

        time = seconds;
        currentValue = Mathf.RoundToInt(seconds);
        originalAlpha = overlay.color.a;
    }

    /// <summary>
    /// Start this instance.
    /// </summary>
    protected override void Start()
    {
        base.Start();

        LevelController.Instance.onLevelRestarted += OnLevelRestarted;
        LevelController.Instance.onLevelRestartedFrom += OnLevelRestartedFrom;
        Localization.AddListener(OnLanguageUpdated);
    }

    /// <summary>
    /// Raises the destroy event.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();

        if (LevelController.Instance != null)
        {
            LevelController.Instance.onLevelRestarted -= OnLevelRestarted;
            LevelController.Instance.onLevelRestartedFrom -= OnLevelRestartedFrom;
        }

        Localization.RemoveListener(OnLanguageUpdated);
    }

    /// <summary>
    /// Update this instance.
    /// </summary>
    private void Update()
    {
        // Counts down with Time.deltaTime only, without applying GameTime.TimeScale.
        time -= Time.deltaTime;

        // With seconds 3 and speed 1, Mathf.RoundToInt shows 2 while time is about 1.5 to 2.5, and
        // the label switches to 1 once time drops below 1.5.
        int value = Mathf.RoundToInt(time * speed);

        if (value != currentValue)
        {
            currentValue = value;
            label.text = useCustomZeroText && currentValue == 0 ? customZeroText : currentValue.ToString();
            
            modifier.Reset(false);
            modifier.Go(false, false);
        }

        Color color = overlay.color;
        // The current alpha is multiplied by the fraction of time left, so the reduction compounds
        // frame by frame and falls faster than a linear fade.
        float alpha = color.a * time / seconds;

        overlay.color = new Color(color.r, color.g, color.b, alpha);

        if (time < 0.0f)
        {
            LevelController.Instance.SetPlayState(EPlayState.Playing);
            SetVisibility(false);
        }
    }

    #endregion
    #region Private Functions

    private void OnLevelRestarted()
    {
        SetVisibility(false);
    }

    private void OnLevelRestartedFrom(int waveIndex)
    {
        SetVisibility(false);
    }

    private void OnLanguageUpdated()
    {
        // A missing translation falls back to the key itself.
        if (!Localization.TryGet(customZeroTextKey, out customZeroText))
        {
            customZeroText = customZeroTextKey;
        }
    }

    /// <summary>
    /// Sets the visibility.
    /// </summary>
    /// <param name="visible">If set to <c>true</c> visible.</param>
    /// <param name="immediately">If set to <c>true</c> immediately.</param>
    public override void SetVisibility(bool visible, 
                                       bool immediately = false)
    {
        base.SetVisibility(visible, immediately);
        
        if (visible)
        {
            // Both values are reset together so that, with a speed of 1, the first frame after
            // showing does not count as a change of the label.
            time = seconds;
            currentValue = Mathf.RoundToInt(seconds);
            
            Color color = overlay.color;
            overlay.color = new Color(color.r, color.g, color.b, originalAlpha);
            
            modifier.Reset(false);
            modifier.Go(false, false);

            UIAudioController.Instance.PlaySfx(countDownClip);
        }
    }
    
    #endregion
}
