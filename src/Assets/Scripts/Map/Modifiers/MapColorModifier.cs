/*
 * Animates the SpriteRenderer colour from one colour to another along a curve on the MapModifier
 * timeline; Reset sets the colour back to from.
 */
using UnityEngine;

[RequireComponent(typeof(SpriteRenderer))]
public class MapColorModifier : MapModifier
{
    private SpriteRenderer sr;

    [SerializeField]
    [Header("Color")]
    private Color from = Color.white;
    [SerializeField]
    private Color to = Color.white;

    [Header("Animation")]
    [SerializeField]
    private AnimationCurve curve = new AnimationCurve();

    protected override void Awake()
    {
        base.Awake();
        sr = GetComponent<SpriteRenderer>();
    }

    protected override void DoAnimation(float normalizedTime)
    {
        base.DoAnimation(normalizedTime);

        if (sr != null)
        {
            // Colours blend per channel including alpha, and curve values outside 0 to 1 push the
            // colour past either end.
            sr.color = from + (to - from) * curve.Evaluate(normalizedTime);
        }
    }

    public override void Reset()
    {
        base.Reset();

        if (sr != null)
        {
            sr.color = from;
        }
    }
}
