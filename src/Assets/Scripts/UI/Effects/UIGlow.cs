/*
 * Replaces an Image's mesh with a radial glow: a fan of slices around the rect's centre, with a
 * rim on the ellipse inscribed in the rect. Each slice has a solid inner part, coloured color0 at
 * the centre and color1 at a ring scaled by intensity. It also has a band that fades from color1
 * to color2 out to the rim. CalculatePosition gives the rim points and Create builds each vertex.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class UIGlow : BaseVertexEffect
{
    [SerializeField]
    [Range(0f, 1f)]
    private float intensity;
    [SerializeField]
    private float startAngle;

    [SerializeField]
    [Header("Colors")]
    private Color32 color0 = new Color32(255, 255, 255, 255);
    [SerializeField]
    private Color32 color1 = new Color32(255, 255, 255, 128);
    [SerializeField]
    private Color32 color2 = new Color32(255, 255, 255, 0);

    [SerializeField]
    [Header("Options")]
    private int segments = 32;
    [Range(0f, 1f)]
    [SerializeField]
    private float range = 1f;

    public override void ModifyVertices(List<UIVertex> vertices)
    {
        RectTransform rt = GetComponent<RectTransform>();
        Image img = GetComponent<Image>();

        vertices.Clear();

        Color32 originalColor0 = color0.Multiply(img.color);
        Color32 originalColor1 = color1.Multiply(img.color);
        Color32 originalColor2 = color2.Multiply(img.color);

        float wExtent = rt.rect.width * 0.5f;
        float hExtent = rt.rect.height * 0.5f;
        float totalAngle = 360f * range;
        Vector3 axis = new Vector3(0, 0, 1);
        // With range 1 and 32 segments each slice spans 11.25 degrees; range 0.5 covers only half
        // the circle.
        float segmentAngle = totalAngle / segments;
        // Eight vertices per slice, laid out as two four-vertex quads.
        UIVertex[] verts = new UIVertex[segments * 8];
        Vector3 innerStart = Vector3.zero;
        Vector3 outerStart = CalculatePosition(startAngle, axis, wExtent, hExtent);
        Vector3 outerPrev = outerStart * intensity;
        
        for(int i = 1, v = 0; i <= segments; i++, v += 8)
        {
            Vector3 outerNext = CalculatePosition(startAngle + segmentAngle * i, axis, wExtent, hExtent);
            Vector3 outerCurr = outerNext * intensity;
            
            // The centre is repeated, so the first quad collapses into the triangle from the
            // centre to the previous and current inner points.
            verts[v + 0] = Create(innerStart, originalColor0);
            verts[v + 1] = Create(innerStart, originalColor0);
            verts[v + 2] = Create(outerPrev, originalColor1);
            verts[v + 3] = Create(outerCurr, originalColor1);
            // The second quad is the band between the inner ring (outerPrev, outerCurr) and the
            // rim (outerNext, outerStart).
            verts[v + 4] = Create(outerPrev, originalColor1);
            verts[v + 5] = Create(outerCurr, originalColor1);
            verts[v + 6] = Create(outerNext, originalColor2);
            verts[v + 7] = Create(outerStart, originalColor2);

            // Rim and inner points carry over, so neighbouring slices share their edges.
            outerStart = outerNext;
            outerPrev = outerCurr;
        }
        
        vertices.AddRange(verts);
    }

    private static Vector3 CalculatePosition(float angle, Vector3 axis, float wExtent, float hExtent)
    {
        // Angle 0 gives the top of the rect and positive angles turn counter-clockwise, so 90
        // gives (−wExtent, 0).
        Vector3 pos = Quaternion.AngleAxis(angle, axis) * Vector3.up;
        pos.x *= wExtent;
        pos.y *= hExtent;
        return pos;
    }

    private static UIVertex Create(Vector3 position, Color32 color)
    {
        return new UIVertex()
        {
            position = position,
            normal = new Vector3(0, 0, 1),
            color = color
        };
    }
}
