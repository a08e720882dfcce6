/*
 * Extends the Unity UI Button with a press squash, a disabled-material swap, a click sound and a
 * parameterized click callback. DoStateTransition compares each new selection state with the one
 * it stored last, so material, color and scale change only when entering or leaving Disabled or
 * Pressed. Clicks go from the base onClick to OnClickedButton, which the nearest ancestor UIForm
 * can block, then play buttonPressSound and pass the array from SetParameters to onClicked.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(RectTransform))]
public class UIButtonBehaviour : Button
{
	[Header("Transform")]
    [SerializeField]
    protected RectTransform rectTransform = null;

    /// <summary>
    /// When unassigned, Awake looks for a direct child named "Text"; it may stay null, so each use
    /// checks for null.
    /// </summary>
    [SerializeField]
    protected RectTransform textRectTransform = null;

    [Header("Graphics")]
    [SerializeField]
    protected Graphic[] graphics = new Graphic[0];

    [Header("Disabled")]
    [SerializeField]
    protected Material disabledMaterial = null;

    [Header("Pressed")]
    [SerializeField]
    protected float pressedScale = 0.9f;
    [SerializeField]
    protected Color pressedColor = Color.white;

    [Header("Audio")]
    [SerializeField]
    protected EAudioClip buttonPressSound = EAudioClip.UIButton;

    public System.Action<object[]> onClicked;

    [Header("Settings")]
    [SerializeField]
    protected bool checkFormSettings = true;

    private Selectable.SelectionState previousState;
    private object[] parameters = new object[0];

    protected override void Awake()
    {
        base.Awake();
        if(rectTransform == null)
        {
            rectTransform = GetComponent<RectTransform>();
        }
        if(textRectTransform == null)
        {
            textRectTransform = transform.FindChild("Text") as RectTransform;
        }
        // A button that starts disabled gets the disabled material here, because DoStateTransition
        // swaps materials only when the state changes.
        if(!base.interactable)
        {
            Set(disabledMaterial, Color.white);
        }
        onClick.AddListener(OnClickedButton);
    }
    protected override void OnEnable()
    {
        base.OnEnable();
        //fix for iPhone 4S on iOS 9, because buttons are stopped working
        var emptyGraphic = GetComponent<EmptyGraphic>();
        // The component is added only when missing, so repeated enables do not stack copies.
        if (emptyGraphic == null)
        {
            emptyGraphic = gameObject.AddComponent<EmptyGraphic>();
        }
        emptyGraphic.hideFlags = HideFlags.HideInInspector;

        var canvasRenderer = GetComponent<CanvasRenderer>();
        canvasRenderer.hideFlags = HideFlags.HideInInspector;
    }
    protected override void DoStateTransition(SelectionState state, bool instant)
    {
        base.DoStateTransition(state, instant);

        // Transitions also run in edit mode; the visual overrides below apply only while playing.
        if (!Application.isPlaying) { return; }

        if (state == SelectionState.Disabled)
        {
            if (previousState != SelectionState.Disabled)
            {
                Set(disabledMaterial, Color.white);
            }
        }
        else if (previousState == SelectionState.Disabled)
        {
            // Leaving Disabled restores the default material and white, whatever the new state is.
            Set(null, Color.white);
        }
        else if (previousState == SelectionState.Pressed && state != SelectionState.Pressed)
        {
            rectTransform.localScale = Vector3.one;
            if (textRectTransform != null) { textRectTransform.localScale = Vector3.one; }
            Set(null, Color.white);
        }
        else if (previousState != SelectionState.Pressed && state == SelectionState.Pressed)
        {
            // Shrinks both sides by the same absolute length, with the shorter side scaled by
            // pressedScale. For 200×100 at 0.9, s.y = 0.9 (loses 10) and s.x = 1 − (100 − 90) /
            // 200 = 0.95 (also loses 10).
            Vector3 s = new Vector3(pressedScale, pressedScale, pressedScale);

            float width = rectTransform.rect.width;
            float height = rectTransform.rect.height;

            if (width < height)
            {
                s.y = 1 - (width - pressedScale * width) / height;
            }
            else
            {
                s.x = 1 - (height - pressedScale * height) / width;
            }

            rectTransform.localScale = s;

            // Counter-scales the text so it shrinks uniformly: (0.9 / 0.95, 0.9 / 0.9) on a
            // 0.95×0.9 parent gives 0.9 on both axes.
            if (textRectTransform != null) { textRectTransform.localScale = new Vector3(pressedScale / s.x, pressedScale / s.y, 1.0f); }
            Set(null, pressedColor);
        }

        previousState = state;
    }

    private void Set(Material material, Color color)
    {
        for(int i = 0; i < graphics.Length; i++)
        {
            Graphic g = graphics[i];
            g.material = material;
            g.color = color;
        }
    }

    /// <summary>
    /// The array is passed unchanged to onClicked on every later click.
    /// </summary>
    public void SetParameters(params object[] objs)
    {        
        parameters = objs;
    }

    /// <summary>
    /// Returns true when no ancestor UIForm exists.
    /// </summary>
    public bool EnabledInHierarchy()
    {
        UIForm form = this.GetComponentInRoot<UIForm>();

        if (form != null)
        {
            return form.IsInputEnabled;
        }

        return true;
    }

    protected virtual void OnClickedButton()
    {
        // With checkFormSettings off, clicks go through regardless of the form's input state.
        if (!this.EnabledInHierarchy() && checkFormSettings)
        {
            return;
        }

        if (MonoSingleton<UIAudioController>.Instance != null && buttonPressSound != EAudioClip.None)
        {
            MonoSingleton<UIAudioController>.Instance.PlaySfx(buttonPressSound);
        }
        if (onClicked != null)
        {
            onClicked(parameters);
        }
    }    

    /// <summary>
    /// Walks up from the parent and returns the nearest match, so components on this object itself
    /// are never returned.
    /// </summary>
    private T GetComponentInRoot<T>() where T : Component
    {
        for(Transform t = transform.parent; t != null; t = t.parent)
        {
            T comp = t.GetComponent<T>();

            if(comp != null)
            {
                return comp;
            }
        }

        return null;
    }
}
