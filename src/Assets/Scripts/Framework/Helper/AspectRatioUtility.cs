/*
 * Computes orthographic camera half-heights that fit a target world-space size, and matches a
 * camera's aspect to the nearest preset in EAspectRatio. The size methods only return a value for
 * the caller to assign and never write to the camera.
 */
using UnityEngine;

public static class AspectRatioUtility
{
    public static float GetOrthographicSize(Camera camera, Vector2 size)
    {
        float aspect = camera.aspect;
        float sizeY = camera.orthographicSize;

        // Portrait (aspect below 1) takes width times aspect, capped at size.y. Landscape keeps
        // the full height unless that would make the view wider than size.x, in which case height
        // comes from width. Example: size (16,10) at 16:9 gives 10*1.778 = 17.8 > 16, so height is
        // 16/1.778 = 9 and the result is 4.5.
        var newSizeY = size.y;
        if (aspect < 1f)
        {
            newSizeY = size.x * aspect;
            if (newSizeY > size.y)
                newSizeY = size.y;
        }
        else if (size.y * aspect > size.x)
            newSizeY = size.x * (1f / aspect);
        // Orthographic size is half the visible height, hence the halving.
        sizeY = newSizeY * 0.5f;

        return sizeY;
    }

    public static float GetOrthographicSizeFixedHeight(Camera camera, Vector2 size)
    {
        float sizeY = camera.orthographicSize;

        sizeY = size.y * 0.5f;

        return sizeY;
    }

    public static float GetOrthographicSizeFixedWidth(Camera camera, Vector2 size)
    {
        float aspect = camera.aspect;
        float sizeY = camera.orthographicSize;

        float newSizeY = size.x * (1f / aspect);
        sizeY = newSizeY * 0.5f;

        return sizeY;
    }

    public static float GetOrthographicWidth(Camera camera, float orthographicSize)
    {
        // Width is aspect times the given value, so passing a half-height yields a half-width.
        return camera.aspect * orthographicSize;
    }

    public static float GetAspectRatio(EAspectRatio aspectRatio)
    {
        switch (aspectRatio)
        {
            case EAspectRatio.Aspect4by3: return 4f / 3f; // 1.33333337
            case EAspectRatio.Aspect3by4: return 3f / 4f;
            case EAspectRatio.Aspect5by4: return 5f / 4f; // 1.25f
            case EAspectRatio.Aspect4by5: return 4f / 5f;
            case EAspectRatio.Aspect16by9: return 16f / 9f; // 1.777778f
            case EAspectRatio.Aspect9by16: return 9f / 16f;
            case EAspectRatio.Aspect16by10: return 16f / 10f;
            case EAspectRatio.Aspect10by16: return 10f / 16f;
            case EAspectRatio.Aspect3by2: return 3f / 2f;
            case EAspectRatio.Aspect2by3: return 2f / 3f;
            case EAspectRatio.Aspect5by3: return 5f / 3f;
            case EAspectRatio.Aspect3by5: return 3f / 5f;
            // Any unlisted value, including an out-of-range cast, counts as square.
            default: return 1f;
        }
    }

    public static EAspectRatio GetClosestAspectRatio(Camera camera)
    {
        float selfAspectRatio = camera.aspect;
        var closestAspectRatio = EAspectRatio.Aspect4by3;
        float bestRoot = float.MaxValue;

        float distance;
        float targetAspectRatio;
        // Tries byte values 0 through 11 cast to EAspectRatio. Strict less-than keeps the earlier
        // value on a tie, and the first pass always replaces the initial guess because bestRoot
        // starts at float.MaxValue.
        for (byte j = 0; j < 12; j++)
        {
            targetAspectRatio = GetAspectRatio((EAspectRatio)j);
            distance = Mathf.Abs(targetAspectRatio - selfAspectRatio);
            if (distance < bestRoot)
            {
                bestRoot = distance;
                closestAspectRatio = (EAspectRatio)j;
            }
        }

        return closestAspectRatio;
    }
}
