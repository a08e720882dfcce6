/// <summary>
/// Vector3 comparisons: one tolerant per component, one exact.
/// </summary>
public static class Vector3Extension
{
    /// <summary>
    /// Each axis is compared with Mathf.Approximately, so tiny float errors still count as equal.
    /// </summary>
    public static bool Approximately(this UnityEngine.Vector3 v0, UnityEngine.Vector3 other)
    {
        return UnityEngine.Mathf.Approximately(v0.x, other.x) && UnityEngine.Mathf.Approximately(v0.y, other.y) && UnityEngine.Mathf.Approximately(v0.z, other.z);
    }

    /// <summary>
    /// This is an exact comparison, not the negation of Approximately: vectors that differ only by
    /// float rounding count as different here.
    /// </summary>
    public static bool IsDifferent(this UnityEngine.Vector3 v0, UnityEngine.Vector3 other)
    {
        return v0.x != other.x || v0.y != other.y || v0.z != other.z;
    }
}
