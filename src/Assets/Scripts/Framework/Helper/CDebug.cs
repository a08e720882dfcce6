/*
 * Draws a debug rectangle in the XY plane at the centre's z. Size is the full width and height,
 * halved to get the corner offsets.
 */
using UnityEngine;

public static class CDebug
{
    public static void DrawRectangle(Vector3 center, Vector2 size, Color color)
    {
        Vector3 x = new Vector3(size.x * 0.5f, 0f, 0f);
        Vector3 y = new Vector3(0f, size.y * 0.5f, 0f);
        Debug.DrawLine(center - x - y, center + x - y, color);
        Debug.DrawLine(center + x - y, center + x + y, color);
        Debug.DrawLine(center + x + y, center - x + y, color);
        Debug.DrawLine(center - x + y, center - x - y, color);
    }
}
