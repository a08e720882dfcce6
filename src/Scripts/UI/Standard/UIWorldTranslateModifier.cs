/*
 * Moves this object's localPosition from from to to along curve as the base modifier's normalised
 * time advances, on the x axis, the y axis or both.
 */
using UnityEngine;

/// <summary>
/// Animates the local position of this Transform.
/// </summary>
public class UIWorldTranslateModifier : UIModifier
{
    private Transform myTransform;

    [Header("Position")]
    [SerializeField]
    private Vector2 from = Vector2.zero;
    [SerializeField]
    private Vector2 to = Vector2.zero;

    [Header("Options")]
    [SerializeField]
    private bool useXPosition = true;
    [SerializeField]
    private bool useYPosition = true;

    [Header("Animation")]
    [SerializeField]
    private AnimationCurve curve = new AnimationCurve();

    protected override void Awake()
    {
        base.Awake();
        myTransform = GetComponent<Transform>();
    }

    public override void Reset(bool isReverse = false)
    {
        base.Reset(isReverse);

        // myTransform is set in Awake, so before Awake runs Reset leaves the position alone.
        if(myTransform != null)
            myTransform.localPosition = GetPosition(myTransform.localPosition, isReverse ? to : from);
    }

    protected override void DoAnimation(float normalizedTime)
    {
        base.DoAnimation(normalizedTime);

        // The curve's value scales the offset from from to to; values above 1 overshoot.
        Vector2 pos = from + (to - from) * curve.Evaluate(normalizedTime);

        // Apply to transform.
        myTransform.localPosition = GetPosition(myTransform.localPosition, pos);
    }

    /// <summary>
    /// Passing localPosition through Vector2 drops z, so after this round trip localPosition.z is
    /// 0.
    /// </summary>
    private Vector2 GetPosition(Vector2 current, Vector2 target)
    {
        if(useXPosition)
            current.x = target.x;
        if(useYPosition)
            current.y = target.y;
        return current;
    }
}
