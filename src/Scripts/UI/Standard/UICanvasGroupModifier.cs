/*
 * A CanvasGroup on this object fades from _from to _to along _curve. Reset applies the alpha for
 * CurrentTime at once, and without a CanvasGroup only the base animation runs.
 */
using UnityEngine;

public class UICanvasGroupModifier : UIModifier
{
    [Header("Alpha")]
    [SerializeField]
    private float _from = 0f;
    [SerializeField]
    private float _to = 1f;

    [Header("Animation")]
    [SerializeField]
    private AnimationCurve _curve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));

    private CanvasGroup _canvasGroup;

    public override void Reset(bool isReverse = false)
    {
        base.Reset(isReverse);
        DoAnimation(CurrentTime);
    }

    protected override void DoAnimation(float normalizedTime)
    {
        base.DoAnimation(normalizedTime);
        if (_canvasGroup == null)
            _canvasGroup = GetComponent<CanvasGroup>();
        if (_canvasGroup != null)
            _canvasGroup.alpha = _from + (_to - _from) * _curve.Evaluate(normalizedTime);
    }
}
