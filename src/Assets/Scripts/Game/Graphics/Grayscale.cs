/*
 * Drives a full-screen grayscale image effect: a material built from the serialized shader gets
 * the "_Value" float, and every rendered frame is blitted through it. Show and Hide set a fade
 * direction that Update follows each frame, with a rate taken from GameTime.TimeScale and
 * duration, through SetValue, which clamps the value and pushes it to the material. Hide ends by
 * switching the component off once the value reaches 1. Callers can poll IsDone to learn whether
 * the current fade has reached its end.
 */
using UnityEngine;

public class Grayscale : MonoBehaviour
{
    private enum EState : byte
    {
        None            = 0,
        FadeUp          = 1,
        FadeDown        = 2,
    }

    /// <summary>
    /// Selects the direction Update moves value in; None leaves value untouched.
    /// </summary>
    private EState state = EState.None;

    [Header("Grayscale")]
    [SerializeField] private Shader shader;
    private Material material;

    private int propertyId;

    /// <summary>
    /// Current shader parameter; SetValue keeps it within minValue..1.
    /// </summary>
    [Range(0, 1), SerializeField] private float value = 1;
    [SerializeField] private float minValue = 0.1f;

    [Header("Animation")]
    [SerializeField] private float duration = 1;

    private void Awake()
    {
        // Looked up once in Awake, which runs before Start, so Start and SetValue can use the id.
        propertyId = Shader.PropertyToID("_Value");
    }
    private void Start()
    {
        material = new Material(shader);
        // The runtime material is hidden and not saved with the scene; OnDestroy destroys it
        // explicitly.
        material.hideFlags = HideFlags.HideAndDontSave;

        material.SetFloat(propertyId, value);

        // Disabling the component stops Update, so no fade runs on hardware without image effects.
        if(!SystemInfo.supportsImageEffects)
        {
            enabled = false;
            return;
        }

        if(shader == null || !shader.isSupported) enabled = false;
    }
    private void OnDestroy()
    {
        if(material != null) Destroy(material);
    }
    private void Update()
    {
        if(state == EState.FadeUp)
        {
            if(value != 0)
            {
                // Step per frame, e.g. duration 2, deltaTime 0.02 and TimeScale 1 give f = 0.01,
                // so a full 0..1 sweep takes about 2 seconds of scaled time.
                float f = Time.deltaTime * GameTime.TimeScale * (1.0f / duration);
                SetValue(value - f);
            }
        }
        else if(state == EState.FadeDown)
        {
            float f = Time.deltaTime * GameTime.TimeScale * (1.0f / duration);
            SetValue(value + f);

            // Exact comparison works because SetValue clamps overshoot to exactly 1.
            if(value == 1)
            {
                state = EState.None;
                enabled = false;
            }
        }
    }

    private void OnRenderImage(RenderTexture source, RenderTexture destination)
    {
        if(material != null)
        {
            Graphics.Blit(source, destination, material);
        }
    }

    public void SetValue(float value)
    {
        // Example with minValue 0.1: 1.03 becomes 1 and 0.05 becomes 0.1.
        this.value = Mathf.Clamp(value, minValue, 1);

        if(material != null)
        {
            material.SetFloat(propertyId, this.value);
        }
    }
    public bool IsDone()
    {
        // Equality holds because the clamp returns minValue exactly once the fade bottoms out.
        if(state == EState.FadeUp) return value == minValue;
        if(state == EState.FadeDown) return value == 1;
        return true;
    }

    public void Show()
    {
        state = EState.FadeUp;
        // Re-enabling is needed because Hide and Clear switch the component off, which stops
        // Update.
        enabled = true;
    }
    public void Hide()
    {
        state = EState.FadeDown;
        enabled = true;
    }

    /// <summary>
    /// Only the field is reset here; the material keeps its last value until the next SetValue
    /// call.
    /// </summary>
    public void Clear()
    {
        enabled = false;
        state = EState.None;
        value = 1;
    }
}
