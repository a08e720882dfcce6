/*
 * The Image color on this object blends from _from to _to along _curve, alpha included. Reset
 * applies the color for CurrentTime at once, and without an Image nothing changes.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIImageColorModifier : UIModifier
{
    [Header("Color")]
    [SerializeField]
    private Color _from = Color.white;
    [SerializeField]
    private Color _to = Color.white;

    [Header("Animation")]
    [SerializeField]
    private AnimationCurve _curve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));

    private Image _image;

    public override void Reset(bool isReverse = false)
    {
        base.Reset(isReverse);
        DoAnimation(CurrentTime);
    }

    protected override void DoAnimation(float normalizedTime)
    {
        base.DoAnimation(normalizedTime);
        if (_image == null)
            _image = GetComponent<Image>();
        if (_image != null)
            _image.color = _from + (_to - _from) * _curve.Evaluate(normalizedTime);
    }
}
