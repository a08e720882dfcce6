/*
 * Replaces an Image's mesh with three quads: a copy of the sprite's leftmost fillUvMinX fraction
 * at the rect's left end, a mirrored copy at its right end, and a strip between them. The strip
 * samples the sprite from fillUvMinX to fillUvMaxX. AddVertices emits each quad and CreateVertex
 * builds its vertices. The Image needs a sprite.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class UIMirror : BaseVertexEffect
{
    [SerializeField]
    private bool isXFlipped;
    [SerializeField]
    private float fillUvMinX = 1f;
    [SerializeField]
    private float fillUvMaxX = 1f;

    public override void ModifyVertices(List<UIVertex> vertices)
    {
        vertices.Clear();

        Image img = GetComponent<Image>();
        RectTransform rt = GetComponent<RectTransform>();
        float uvMinX = (img.sprite.textureRect.xMin) / (float)img.sprite.texture.width;
        // Example: a 64-pixel-wide region at x 0 of a 128-pixel texture with fillUvMinX 0.5 gives
        // uvMinX 0 and uvMaxX 0.25.
        float uvMaxX = uvMinX + (img.sprite.textureRect.xMax - img.sprite.textureRect.xMin) * fillUvMinX / (float)img.sprite.texture.width;
        float uvMinY = img.sprite.textureRect.yMin / (float)img.sprite.texture.height;
        float uvMaxY = img.sprite.textureRect.yMax / (float)img.sprite.texture.height;

        Vector2 uvMin = new Vector2(uvMinX, uvMinY);
        Vector2 uvMax = new Vector2(uvMaxX, uvMaxY);

        // Swapping here makes the left copy the mirrored one and the right copy the plain one.
        if(isXFlipped)
        {
            float tempX = uvMin.x;
            uvMin.x = uvMax.x;
            uvMax.x = tempX;
        }

        // Draw left UIVertices
        float aspectRatio = img.sprite.textureRect.width * fillUvMinX / img.sprite.textureRect.height;
        Vector2 min = rt.rect.min;
        // Side quads are as tall as the rect and as wide as the sampled portion's aspect ratio
        // requires.
        Vector2 max = min + new Vector2(rt.rect.height * aspectRatio, rt.rect.height);
        AddVertices(vertices, min, max, uvMin, uvMax, img.color);

        // Draw right UIVertices
        max = rt.rect.max;
        min = max - new Vector2(rt.rect.height * aspectRatio, rt.rect.height);
        float tempUvX = uvMin.x;
        uvMin = new Vector2(uvMax.x, uvMin.y);
        uvMax = new Vector2(tempUvX, uvMax.y);
        AddVertices(vertices, min, max, uvMin, uvMax, img.color);

        // Fill missing
        min = vertices[3].position;
        // The strip runs from the left quad's bottom-right corner (vertex 3) to the right quad's
        // top-left corner (vertex 5), filling the gap between the two copies.
        max = vertices[5].position;
        // With both fractions at their default of 1 the strip's UV width is zero, so it stretches
        // the region's rightmost column.
        uvMinX = (img.sprite.textureRect.xMin + (img.sprite.textureRect.xMax - img.sprite.textureRect.xMin) * fillUvMinX) / (float)img.sprite.texture.width;
        uvMaxX = (img.sprite.textureRect.xMin + (img.sprite.textureRect.xMax - img.sprite.textureRect.xMin) * fillUvMaxX) / (float)img.sprite.texture.width;
        uvMin = new Vector2(uvMinX, uvMin.y);
        uvMax = new Vector2(uvMaxX, uvMax.y);
        AddVertices(vertices, min, max, uvMin, uvMax, img.color);
    }

    private void AddVertices(List<UIVertex> vertices, Vector2 minPos, Vector2 maxPos, Vector2 uvMin, Vector2 uvMax, Color32 color)
    {
        // Corners are added bottom-left, top-left, top-right, bottom-right; the fill step depends
        // on this order for indices 3 and 5.
        vertices.Add(CreateVertex(minPos, uvMin, color));
        vertices.Add(CreateVertex(new Vector2(minPos.x, maxPos.y), new Vector2(uvMin.x, uvMax.y), color));
        vertices.Add(CreateVertex(new Vector2(maxPos.x, maxPos.y), uvMax, color));
        vertices.Add(CreateVertex(new Vector2(maxPos.x, minPos.y), new Vector2(uvMax.x, uvMin.y), color));
    }

    private UIVertex CreateVertex(Vector2 position, Vector2 uv, Color32 color)
    {
        return new UIVertex()
        {
            position = position,
            uv0 = uv,
            color = color,
            normal = new Vector3(0f, 0f, 1f)
        };
    }
}
