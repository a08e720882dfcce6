/*
 * The transform's local rotation turns around Z from _from to _to degrees along _curve.
 * SetRotations changes the range at runtime, and Reset applies the angle for CurrentTime at once.
 */
using UnityEngine;

public class UIRotationModifier : UIModifier
{
    [Header("Rotation (degrees around Z)")]
    [SerializeField]
    private float _from;
    [SerializeField]
    private float _to;

    [Header("Animation")]
    [SerializeField]
    private AnimationCurve _curve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));

    public void SetRotations(float from, float to)
    {
        _from = from;
        _to = to;
    }

    public override void Reset(bool isReverse = false)
    {
        base.Reset(isReverse);
        DoAnimation(CurrentTime);
    }

    protected override void DoAnimation(float normalizedTime)
    {
        base.DoAnimation(normalizedTime);
        float angle = _from + (_to - _from) * _curve.Evaluate(normalizedTime);
        // Angles are not wrapped, so 0 to 360 makes a full turn and 350 to 10 turns back 340
        // degrees.
        transform.localRotation = Quaternion.AngleAxis(angle, new Vector3(0f, 0f, 1f));
    }
}
