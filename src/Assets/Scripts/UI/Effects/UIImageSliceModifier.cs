/*
 * Rescales the borders of a 9-sliced Image. ModifyVertices acts only on a sliced Image with a
 * sprite and exactly 36 vertices, and it clamps modifier with CalculateMaxValue. It then calls
 * AdjustCorners once per corner, which shifts that corner's inner vertices along the
 * reference-to-corner line through AdjustVertices and AdjustVertex.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class UIImageSliceModifier : BaseVertexEffect
{
    [Header("Modifier")]
    [SerializeField]
    private float modifier = 1f;

    public override void ModifyVertices(List<UIVertex> vs)
    {
        Image image = GetComponent<Image>();

        if (image == null || graphic.canvas == null || image.sprite == null || image.type != Image.Type.Sliced || vs.Count != 36)
            return;

        // The clamped value is written back to the serialized field. It works as a border
        // multiplier: the reference vertex ends at corner + (reference − corner) × modifier, so 1
        // keeps the border, 0 collapses it onto the corner and 2 doubles it.
        modifier = Mathf.Clamp(modifier, 0f, CalculateMaxValue(image.sprite));
        float scale = 1f - modifier;
        scale = scale <= 1f ? scale : 1f;
        // TL
        AdjustCorners(vs, vs[0], vs[2], scale, new int[] { 2, 7, 13, 16 }, new int[] { 3, 12 }, new int[] { 1, 4 });
        // BR
        AdjustCorners(vs, vs[27], vs[25], scale, new int[] { 25, 28, 14, 19 }, new int[] { 15, 24 }, new int[] { 26, 31 });
        // TR
        AdjustCorners(vs, vs[9], vs[11], scale, new int[] { 11, 20, 17, 6 }, new int[] { 10, 21 }, new int[] { 8, 5 });
        // BL
        AdjustCorners(vs, vs[34], vs[32], scale, new int[] { 32, 23, 29, 18 }, new int[] { 22, 33 }, new int[] { 30, 35 });
    }

    private void AdjustCorners(List<UIVertex> vertices, UIVertex corner, UIVertex reference, float value, int[] adjust, int[] adjustXOnly, int[] adjustYOnly)
    {
        // corner and reference are copies taken before any edit. The four calls' index lists are
        // disjoint and never contain another call's corner or reference, so every vertex moves
        // once, from its original position.
        Vector3 direction = corner.position - reference.position;
        direction *= value;
        AdjustVertices(vertices, adjust, direction);
        // Vertices in these lists move only horizontally or only vertically.
        AdjustVertices(vertices, adjustXOnly, new Vector3(direction.x, 0f));
        AdjustVertices(vertices, adjustYOnly, new Vector3(0f, direction.y));
    }

    private void AdjustVertices(List<UIVertex> vertices, int[] indices, Vector3 direction)
    {
        for(int i = 0; i < indices.Length; i++)
            AdjustVertex(vertices, indices[i], direction);
    }

    private void AdjustVertex(List<UIVertex> vertices, int index, Vector3 direction)
    {
        UIVertex element = vertices[index];
        element.position += direction;
        vertices[index] = element;
    }

    private float CalculateMaxValue(Sprite sprite)
    {
        RectTransform rt = GetComponent<RectTransform>();
        float scale = graphic.canvas.referencePixelsPerUnit / sprite.pixelsPerUnit;
        float borderL = sprite.border.x * scale;
        float borderB = sprite.border.y * scale;
        float borderR = sprite.border.z * scale;
        float borderT = sprite.border.w * scale;
        // Example: reference and sprite both at 100 pixels per unit give scale 1, and a 200-wide
        // rect with 20-pixel left and right borders allows a modifier up to 5, where the two
        // borders together fill the width.
        float maxX = rt.rect.width / (borderL + borderR);
        float maxY = rt.rect.height / (borderB + borderT);
        return Mathf.Min(maxX, maxY);
    }
}
