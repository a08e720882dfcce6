/*
 * Animates an objective notification panel. Show marks the panel visible and plays the first
 * active star. Update then counts visible time against duration, eases the panel toward
 * targetYPosition and fades the CanvasGroup in. When alpha first reaches 1, it starts the extra
 * modifiers and hideModifier. When hideModifier completes it calls Clear, which empties the panel
 * and resets every modifier and star. A game-time pause freezes Update and pauses the modifiers
 * and stars, and a lost game starts hideModifier at once.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIObjectiveNotification : MonoBehaviour
{
    [SerializeField, Header("Type")]
    private bool _isPointNotification;
    [SerializeField, Header("Graphics")]
    private Text    text;
    [SerializeField]
    private UIModifier  hideModifier;
    [SerializeField, Header("Visible")]
    private float       duration = 5f;

    #region Animation
    [SerializeField, Header("Animation")]
    private float       movementSpeed = 1f;
    /// <summary>
    /// Set by SetTargetPosition; Update eases anchoredPosition.y toward it.
    /// </summary>
    private float       targetYPosition;
    [SerializeField]
    private float       showSpeed = 1f;

    [SerializeField]
    private UIModifier[]    modifiers = new UIModifier[0];
    #endregion

    #region Stars
    [SerializeField, Header("Stars")]
    private UIStarActivator[]   stars;
    #endregion

    #region Particles
    [SerializeField, Header("Particles")]
    private ParticleSystem   ps;
    #endregion

    #region Audio controller

    [SerializeField, Header("Audio controller")]
    private AudioController audioController;

    #endregion

    private RectTransform rectTransform;
    private CanvasGroup group;
    private float   time;

    private bool hasPlayedParticles;

    private bool    isPaused;

    public bool IsPointNotification { get { return _isPointNotification; } }

    public bool IsVisible { get; private set; }

    #region MonoBehaviour Functions

    private void Awake()
    {
        rectTransform = GetComponent<RectTransform>();
        group = GetComponent<CanvasGroup>();
        // The panel starts fully transparent, so nothing shows until Show lets Update fade it in.
        group.alpha = 0f;
        // Needs a UIButton and a CanvasGroup on the same GameObject; a click hides the panel
        // early.
        GetComponent<UIButton>().onClicked += OnClicked;
        hideModifier.onComplete += OnHideCompleted;
    }

    private void Start()
    {
        GameTime.onPlayStateChanged += OnGameTimeStateChanged;

        MonoSingleton<Game>.Instance.onGameStateChanged += OnGameStateChanged;

        for (int i = 0; i < modifiers.Length; i++)
        {
            modifiers[i].Reset(false);
        }
    }

    private void OnDestroy()
    {
        GameTime.onPlayStateChanged -= OnGameTimeStateChanged;

        // The Game singleton may already be gone at teardown, so it is checked before
        // unsubscribing.
        if (MonoSingleton<Game>.Instance != null)
        {
            MonoSingleton<Game>.Instance.onGameStateChanged -= OnGameStateChanged;
        }
    }

    private void Update()
    {
        if (isPaused)
            return;

        if (IsVisible)
        {
            time += Time.deltaTime;
            // After more than duration seconds of unpaused visible time, Hide(false) clears
            // IsVisible, which stops the fade-in; Clear empties the panel later.
            if (time > duration)
            {
                Hide(false);
            }
        }

        Vector2 pos = rectTransform.anchoredPosition;
        float alpha = group.alpha;

        // Lerp with the factor movementSpeed * deltaTime gives an ease-out. With movementSpeed 1
        // at 60 fps, each frame covers about 1/60 of the remaining gap. Because Lerp clamps its
        // factor, a factor of 1 or more snaps straight to the target.
        pos.y = Mathf.Lerp(pos.y, targetYPosition, movementSpeed * Time.deltaTime);

        if (IsVisible)
        {
            // With showSpeed 1, the fade from 0 to 1 takes about one second. Clamp01 makes alpha
            // exactly 1, so the equality check below can succeed.
            alpha = Mathf.Clamp01(alpha + showSpeed * Time.deltaTime);
            // hasPlayedParticles makes this start happen only once per Show.
            if (!hasPlayedParticles && alpha == 1)
            {
                for (int i = 0; i < modifiers.Length; i++)
                {
                    modifiers[i].Go(false, false);
                }

                hideModifier.Go(false, false);
                hasPlayedParticles = true;
            }
        }
        
        group.alpha = alpha;
        rectTransform.anchoredPosition = pos;
    }

    #endregion

    #region Public Functions
    
    public void Set(Data.Objective objective, bool isQuest)
    {
        // The description uses objective.Value. The canvas is then forced onto the UI sorting
        // layer at order 199, so it draws above canvases with lower orders on that layer.
        text.text = objective.GetDescription(objective.Value);

        Canvas canvas = GetComponent<Canvas>();
        canvas.overrideSorting = true;
        canvas.sortingLayerName = "UI";
        canvas.sortingOrder = 199;
    }

    public void Show()
    {
        hasPlayedParticles = false;
        IsVisible = true;
        time = 0f;

        // Only the first star whose component is active and enabled is shown; SetStarCount is what
        // activates a star's GameObject.
        for (int i = 0; i < stars.Length; i++)
        {
            if (stars[i].isActiveAndEnabled)
            {
                stars[i].Show();
                break;
            }
        }
        
        if (audioController != null)
        {
            audioController.Play(EAudioClip.UI_Requirement_Complete);
        }
    }

    public void Hide(bool immediate)
    {
        IsVisible = false;
        if (immediate)
        {
            Clear();
        }
    }

    #endregion
    #region Private Functions
    
    private void OnGameTimeStateChanged(EPlayState state)
    {
       // Any play state other than Playing counts as paused.
       isPaused = state != EPlayState.Playing;

        for (int i = 0; i < modifiers.Length; i++)
        {
            modifiers[i].SetPauseState(isPaused);
        }

        for (int i = 0; i < stars.Length; i++)
        {
            stars[i].SetPauseState(isPaused);
        }

        hideModifier.SetPauseState(isPaused);

        if (ps != null)
        {
            ps.playbackSpeed = GameTime.TimeScale;
        }
    }

    private void OnGameStateChanged(Game.EState previous, Game.EState state)
    {
        if (state == Game.EState.Lost)
        {
            hideModifier.Go(0, false, false);
        }
    }

    public void SetTargetPosition(float y, bool isForced)
    {
        targetYPosition = y;

        if (rectTransform == null)
        {
            rectTransform = GetComponent<RectTransform>();
        }

        // isForced jumps straight to x 0 and the given y; otherwise Update eases the panel there.
        if (isForced)
        {
            rectTransform.anchoredPosition = new Vector2(0, y);
        }
    }

    private void OnClicked(object[] objs)
    {
        Hide(false);
    }

    private void OnStarModifierStarted(UIModifier modifier)
    {
        if (ps != null)
        {
            ps.Play();
        }
    }

    private void OnHideCompleted(UIModifier modifier)
    {
        Clear();
    }

    #endregion
    #region Public Functions

    public void Clear()
    {
        IsVisible = false;
        hasPlayedParticles = false;
        time = 0f;

        if (group == null)
        {
            group = GetComponent<CanvasGroup>();
        }
        group.alpha = 0f;

        text.text = "Description";

        if (ps != null)
        {
            ps.Stop();
            ps.Clear();
        }

        for (int i = 0; i < modifiers.Length; i++)
        {
            modifiers[i].Reset(false);
        }

        for (int i = 0; i < stars.Length; i++)
        {
            stars[i].Reset();
        }

        hideModifier.Reset(false);
    }


    /// <summary>
    /// starCount indexes stars directly, so it must be below stars.Length. The first modifier of
    /// that star gets a start listener that plays the particles.
    /// </summary>
    public void SetStarCount(int starCount)
    {
        stars[starCount].gameObject.SetActive(true);
        UIStarActivator star = stars[starCount].GetComponent<UIStarActivator>();
        UIModifier modifier = star.GetModifier();

        if (modifier != null)
        {
            modifier.onStarted += OnStarModifierStarted;
        }
    }

    #endregion
}
