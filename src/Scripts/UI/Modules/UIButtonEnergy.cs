/*
 * Animates an energy cost on a button. Set chooses between the energy and no-energy labels, shifts
 * the button sideways once and rewinds the refill modifiers. Use flies a copy of the energy icon
 * from the current form's energy target to this button while running the usage modifiers; Refill
 * plays the refill modifiers. Use and Refill also start a plain timer of duration seconds, and
 * IsAnimating stays true while any modifier runs or that timer is live. When the flight finishes,
 * OnTranslateCompleted rewinds translate and rotation and hides the flying icon.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIButtonEnergy : UIButtonBehaviour
{
    [SerializeField, Header("Texts")] protected Text energyText;
    [SerializeField] protected Text withoutEnergyText;

    [Header("Offset")]
    [SerializeField] private float noEnergyRequiredOffset = 0f;
    [SerializeField] private bool offsetOnNoEnergyRequired = false;

    [Header("Icon")]
    [SerializeField] protected GameObject energyIconObject;
    [SerializeField] private RectTransform energyIconTarget;
    [SerializeField] private GameObject energyIconTranslateObject;

    [Header("Animation (Duration)")]
    [SerializeField] private float duration = 1.5f;

    [Header("Animation (Usage)")]
    [SerializeField] private UITranslateModifier animateUsageTranslate;
    [SerializeField] private UIRotationModifier animateUsageRotation;
    [SerializeField] private bool animateUsageReverse = false;
    [SerializeField] private UIModifier[] animateUsage;

    [Header("Animation (Refill)")]
    [SerializeField] private bool animateRefillReverse = false;
    [SerializeField] private UIModifier[] animateRefill;

    /// <summary>
    /// Guards the one-time horizontal shift in Set, so repeated calls don't keep moving the button.
    /// </summary>
    private bool isSat = false;

    private bool isAnimating = false;
    private float time = 0f;

    protected override void Awake()
    {
        base.Awake();

        if (Application.isPlaying)
        {
            // Subscribed only in play mode; completion of the icon flight rewinds it and hides the
            // flying icon.
            animateUsageTranslate.onComplete += OnTranslateCompleted;
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();

        if (animateUsageTranslate != null)
            animateUsageTranslate.onComplete -= OnTranslateCompleted;
    }

    private void Update()
    {
        if (isAnimating)
        {
            time += Time.deltaTime;
            // Clears the timer flag once more than duration seconds have passed, e.g. after 1.5 s
            // with the default value.
            if (time > duration)
            {
                isAnimating = false;
            }
        }
    }

    public void Set(bool useEnergy, bool hasEnergy = true)
    {
        energyText.gameObject.SetActive(useEnergy);
        withoutEnergyText.gameObject.SetActive(!useEnergy);
        energyIconObject.SetActive(useEnergy);
        energyIconTranslateObject.SetActive(false);

        if(!isSat)
        {
            var localPosition = transform.localPosition;
            // Adds noEnergyRequiredOffset to x unless useEnergy and offsetOnNoEnergyRequired are
            // both true; with an offset of 20 and useEnergy false, x grows by 20.
            float x = localPosition.x + ((useEnergy && offsetOnNoEnergyRequired) ? 0 : noEnergyRequiredOffset);
            transform.localPosition = new Vector3(x, localPosition.y, localPosition.z);
            isSat = true;
        }

        for (int i = 0; i < animateRefill.Length; i++)
        {
            var modifier = animateRefill[i];
            modifier.Reset(false);
        }
    }

    public void Use()
    {
        var form = MonoSingleton<UIManager>.Instance.GetForm<UIFormBase>();

        energyIconTranslateObject.SetActive(true);

        var source = form.GetEnergyTarget();

        // The flight runs from the form's energy target to energyIconTarget, using the world
        // positions and z rotations of both.
        animateUsageTranslate.SetPositions(source.position, energyIconTarget.position);
        animateUsageTranslate.Reset(false);
        animateUsageTranslate.Go(false, false);

        animateUsageRotation.SetRotations(source.rotation.eulerAngles.z, energyIconTarget.rotation.eulerAngles.z);
        animateUsageRotation.Reset(false);
        animateUsageRotation.Go(false, false);

        for (int i = 0; i < animateUsage.Length; i++)
        {
            var modifier = animateUsage[i];
            modifier.Reset(false);
            modifier.Go(animateUsageReverse, false);
        }

        isAnimating = true;
        time = 0f;
    }

    public void Refill()
    {
        for (int i = 0; i < animateRefill.Length; i++)
        {
            var modifier = animateRefill[i];
            modifier.Go(animateRefillReverse, false);
        }

        isAnimating = true;
        time = 0f;
    }

    public bool IsAnimating()
    {
        if (animateUsageTranslate.IsAnimating) return true;
        if (animateUsageRotation.IsAnimating) return true;

        for (int i = 0; i < animateUsage.Length; i++)
        {
            if (animateUsage[i].IsAnimating)
                return true;
        }

        for (int i = 0; i < animateRefill.Length; i++)
        {
            if (animateRefill[i].IsAnimating)
                return true;
        }

        return isAnimating;
    }

    private void OnTranslateCompleted(UIModifier modifier)
    {
        animateUsageTranslate.Reset(false);
        animateUsageRotation.Reset(false);
        energyIconTranslateObject.SetActive(false);
    }
}
