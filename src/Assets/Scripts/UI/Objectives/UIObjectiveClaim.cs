/*
 * Drives a claim button with a reward chest for one objective through three states: locked,
 * unlocked (claimable) and collected. Setup chooses the state from the objective's flags. SetState
 * either applies a state at once or starts DoAnimation, which waits while paused, updates the
 * button text and colours, and plays the axe, chest-scale and greyscale modifiers. Clicking the
 * button or calling Claim only raises onClaimed with this component and its objective; this class
 * does not change its own state on a click.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using System;

public class UIObjectiveClaim : MonoBehaviour
{
    [SerializeField, Header("Background")]
    private Image[] background;
    [SerializeField, Header("Button")]
    private UIButtonBehaviour   button;
    [SerializeField] private Text    buttonText;
    [SerializeField]
    private Shadow buttonShadow;

    #region Localization Strings

    [SerializeField, Header("Localized Texts"), PALocalization]
    private string claimText;
    [SerializeField, PALocalization]
    private string claimedText;
    [SerializeField, PALocalization]
    private string lockedText;
    #endregion

    [SerializeField, Header("Text Colors")]
    private Color textColorLocked = Color.white;
    [SerializeField]
    private Color shadowColorLocked = Color.white;
    [SerializeField]
    private Color textColorUnlocked = Color.white;
    [SerializeField]
    private Color shadowColorUnlocked = Color.white;

    #region Lockable Functions

    [SerializeField, Header("Lockable")]
    private GameObject lockedObj;
    [SerializeField]
    private GameObject unlockedObj;
    [SerializeField]
    private UILockable lockable;
    #endregion

    #region Chest Functions

    [SerializeField, Header("Chest")]
    private UIChest chest;
    [SerializeField]
    private UIScaleModifier chestScale;
    #endregion

    #region Animation Objects

    [SerializeField, Header("Animation")]
    private GameObject axeIcon;
    private UIModifier[] axeAnimationModifiers;

    [SerializeField]
    private UIScaleModifier animationRootScale;

    /// <summary>
    /// One modifier per background image, each pointed at that image's copied material in Awake.
    /// </summary>
    private UIMaterialPropertyModifier[] animationGrayscale;

    #endregion

    private UIObjectiveClaim.EState _currentState;

    private bool                isPaused;

    public EState CurrentState { get { return _currentState; } }

    public bool IsAnimating { get; private set; }
    
    private Material material;

    private Data.Objective objective;
    public Action<UIObjectiveClaim, Data.Objective>  onClaimed;

    #region MonoBehaviour Functions
    
    private void Awake()
    {
        // animationGrayscale[i] belongs to background[i], so each background needs a
        // UIMaterialPropertyModifier on the same GameObject.
        animationGrayscale = new UIMaterialPropertyModifier[background.Length];
        axeAnimationModifiers = axeIcon.GetComponentsInChildren<UIModifier>();
        
        for(int i = 0; i < background.Length; i++) {
            // Each background gets its own material copy, so the greyscale animation does not
            // reach other users of the shared material asset.
            material = new Material(background[i].material);
            background[i].material = material;
            animationGrayscale[i] = background[i].GetComponent<UIMaterialPropertyModifier>();
            animationGrayscale[i].material = material;
           }

        button.onClicked += OnButtonClicked;
    }

    private void OnDestroy()
    {
        for(int i = 0; i < animationGrayscale.Length; i++) {
            // The modifiers drop their material reference before the material is destroyed.
            animationGrayscale[i].material = null;
           }

       if(material!=null)
            Destroy(material);
    }

    #endregion
    
    #region Public Functions

    public void Setup(Data.Objective objective)
    {
        this.objective = objective;

        chest.Setup(objective.SoftReward, objective.HardReward, objective.EnergyReward, objective.ConsumableId, objective.ConsumableReward, objective.ConsumableName);
        chest.SetVisibility(false);

        // Collected takes priority over everything else. A fulfilled objective is claimable only
        // when it is also unlocked, and any other combination, such as fulfilled but locked, shows
        // Locked.
        if (objective.IsCollected)
        {
            SetState(EState.Collected, true);
            chest.Open(true);
        }
        else if (objective.IsFulfilled() && objective.IsUnlocked)
        {
            // SetClaimable sets the Unlocked text and colours at once but still runs DoAnimation,
            // so the unlock animation plays when the row is set up.
            SetClaimable(EState.Unlocked);
        }
        else
        {
            SetState(EState.Locked, true);
        }

        if (lockedObj != null)
        {
            lockedObj.SetActive(!objective.IsUnlocked);
        }

        if (unlockedObj != null)
        {
            unlockedObj.SetActive(objective.IsUnlocked);
        }

        if (lockable != null)
        {
            // The lock overlay follows fulfilment, not the unlock state, so a fulfilled but locked
            // objective shows lockedObj without the lock.
            lockable.SetLock(!objective.IsFulfilled());
        }
    }

    public void SetState(EState state, bool isImmediate = false)
    {
        _currentState = state;
        // The button stays disabled during an animated change; DoAnimation enables it again only
        // for Unlocked.
        button.interactable = false;

        // Stopping any running animation first lets a new state cut off the previous one instead
        // of both driving the same modifiers.
        StopAllCoroutines();

        if (!isImmediate)
        {
            StartCoroutine(DoAnimation());
        }
        else
        {
            button.interactable = _currentState == EState.Unlocked;
            string text = string.Empty;
            string key = string.Empty;
            
            if (state == EState.Unlocked)
            {
                key = claimText;
            }
            else if(state == EState.Collected)
            {
                key = claimedText;
            }
            else
            {
                key = lockedText;
            }

            // A key with no localization entry is shown as it is.
            if (!Localization.TryGet(key, out text))
            {
                text = key;
            }
            buttonText.text = text;
            buttonText.color = GetTextColor(_currentState);
            buttonShadow.effectColor = GetShadowColor(_currentState);

            // Every Go call on this immediate path passes true as its second argument, while
            // DoAnimation passes false. Collected plays the axes here, and the other states reset
            // them.
            for (int i = 0; i < axeAnimationModifiers.Length; i++)
            {
                if(_currentState == EState.Collected)
                {
                    axeAnimationModifiers[i].Go(false, true);
                }
                else 
                {
                    axeAnimationModifiers[i].Reset(false);
                }
            }

            if(animationRootScale!=null)
                animationRootScale.Reset(false);

            chestScale.Reset(false);

            if (_currentState == EState.Collected)
            {
                chest.SetVisibility(true);
                chestScale.Go(false, true);
            }

            for (int i = 0; i < animationGrayscale.Length; i++)
            {
                // We want strict inverse because the greyscale graphics are overlaid over graphics 
                // that we are trying to hide for the locked state.
                animationGrayscale[i].Go(state != EState.Unlocked, true);
            }
        }
    }

    /// <summary>
    /// Locked and Collected share the locked colours and only Unlocked gets its own; GetShadowColor
    /// follows the same rule.
    /// </summary>
    private Color GetTextColor(EState state)
    {
        if (state == EState.Unlocked)
            return textColorUnlocked;

        return textColorLocked;
    }

    private Color GetShadowColor(EState state)
    {
        if (state == EState.Unlocked)
            return shadowColorUnlocked;

        return shadowColorLocked;
    }

    /// <summary>
    /// Behaves like a button click: it raises onClaimed whatever the current state or the button's
    /// interactable flag.
    /// </summary>
    public void Claim()
    {
        OnButtonClicked(null);
    }

    /// <summary>
    /// Pausing only holds back the start of DoAnimation; modifiers that are already running are not
    /// paused here.
    /// </summary>
    public void SetPaused(bool isPaused)
    {
        this.isPaused = isPaused;
    }

    #endregion

    #region Private Functions

    private IEnumerator DoAnimation()
    {
        // IsAnimating stays true from the first frame, including any paused wait, until the chest
        // scale modifier has finished.
        IsAnimating = true;
        
        // Ensure that we do not start if we are in the pause state.
        while (isPaused)
            yield return null;

        string text = string.Empty;
        string key = string.Empty;

        if (_currentState == EState.Unlocked)
        {
            key = claimText;
        }
        else if (_currentState == EState.Collected)
        {
            key = claimedText;
        }
        else
        {
            key = lockedText;
        }
        
        if (!Localization.TryGet(key, out text))
        {
            text = key;
        }
        buttonText.text = text;
        buttonText.color = GetTextColor(_currentState);
        buttonShadow.effectColor = GetShadowColor(_currentState);
        button.interactable = _currentState == EState.Unlocked;

        // This branch runs for Collected or Locked while the chest object is active: the axes play
        // and the chest opens through its own method.
        if (CurrentState != EState.Unlocked && chest.gameObject.activeSelf)
        {
            for (int i = 0; i < axeAnimationModifiers.Length; i++)
            {
                axeAnimationModifiers[i].Go(false, true);
            }
            chest.Open(false);
                // we cant use normal animation modifiers to close the chest in this state.
        }

        // Only the Unlocked path starts the chest scale here. For the other states the wait below
        // ends on its first check unless chestScale was already animating.
        if (CurrentState == EState.Unlocked)
        {
            if(animationRootScale!=null)
                animationRootScale.Go(false, false);

            for (int i = 0; i < axeAnimationModifiers.Length; i++)
            {
                axeAnimationModifiers[i].Go(false, false);
            }

            chestScale.Go(false, false);
            
            for (int i = 0; i < animationGrayscale.Length; i++)
            {
                animationGrayscale[i].Go(true, false);
            }

            chest.SetVisibility(true);
        }

        while (chestScale.IsAnimating)
        {
            yield return null;
        }

        IsAnimating = false;
    }

    private void SetClaimable(EState state)
    {
        _currentState = state;
        // Unlike the animated path of SetState, this sets text, colours and interactable at once
        // and resets the axes and scales, so DoAnimation replays them from their start.
        button.interactable = _currentState == EState.Unlocked;
        string text = string.Empty;
        string key = string.Empty;

        if (state == EState.Unlocked)
        {
            key = claimText;
        }
        else if (state == EState.Collected)
        {
            key = claimedText;
        }
        else
        {
            key = lockedText;
        }

        if (!Localization.TryGet(key, out text))
        {
            text = key;
        }

        buttonText.text = text;
        buttonText.color = GetTextColor(_currentState);
        buttonShadow.effectColor = GetShadowColor(_currentState);

        for (int i = 0; i < axeAnimationModifiers.Length; i++)
        {
            axeAnimationModifiers[i].Reset(false);
        }

        if(animationRootScale!=null)
            animationRootScale.Reset(false);
        
        if(chestScale!=null)
            chestScale.Reset(false);

        StartCoroutine(DoAnimation());
    }

    /// <summary>
    /// objs is not read; Claim passes null.
    /// </summary>
    private void OnButtonClicked(object[] objs)
    {
        if (onClaimed != null)
        {
            onClaimed(this, objective);
        }
    }

    #endregion
    
    #region Public Functions

    /// <summary>
    /// Stops any animation in progress and hides the chest, leaving the button's state and text as
    /// they are.
    /// </summary>
    public void Clear()
    {
        StopAllCoroutines();
        chest.SetVisibility(false);
    }

    public void SetVisibility(bool visible)
    {
        gameObject.SetActive(visible);
        chest.SetVisibility(visible);
    }

    #endregion

    /// <summary>
    /// Stored as a byte; Setup maps the objective's flags onto these three values.
    /// </summary>
    public enum EState : byte
    {
        Locked = 0,
        Unlocked = 1,
        Collected = 2
    }
}
