/*
 * Reset applies the brightness for CurrentTime at once, so a reset image shows its start value
 * before the animation runs.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Scales the RGB of the image's original color by a brightness factor.
/// </summary>
public class UIImageBrightnessModifier : UIModifier
{
    [Header("Brightness")]
    [SerializeField]
    private float _from = 1f;
    [SerializeField]
    private float _to = 2f;

    [Header("Animation")]
    [SerializeField]
    private AnimationCurve _curve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));

    private Image _image;
    private Color _baseColor;

    public override void Reset(bool isReverse = false)
    {
        base.Reset(isReverse);
        DoAnimation(CurrentTime);
    }

    protected override void DoAnimation(float normalizedTime)
    {
        base.DoAnimation(normalizedTime);
        if (_image == null)
        {
            _image = GetComponent<Image>();
            if (_image == null)
                return;
            // The color is captured on the first call and reused, so the factor always scales that
            // original rather than compounding; later outside changes to the color are
            // overwritten.
            _baseColor = _image.color;
        }

        float brightness = _from + (_to - _from) * _curve.Evaluate(normalizedTime);
        // A base gray of 0.4 at factor 2 gives 0.8, alpha is kept, and results above 1 are passed
        // to Color unclamped.
        _image.color = new Color(_baseColor.r * brightness, _baseColor.g * brightness, _baseColor.b * brightness, _baseColor.a);
    }
}
