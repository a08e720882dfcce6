/*
 * Scales the object between two local scales along a curve on the MapModifier timeline; Reset sets
 * from directly.
 */
using UnityEngine;

public class MapScaleModifier : MapModifier
{
    [SerializeField]
    [Header("Scales")]
    private Vector3 from = Vector3.one;
    [SerializeField]
    private Vector3 to = Vector3.one;

    [Header("Animation")]
    [SerializeField]
    private AnimationCurve curve = new AnimationCurve();

    protected override void DoAnimation(float normalizedTime)
    {
        base.DoAnimation(normalizedTime);

        myTransform.localScale = from + (to - from) * curve.Evaluate(normalizedTime);
    }

    /// <summary>
    /// Jumps to the scale at the end of the curve without touching IsAnimating or CurrentTime, so a
    /// running animation keeps overwriting it.
    /// </summary>
    public void Immidiately()
    {
        myTransform.localScale = from + (to - from) * curve.Evaluate(1f);
    }

    public override void Reset()
    {
        base.Reset();

        if (myTransform != null)
        {
            myTransform.localScale = from;
        }
    }
}
