/*
 * Replaces an Image's mesh with the triangles of a Mesh asset, centred on the mesh bounds and
 * scaled to the rect. Each triangle becomes four vertices, the fourth repeating the third.
 * CreateVertex assembles each one from the mesh data, the public UV offsets and the Image colour.
 * Without a mesh the incoming vertices are left untouched.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

[RequireComponent(typeof(RectTransform), typeof(Image))]
public class UIMesh : BaseVertexEffect
{
    [Header("Mesh")]
    [SerializeField]
    private Mesh mesh;

    [Header("UV Modifications")]
    public Vector2 uv1Modifier = Vector2.zero;
    public Vector2 uv2Modifier = Vector2.zero;

    public override void ModifyVertices(List<UIVertex> vertices)
    {
        if(mesh == null)
            return;

        Image img = GetComponent<Image>();

        vertices.Clear();

        // Each of these Mesh properties returns a new array, so they are read once here instead of
        // inside the loop.
        Vector3[] meshVertices = mesh.vertices;
        int[] meshTriangles = mesh.triangles;
        Vector3[] meshNormals = mesh.normals;
        Vector2[] meshUv0 = mesh.uv;
        Vector2[] meshUv1 = mesh.uv2;
        Color32[] meshColors = mesh.colors32;
        Color32 imgColor = img.color;

        RectTransform imgRt = GetComponent<RectTransform>();
        float wScale = imgRt.rect.width / mesh.bounds.size.x;
        float hScale = imgRt.rect.height / mesh.bounds.size.y;
        // Example: a 200×100 rect over 2×2 bounds gives wScale 100, hScale 50 and depth 100; with
        // preserveAspect all three become 50, so the mesh fits inside.
        float dScale = Mathf.Max(wScale, hScale);

        if(img.preserveAspect)
        {
            float ratioScale = Mathf.Min(wScale, hScale);
            dScale = ratioScale;
            hScale = ratioScale;
            wScale = ratioScale;
        }

        // Missing channels fall back: uv0 and uv1 to (0,0), the normal to +z, and the colour to
        // the Image colour alone.
        bool hasUv0 = meshUv0.Length != 0;
        bool hasUv1 = meshUv1.Length != 0;
        bool hasColors = meshColors.Length != 0;
        bool hasNormals = meshNormals.Length != 0;
        Vector2 defaultUv1 = new Vector2(0f, 0f);
        Vector3 defaultNormal = new Vector3(0f, 0f, 1f);
        Vector3 center = mesh.bounds.center;

        // Multiple triangles
        for(int i = 0, l = 2; i < meshTriangles.Length; i += 3, l += 4)
        {
            // Adds the three vertices of the triangle to the list
            for(int j = 0; j < 3; j++)
            {
                // Triangle k writes output vertices 4k to 4k+3, and l = 4k+2 points at its third
                // corner, which the padding copy repeats.
                int index = meshTriangles[i + j];

                // uv2Modifier offsets mesh.uv2, which is stored in uv1, while uv1Modifier offsets
                // mesh.uv, which is stored in uv0.
                Vector2 uv1 = hasUv1 ? meshUv1[index] + uv2Modifier : defaultUv1;
                Color32 color = hasColors ? meshColors[index].Multiply(imgColor) : imgColor;
                Vector3 normal = hasNormals ? meshNormals[index] : defaultNormal;
                Vector3 vertPosition = meshVertices[index];
                vertPosition.x = (vertPosition.x - center.x) * wScale;
                vertPosition.y = (vertPosition.y - center.y) * hScale;
                vertPosition.z = (vertPosition.z - center.z) * dScale;

                vertices.Add(CreateVertex(
                    vertPosition,
                    normal,
                    hasUv0 ? meshUv0[index] + uv1Modifier : defaultUv1,
                    uv1,
                    color));
            }

            // Adds another vertex that matches the third vertex of the triangle
            vertices.Add(vertices[l]);
        }
    }

    private static UIVertex CreateVertex(Vector3 position, Vector3 normal, Vector2 uv0, Vector2 uv1, Color32 color)
    {
        return new UIVertex()
        {
            position = position,
            uv0 = uv0,
            uv1 = uv1,
            color = color,
            normal = normal
        };
    }
}
