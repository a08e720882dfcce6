/*
 * Runs a hanging sign that announces one objective when it becomes fulfilled. Setup picks one axe
 * decoration by index and listens to the objective's changes. When the objective turns fulfilled
 * but not yet collected, Show drops the sign in with the rotation modifier and OnShowFinished then
 * plays the axe modifiers. When the third axe modifier completes, the sign shakes and the
 * particles play. The owner ticks DoUpdate each frame and polls IsReadyToHide before calling Hide,
 * and Reset returns every flag and modifier to the parked state.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class UIObjective : MonoBehaviour
{
    [SerializeField]
    private Text objectiveText;
    [SerializeField]
    private Vector2 disablePosition;

    #region Axe Decoration
    [SerializeField, Header("Decoration")]
    private Transform axesRootObject;
    [SerializeField]
    private Image axeMask;
    private Transform axeDecoration;
    /// <summary>
    /// Starts empty, so Reset and PlayDecoration do nothing harmful before Setup has run.
    /// </summary>
    private UIModifier[] axeModifiers = new UIModifier[0];
    #endregion

    #region Sign Animation

    [SerializeField, Header("Sign animation")]
    private UIModifier signRotationModifier;
    [SerializeField]
    private float delayAfterShow;

    [SerializeField]
    private UIModifier signShakeModifier;
    [SerializeField]
    private ParticleSystem particles;

    private float currentDelay;
    private bool isDown = false;

    private bool decorationFinished = false;

    private bool    isHiding;
    private bool    isVisible;
    public bool IsVisible { get { return isVisible;} }

    #endregion

    [SerializeField, Header("Audio")]
    private EAudioClip audioClip;

    public Action   onShow;

    #region Public Functions

    /// <summary>
    /// True only once the sign has landed, the decoration has finished, and delayAfterShow seconds
    /// have then counted down in DoUpdate.
    /// </summary>
    public bool IsReadyToHide
    {
        get
        {
            return isVisible && isDown && currentDelay <= 0 && decorationFinished;
        }
    }

    public void Setup(int index, Data.Objective o)
    {
        gameObject.SetActive(true);
        transform.localPosition = disablePosition;
        transform.localScale = Vector2.one;

        // Only the child at index stays active, so index must be below the number of children
        // under axesRootObject.
        for (int i = 0; i < axesRootObject.childCount; i++)
        {
            axesRootObject.GetChild(i).gameObject.SetActive(i == index);
        }

        axeMask.enabled = false;
        axeDecoration = axesRootObject.GetChild(index);
        axeModifiers = axeDecoration.GetComponentsInChildren<UIModifier>();
        // Element 2 is the modifier whose completion marks the decoration as finished, so each
        // decoration needs at least three UIModifier components in its hierarchy.
        axeModifiers[2].onComplete += OnDecorationComplete;
        for(int mod = 0; mod < axeModifiers.Length; mod++) { axeModifiers[mod].Reset(false); }

        objectiveText.text = o.GetDescription(true);

        o.onValueChanged += OnObjectiveValueChanged;
    }

    public void DoUpdate(float deltaTime)
    {
        if (!isVisible)
            return;

        // The delay counts down only after both the landing and the decoration have finished, so
        // it is measured from the end of the decoration.
        if (isDown)
        {
            if (decorationFinished)
            {
                if (currentDelay > 0)
                    currentDelay -= deltaTime;
            }
        }
    }

    #endregion

    #region Private Functions

    private void OnDecorationComplete(UIModifier modifier)
    {
        decorationFinished = true;
        signShakeModifier.Go(false, false);
        particles.Play();
        axeMask.enabled = true;
    }

    private void PlayDecoration()
    
    {
        for (int i = 0; i < axeModifiers.Length; i++)
        {
            axeModifiers[i].Reset(false);
            axeModifiers[i].Go(false, false);
        }
    }

    private void OnObjectiveValueChanged(Data.Objective o)
    {
        // Objectives that are already collected or still unfulfilled do not trigger the sign, and
        // Show itself ignores repeat calls while the sign is visible.
        if (o.IsCollected || !o.IsFulfilled())
            return;

        Show();
    }

    public void Show()
    {
        if (isVisible)
            return;

        if (onShow != null)
            onShow();

        gameObject.SetActive(true);

        isVisible = true;
        transform.localPosition = Vector2.zero;
        
        // OnShowFinished removes this handler, so it reacts to a single completion only.
        signRotationModifier.onComplete += OnShowFinished;
        signRotationModifier.Go(0f, false, false);

        currentDelay = delayAfterShow;

        if (MonoSingleton<UIAudioController>.Instance != null)
        {
            MonoSingleton<UIAudioController>.Instance.PlaySfx(audioClip);
        }
    }

    /// <summary>
    /// The delay goes to the rotation modifier. isHiding blocks further calls once a hide has
    /// started.
    /// </summary>
    public void Hide(float delay = 0f)
    {
        if (!isVisible || isHiding)
            return;

        isHiding = true;
        
        signRotationModifier.onComplete += OnHideFinished;
        signRotationModifier.Go(delay, true, false);
    }

    public void OnShowFinished(UIModifier modifier)
    {
        modifier.onComplete -= OnShowFinished;
        modifier.Reset(false);

        isDown = true;

        PlayDecoration();
    }

    public void OnHideFinished(UIModifier modifier)
    {
        modifier.onComplete -= OnHideFinished;

        isVisible = false;
        transform.localPosition = disablePosition;
    }

    public void Reset()
    {
        isVisible = false;
        isHiding = false;
        isDown = false;
        decorationFinished = false;
        axeMask.enabled = false;

        transform.localPosition = disablePosition;
        currentDelay = delayAfterShow;
        decorationFinished = false;

        for (int i = 0; i < axeModifiers.Length; i++)
        {
            axeModifiers[i].Reset(false);
        }

        signShakeModifier.Reset(false);
        signRotationModifier.Reset(false);
        particles.Stop();
    }

    #endregion
}
