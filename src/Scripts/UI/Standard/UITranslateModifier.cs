/*
 * The transform moves from _from to _to along _curve, in local space unless _useWorldPosition is
 * set. Reset applies the position for CurrentTime at once.
 */
using UnityEngine;

public class UITranslateModifier : UIModifier
{
    [Header("Position")]
    [SerializeField]
    private Vector3 _from = Vector3.zero;
    [SerializeField]
    private Vector3 _to = Vector3.zero;

    [Header("Options")]
    [SerializeField]
    private bool _useWorldPosition;

    [Header("Animation")]
    [SerializeField]
    private AnimationCurve _curve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));

    // Callers pass world positions (transform.position) here.
    public void SetPositions(Vector3 from, Vector3 to)
    {
        _from = from;
        _to = to;
        // From this call on, both ends are applied as world positions.
        _useWorldPosition = true;
    }

    public override void Reset(bool isReverse = false)
    {
        base.Reset(isReverse);
        DoAnimation(CurrentTime);
    }

    protected override void DoAnimation(float normalizedTime)
    {
        base.DoAnimation(normalizedTime);
        // Curve values outside 0..1 overshoot the ends; for example, 1.2 on 0 to 10 gives 12.
        Vector3 position = _from + (_to - _from) * _curve.Evaluate(normalizedTime);
        if (_useWorldPosition)
            transform.position = position;
        else
            transform.localPosition = position;
    }
}
