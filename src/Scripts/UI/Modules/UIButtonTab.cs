/*
 * A tab button built on Unity's Button. A click must pass the input check of the nearest UIForm
 * ancestor, then plays a sound and invokes onClicked with the parameters stored by SetParameters.
 * Show and Hide drive a translate modifier, SetSelected recolors or re-materials the target
 * images, and DoStateTransition scales the tab or its custom targets while pressed.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class UIButtonTab : Button
{
    [SerializeField, Header("Animation")] private UITranslateModifier modifier;

    [Header("Material")]
    [SerializeField] private bool useMaterial;
    [SerializeField] private Material selectedMaterial;
    [SerializeField] private Material defaultMaterial;

    [Header("Scaling")]
    [SerializeField] private bool useScaling;
    [SerializeField] private bool useScaleOnCustomTargets;

    [Header("Notification")]
    [SerializeField] private UINotification notification;

    /// <summary>
    /// Receives the array last given to SetParameters, or an empty array if SetParameters was never
    /// called.
    /// </summary>
    public Action<object[]> onClicked;

    [Header("Targets")]
    [SerializeField] private bool useAllChildren = true;
    [SerializeField] private Image[] customTargets = new Image[0];

    [Header("Colors")]
    [SerializeField] private bool useColor = true;
    [SerializeField] private Color selectedColor;
    [SerializeField] private Color defaultColor;

    [SerializeField] private float pressedScale = 0.9f;

    [Header("Audio")]
    [SerializeField] private EAudioClip buttonPressSound = EAudioClip.UIButton;

    private object[] parameters = new object[0];

    protected override void Awake()
    {
        base.Awake();

        onClick.AddListener(OnClickedButton);

        if (notification != null)
            notification.Hide();
    }

    public void SetParameters(params object[] objs)
    {
        parameters = objs;
    }

    public void ShowNotification()
    {
        if (notification != null)
            notification.Show();
    }

    public void HideNotification()
    {
        if (notification != null)
            notification.Hide();
    }

    public void Show(bool isImmediate = false)
    {
        if (modifier == null)
            return;

        // Show and Hide pass opposite direction flags to the same modifier; with no modifier, both
        // do nothing.
        modifier.Go(true, isImmediate);

        if (notification != null && notification.IsVisible)
            notification.Hide();
    }

    public void Hide(bool isImmediate = false)
    {
        if (modifier == null)
            return;

        modifier.Go(false, isImmediate);
    }

    public void SetSelected(bool isSelected)
    {
        // Either every active Image under this object, its own included, or only customTargets.
        var images = (useAllChildren)
            ? GetComponentsInChildren<Image>()
            : customTargets;

        for (int i = 0; i < images.Length; i++)
        {
            var image = images[i];

            if (useColor)
                image.color = (isSelected) ? selectedColor : defaultColor;

            if (useMaterial)
                image.material = (isSelected) ? selectedMaterial : defaultMaterial;
        }
    }

    protected override void DoStateTransition(SelectionState state, bool instant)
    {
        base.DoStateTransition(state, instant);

        if (!Application.isPlaying) return;

        // Any state other than Pressed, or any state while useScaling is off, resets the scale to
        // 1.
        Vector3 scale = new Vector3(1, 1, 1);
        if (state == SelectionState.Pressed && useScaling) scale = new Vector3(pressedScale, pressedScale, pressedScale);

        // Custom targets are scaled instead of the tab itself, and the tab's own transform keeps
        // its current scale.
        if (useScaleOnCustomTargets)
        {
            for (int i = 0; i < customTargets.Length; i++)
            {
                customTargets[i].transform.localScale = scale;
            }
        }
        else
        {
            transform.localScale = scale;
        }
    }

    public bool EnabledInHierarchy()
    {
        // Without a UIForm ancestor, input counts as enabled.
        var form = GetComponentInRoot<UIForm>();
        if (form != null)
            return form.IsInputEnabled;

        return true;
    }

    private T GetComponentInRoot<T>() where T : UnityEngine.Component
    {
        // Starts at the parent, so a component on this object is skipped, and returns the nearest
        // match rather than the topmost one.
        Transform parent = transform.parent;
        while (parent != null)
        {
            var component = parent.GetComponent<T>();
            if (component != null)
                return component;

            parent = parent.parent;
        }

        return null;
    }

    private void OnClickedButton()
    {
        if (!EnabledInHierarchy())
            return;

        // EAudioClip.None turns the click sound off.
        if (MonoSingleton<UIAudioController>.Instance != null &&
            buttonPressSound != EAudioClip.None)
            MonoSingleton<UIAudioController>.Instance.PlaySfx(buttonPressSound);

        if (onClicked != null) onClicked(parameters);
    }
}
