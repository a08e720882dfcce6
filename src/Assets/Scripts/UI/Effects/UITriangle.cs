/*
 * Replaces an Image's mesh with an upward-pointing triangle that spans the rect, with two slanted
 * sides that fade to transparent over a border width. The vertices form three four-vertex quads.
 * One is a feathered left edge and one a feathered right edge. The third is a solid inner
 * triangle, made by repeating the inner apex.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class UITriangle : BaseVertexEffect
{
    [SerializeField]
    [Range(0f, 1f)]
    private float border;

    private Image image;

    public override void ModifyVertices(List<UIVertex> vertices)
    {
        // The Image is looked up on first use and cached.
        if(image == null)
            image = GetComponent<Image>();

        RectTransform rt = GetComponent<RectTransform>();
        Rect rect = rt.rect;

        vertices.Clear();
        // border is a fraction of half the width and is also used as the apex inset: width 100
        // with border 0.2 puts the inner base 10 units in from each side and the inner apex 10
        // below the top.
        float xBorder = rect.width * 0.5f * border;
        float xMin = rect.xMin;
        float xMinEnd = xMin + xBorder;
        float xMid = rect.center.x;
        float xMax = rect.xMax;
        float xMaxEnd = xMax - xBorder;
        float yMin = rect.yMin;
        float yMax = rect.yMax;
        float yMaxEnd = yMax - xBorder;
        Color32 originalColor = image.color;
        // The colour keeps its RGB with alpha 0, so the edges fade without a colour shift.
        Color32 inv = new Color32(originalColor.r, originalColor.g, originalColor.b, 0);

		vertices.Add(CreateUIVertex(new Vector2(xMin, yMin), inv));
        vertices.Add(CreateUIVertex(new Vector2(xMinEnd, yMin), originalColor));
        vertices.Add(CreateUIVertex(new Vector2(xMid, yMaxEnd), originalColor));
        vertices.Add(CreateUIVertex(new Vector2(xMid, yMax), inv));
        vertices.Add(CreateUIVertex(new Vector2(xMid, yMaxEnd), originalColor));
        vertices.Add(CreateUIVertex(new Vector2(xMid, yMax), inv));
        vertices.Add(CreateUIVertex(new Vector2(xMax, yMin), inv));
        vertices.Add(CreateUIVertex(new Vector2(xMaxEnd, yMin), originalColor));
        vertices.Add(CreateUIVertex(new Vector2(xMinEnd, yMin), originalColor));
        vertices.Add(CreateUIVertex(new Vector2(xMaxEnd, yMin), originalColor));
        vertices.Add(CreateUIVertex(new Vector2(xMid, yMaxEnd), originalColor));
        vertices.Add(CreateUIVertex(new Vector2(xMid, yMaxEnd), originalColor));
    }

    private UIVertex CreateUIVertex(Vector3 position, Color color)
    {
        return new UIVertex()
        {
            position = position,
            color = color,
            normal = new Vector3(0, 0, 1),
            uv0 = Vector2.zero
        };
    }
}
