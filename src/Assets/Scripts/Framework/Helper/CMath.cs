public static class CMath
{
    // Integer lerp that always moves at least one step towards b, so a repeated lerp reaches it
    public static int Lerp(int a, int b, float t)
    {
        int result = (int)System.Math.Round(a + (b - a) * System.Math.Max(0f, System.Math.Min(1f, t)));
        if (result == a && a != b && t > 0f)
            result += b > a ? 1 : -1;
        return result;
    }
}
