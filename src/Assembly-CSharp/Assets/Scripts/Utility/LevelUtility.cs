/*
 * Clamps positions into the area Camera.main currently shows. GetTargetLevelPosition also limits y
 * to the lane band of LevelController's current level and keeps x one world unit inside each
 * screen edge. GetTargetWorldPosition keeps a box of a given pixel size fully on screen.
 * GetTargetPosition clamps to the visible area with no margin. Every result has z set to 0 or
 * dropped.
 */
using UnityEngine;
using UnityEngine.UI;

public static class LevelUtility
{
    public static Vector3 GetTargetLevelPosition(Vector3 targetPosition)
    {
        // A zero direction makes this a plain clamp of the given position.
        return GetTargetLevelPosition(targetPosition, Vector3.zero);
    }

    public static Vector3 GetTargetLevelPosition(Vector3 fromPosition, Vector3 direction)
    {
        Data.Level level = LevelController.Instance.CurrentLevel;
        
        // Calculate limits
        Vector2 leftBottom, rightTop;

        // The screen corners mapped into world space give the visible edges; x is then inset by
        // one unit on each side.
        leftBottom = Camera.main.ScreenToWorldPoint(Vector3.zero);
        leftBottom.x += 1f;
        leftBottom.y = level.LaneYStartPosition;
        rightTop = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height, 0));
        rightTop.x -= 1f;
        // The top of the band is the last lane: a start of 2, a distance of 1.5 and 4 lanes give 2
        // + 1.5 * 3 = 6.5.
        rightTop.y = level.LaneYStartPosition + level.LaneYDistance * (level.LaneCount - 1);
        
        // Assigning to a Vector2 drops z, so the Vector3 returned from it has z 0.
        Vector2 position = fromPosition + direction;

        position.x = Mathf.Clamp(position.x, leftBottom.x, rightTop.x);

        // Converts y to lane units, clamps it to 0..LaneCount and converts back. With start 0,
        // distance 2 and 3 lanes, a y of 5 stays 5 here and the next line lowers it to 4. A y of
        // -1 becomes 0.
        position.y = level.LaneYStartPosition + Mathf.Clamp((position.y - level.LaneYStartPosition) / level.LaneYDistance , 0, level.LaneCount) * level.LaneYDistance;
        position.y = Mathf.Clamp(position.y, leftBottom.y, rightTop.y);

        return position;
    }

    public static Vector2 GetTargetWorldPosition(Vector3 position, Vector2 size)
    {
        Vector2 leftBottom = Camera.main.ScreenToWorldPoint(Vector3.zero);
        // Maps the bottom-left corner back to screen space, so all the limits are in pixels.
        Vector2 realLeftBottom = Camera.main.WorldToScreenPoint(leftBottom);

        // size is in screen pixels and half of it is kept inside each edge: on an 800x600 screen,
        // a size of 100x50 limits x to 50..750 and y to 25..575.
        realLeftBottom.x += size.x * 0.5f;
        realLeftBottom.y += size.y * 0.5f;

        Vector2 top = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height, 0));
        Vector2 realRightTop = Camera.main.WorldToScreenPoint(top);

        realRightTop.x -= size.x * 0.5f;
        realRightTop.y -= size.y * 0.5f;

        Vector2 targetRealPosition = Camera.main.WorldToScreenPoint(position);

        targetRealPosition.x = Mathf.Clamp(targetRealPosition.x, realLeftBottom.x, realRightTop.x);
        targetRealPosition.y = Mathf.Clamp(targetRealPosition.y, realLeftBottom.y, realRightTop.y);

        // The point is converted back using the screen point's z of 0, and the Vector2 result
        // drops the world z.
        return Camera.main.ScreenToWorldPoint(targetRealPosition);
    }

    public static Vector2 GetTargetPosition(Vector3 fromPosition)
    {
        // Calculate limits
        Vector2 leftBottom, rightTop;
        leftBottom = Camera.main.ScreenToWorldPoint(Vector3.zero);
        rightTop = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height, 0));

        Vector2 targetPosition = fromPosition;

        targetPosition.x = Mathf.Clamp(targetPosition.x, leftBottom.x, rightTop.x);
        targetPosition.y = Mathf.Clamp(targetPosition.y, leftBottom.y, rightTop.y);

        return targetPosition;
    }
}
