/*
 * Converts colours to hex text and multiplies a Color32 by a Color channel by channel.
 */
using UnityEngine;

public static class ColorUtility
{
    // "RRGGBBAA", as rich text <color=#...> expects
    public static string RGBAToHex(Color c)
    {
        return ToHex(c.r) + ToHex(c.g) + ToHex(c.b) + ToHex(c.a);
    }

    public static Color32 Multiply(this Color32 a, Color b)
    {
        Color c = a;
        return new Color(c.r * b.r, c.g * b.g, c.b * b.b, c.a * b.a);
    }

    private static string ToHex(float value)
    {
        // Each channel is clamped, then rounded: 0.5 gives 127.5, which rounds to the even 128,
        // "80".
        return ((int)System.Math.Round(System.Math.Max(0f, System.Math.Min(1f, value)) * 255f)).ToString("X2");
    }
}
