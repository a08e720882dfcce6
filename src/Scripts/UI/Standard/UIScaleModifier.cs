/*
 * Local scale changes per axis from _from to _to along _curve, and Reset applies the scale for
 * CurrentTime at once.
 */
using UnityEngine;

public class UIScaleModifier : UIModifier
{
    [Header("Scales")]
    [SerializeField]
    private Vector3 _from = Vector3.one;
    [SerializeField]
    private Vector3 _to = Vector3.one;

    [Header("Animation")]
    [SerializeField]
    private AnimationCurve _curve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));

    public override void Reset(bool isReverse = false)
    {
        base.Reset(isReverse);
        DoAnimation(CurrentTime);
    }

    protected override void DoAnimation(float normalizedTime)
    {
        base.DoAnimation(normalizedTime);
        // Both ends default to one, so nothing visible changes until they are set.
        transform.localScale = _from + (_to - _from) * _curve.Evaluate(normalizedTime);
    }
}
