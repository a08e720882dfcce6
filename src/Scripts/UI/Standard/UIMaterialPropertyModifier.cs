using UnityEngine;

/// <summary>
/// Animates a float property of a material (set by the owner, e.g. a per-instance grayscale material).
/// </summary>
public class UIMaterialPropertyModifier : UIModifier
{
    public Material material;

    [Header("Property")]
    [SerializeField]
    private string _property = "_Amount";
    [SerializeField]
    private float _from = 0f;
    [SerializeField]
    private float _to = 1f;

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
        if (material != null)
            material.SetFloat(_property, _from + (_to - _from) * _curve.Evaluate(normalizedTime));
    }
}
