/*
 * Converts a RectTransform's world corners into a screen rectangle measured from the top-left,
 * flipping y.
 */
using UnityEngine;

public static class UIUtility
{
    /// <summary>
    /// http://answers.unity.com/answers/1009317/view.html
    /// </summary>	
    public static Rect GetScreenSpace(Camera camera, RectTransform rt)
    {
        var corners = new Vector3[4];
        rt.GetWorldCorners(corners);
        Vector2 minScreenSpace = RectTransformUtility.WorldToScreenPoint(camera, corners[0]);
        Vector2 maxScreenSpace = RectTransformUtility.WorldToScreenPoint(camera, corners[2]);
        Vector2 size = maxScreenSpace - minScreenSpace;
        // Screen height 1080 with corners at screen y 100 and 300 gives y 780 and height 200.
        return new Rect(minScreenSpace.x, Screen.height - maxScreenSpace.y, Mathf.Abs(size.x), Mathf.Abs(size.y));
    }
}
