/*
 * Rotates the object about one local axis by an angle in degrees, interpolated between from and to
 * along a curve on the MapModifier timeline.
 */
using UnityEngine;

public class MapRotationModifier : MapModifier
{
    public enum EAxis : byte
    {
        X = 0,
        Y,
        Z
    }

    [SerializeField]
    private float from;
    [SerializeField]
    private float to;

    [SerializeField]
    [Header("Rotations")]
    private EAxis axis = EAxis.Z;
    private static Vector3 XAXIS = new Vector3(1, 0, 0);
    private static Vector3 YAXIS = new Vector3(0, 1, 0);
    private static Vector3 ZAXIS = new Vector3(0, 0, 1);

    [Header("Animation")]
    [SerializeField]
    private AnimationCurve curve = new AnimationCurve();

    protected override void DoAnimation(float normalizedTime)
    {
        base.DoAnimation(normalizedTime);

        // Let's do the easiest and expensive way, using quaternions all the way
        myTransform.localRotation = GetRotation(normalizedTime);
    }

    private Quaternion GetRotation(float normalizedTime)
    {
        // Example: from 0, to 90 and a curve value of 0.5 give 45 degrees.
        float rot = from + (to - from) * curve.Evaluate(normalizedTime);
        if(axis == EAxis.X)
        {
            return Quaternion.AngleAxis(rot, XAXIS);
        }
        else if(axis == EAxis.Y)
        {
            return Quaternion.AngleAxis(rot, YAXIS);
        }

        // Z is used for any axis value other than X or Y.
        return Quaternion.AngleAxis(rot, ZAXIS);
    }

    public override void Reset()
    {
        base.Reset();

        if (myTransform != null)
        {
            // Uses the curve value at time 0 rather than from itself, so a curve that does not
            // start at 0 gives a different starting angle.
            myTransform.localRotation = GetRotation(0f);
        }
    }
}
