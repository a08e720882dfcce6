/*
 * Moves the object's local position between two 2D points along a curve on the MapModifier
 * timeline, on x, y or both; SetFrom and SetTo change the endpoints for later frames.
 */
using UnityEngine;

public class MapTranslateModifier : MapModifier
{
    [SerializeField]
    [Header("Position")]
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

    protected override void DoAnimation(float normalizedTime)
    {
        base.DoAnimation(normalizedTime);

        Vector2 position = from + (to - from) * curve.Evaluate(normalizedTime);
        myTransform.localPosition = GetPosition(myTransform.localPosition, position);
    }

    /// <summary>
    /// Axes whose flag is off keep their current value; passing localPosition through a Vector2
    /// drops z, so the position written back has z 0.
    /// </summary>
    private Vector2 GetPosition(Vector2 current, Vector2 target)
    {
        if (useXPosition)
        {
            current.x = target.x;
        }

        if (useYPosition)
        {
            current.y = target.y;
        }

        return current;
    }

    public override void Reset()
    {
        base.Reset();

        if (myTransform != null)
        {
            // Only the enabled axes return to from.
            myTransform.localPosition = GetPosition(myTransform.localPosition, from);
        }
    }

    public void SetFrom(Vector2 newFrom)
    {
        from = newFrom;
    }

    public void SetTo(Vector2 newTo)
    {
        to = newTo;
    }
}
