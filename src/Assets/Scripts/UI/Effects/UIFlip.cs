/*
 * Mirrors an Image's texture horizontally, vertically or both without moving any vertex.
 * ModifyVertices takes the UV bounding box from GetUVMinMax and reflects every uv0 inside it on
 * each enabled axis. SetFlipX and SetFlipY change a flag at run time and mark the vertices dirty,
 * so the graphic is rebuilt with the new setting.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class UIFlip : BaseVertexEffect
{
    [SerializeField]
    private bool flipX;
    [SerializeField]
    private bool flipY;

    public override void ModifyVertices(List<UIVertex> vertices)
    {
        Vector4 uvMinMax = GetUVMinMax(vertices);
        Vector2 uvDelta = new Vector2(uvMinMax.z - uvMinMax.x, uvMinMax.w - uvMinMax.y);

        for(int i = 0; i < vertices.Count; i++)
        {
            UIVertex element = vertices[i];
            Vector2 uv = element.uv0;
            
            if(flipX)
                uv.x = uvMinMax.x + uvDelta.x * (1f - (uv.x - uvMinMax.x) / uvDelta.x);
            if(flipY)
                uv.y = uvMinMax.y + uvDelta.y * (1f - (uv.y - uvMinMax.y) / uvDelta.y);

            element.uv0 = uv;
            // UIVertex is a struct, so the edited copy must be stored back into the list.
            vertices[i] = element;
        }
    }

    private Vector4 GetUVMinMax(List<UIVertex> vertices)
    {
        Vector4 uvMinMax = new Vector4(1f, 1f, 0f, 0f);

        for(int i = 0; i < vertices.Count; i++)
        {
            UIVertex element = vertices[i];
            if(element.uv0.x < uvMinMax.x)
                uvMinMax.x = element.uv0.x;
            if(element.uv0.x > uvMinMax.z)
                uvMinMax.z = element.uv0.x;

            if(element.uv0.y < uvMinMax.y)
                uvMinMax.y = element.uv0.y;
            if(element.uv0.y > uvMinMax.w)
                uvMinMax.w = element.uv0.y;
        }

        return uvMinMax;
    }

    public void SetFlipX(bool flip)
    {
        flipX = flip;
        graphic.SetVerticesDirty();
    }

    public void SetFlipY(bool flip)
    {
        flipY = flip;
        graphic.SetVerticesDirty();
    }
}
