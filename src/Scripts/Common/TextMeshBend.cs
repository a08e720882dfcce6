/*
 * Builds a text mesh from a font's glyphs on Awake and on each SetText, optionally aligned and
 * bent into an arc. Refresh sizes its arrays by how many glyphs the font can supply and lays quads
 * left to right from x 0 through AddQuad. It then shifts them for alignment, bends them, and
 * replaces the mesh contents. Characters with no glyph still move the pen but get no quad, so the
 * quads stay packed.
 */
using UnityEngine;

[RequireComponent(typeof(MeshRenderer), typeof(MeshFilter))]
public class TextMeshBend : MonoBehaviour
{
	[SerializeField]
	private Font					font;

	[SerializeField]
	private TextAlignment			alignment;

	[SerializeField][HeaderAttribute("Bend")]
	private bool 					useBend;
	
	[HeaderAttribute("Text")][SerializeField]
	private string 					text = string.Empty;

	[SerializeField]
	private Color32					color = new Color32(255, 255, 255, 255);

	[SerializeField][HeaderAttribute("Spacing")]
	private float					spacingLetter = 1;

	[SerializeField]
	private float					spacing = 1.0f;

	[SerializeField][HeaderAttribute("Options")]
	private float					scale = 1.0f;
	
	[SerializeField]
	private float					bendAngle = 100;

	void Awake()
	{
		Refresh();
	}

	public void SetText(string text)
	{
		this.text = text;
		Refresh();
	}

	void Refresh()
	{
		// With no font, nothing is built and the mesh keeps its old contents.
		if(font == null)
		{
			return;
		}
		MeshRenderer meshRenderer = GetComponent<MeshRenderer>();
		meshRenderer.sharedMaterial = font.material;		
		
		MeshFilter meshFilter = GetComponent<MeshFilter>();
        Mesh mesh = meshFilter.sharedMesh;
		// A dynamic mesh is made only when the filter has none, and later calls reuse it.
		if(mesh == null)
		{
			mesh = new Mesh();
			mesh.MarkDynamic();
			meshFilter.sharedMesh = mesh;
		}			
		
		int length = text.Length;
		// This runs before the loop because, for a dynamic font, it requests the missing glyphs
		// that the loop then looks up.
		int validLength = GetValidLength(font, text);
		
		int vertexLength = validLength * 4;
		int triangleLength = validLength * 6;

        Vector3[] vs = new Vector3[vertexLength];

        Vector2[] uvs = new Vector2[vertexLength];        

        // set the Color32 for each vertex.
        Color32[] cs = new Color32[vertexLength];

        // pattern for 6 triangle indicies: 0, 1, 2, 0, 2, 3
        int[] ts = new int[triangleLength];
				          
        float x = 0;
		int textIndex = 0;
		for(int i = 0; i < length; i++)
		{
			char c = text[i];			
			CharacterInfo ci;
			bool valid = font.GetCharacterInfo(c, out ci);

			// textIndex advances only for real glyphs, matching the packed size from
			// GetValidLength.
			x += AddQuad(textIndex, c, x, ref vs, ref uvs, ref cs, ref ts);
			if(valid)
			{
				textIndex++;
			}
		}

		if(alignment == TextAlignment.Right)
		{
			AlignmentRight(vs);
		}
		else if(alignment == TextAlignment.Center)
		{
			AlignmentCenter(vs);
		}

		if(useBend)
		{
			Bend(ref vs);
		}
        
        // Assign the mesh attributes.
        mesh.Clear();
        mesh.vertices = vs;
        mesh.uv = uvs;
        mesh.colors32 = cs;
        mesh.triangles = ts;
    }
	
	float AddQuad(int index, char c, float x, ref Vector3[] vs, ref Vector2[] uvs, ref Color32[] cs, ref int[] ts)
	{
		CharacterInfo ci;
		
		// if we are unable to get info about the given character: return.
		if (font.GetCharacterInfo(c, out ci) == false)
        {
			// No quad is written, and the pen moves by spacingLetter alone.
			return spacingLetter;
		}
		
		int vertexIndex = index*4;

		vs[vertexIndex  ] = new Vector3(x+ci.minX*scale, ci.minY * scale, 0);
		vs[vertexIndex+1] = new Vector3(x+ci.minX*scale, ci.maxY * scale, 0);
		vs[vertexIndex+2] = new Vector3(x+ci.maxX*scale, ci.maxY * scale, 0);
		vs[vertexIndex+3] = new Vector3(x+ci.maxX*scale, ci.minY * scale, 0);		
		
		uvs[vertexIndex  ] = ci.uvBottomLeft;
		uvs[vertexIndex+1] = ci.uvTopLeft;
		uvs[vertexIndex+2] = ci.uvTopRight;
		uvs[vertexIndex+3] = ci.uvBottomRight;		
		
		cs[vertexIndex  ] = color;
		cs[vertexIndex+1] = color;
		cs[vertexIndex+2] = color;
		cs[vertexIndex+3] = color;
		
		int triangleIndex = index*6;

		ts[triangleIndex+0] = vertexIndex;
		ts[triangleIndex+1] = vertexIndex + 1;
		ts[triangleIndex+2] = vertexIndex + 2;
		
		ts[triangleIndex+3] = vertexIndex;
		ts[triangleIndex+4] = vertexIndex + 2;
		ts[triangleIndex+5] = vertexIndex + 3;

		// spacingLetter follows spaces and spacing follows other glyphs; advance 10, scale 0.1 and
		// spacing 1 move the pen by 2.
		float d = c.Equals(' ') ? spacingLetter : spacing;
		return d + ci.advance*scale;
	}
		
	void Bend(ref Vector3[] vs)
	{		
		Vector3 axis = new Vector3(0, 0, 1);
		
		for(int i = 0; i < vs.Length; i+=4)
		{
			Vector3 lb = vs[i+0];
			Vector3 lt = vs[i+1];
			Vector3 rt = vs[i+2];
			Vector3 rb = vs[i+3];

			// Each bottom corner rotates about the local origin by its own x times bendAngle
			// degrees, so x 0.5 with bendAngle 100 turns 50 degrees; bending after alignment makes
			// centred text curve evenly about x 0.
			Quaternion lq = Quaternion.AngleAxis(lb.x * bendAngle, axis);			
			Quaternion rq = Quaternion.AngleAxis(rt.x * bendAngle, axis);			
			vs[i+0] = lq * lb;
			vs[i+3] = rq * rb;
			
			Vector3 toward = vs[i+3] - vs[i+0];
			// The top corners are rebuilt along the perpendicular of the rotated baseline, at the
			// glyph's original height, so each quad stands upright on the arc.
			toward = new Vector3(-toward.y, toward.x, 0);
			toward.Normalize();
			toward *= (lb-lt).magnitude;

			vs[i+1] = vs[i+0] + toward;
			vs[i+2] = vs[i+3] + toward;
		}
	}
	
	static int GetValidLength(Font font, string text)
	{
		int validLength = 0;
		for(int i = 0; i< text.Length; i++)		
		{
			char c = text[i];
			CharacterInfo ci;
			
			// Only dynamic fonts can request glyphs; missing characters in other fonts are simply
			// not counted.
			if(font.dynamic && font.GetCharacterInfo(c, out ci) == false)
			{				
				font.RequestCharactersInTexture(c.ToString());
			}
			
			if (font.GetCharacterInfo(c, out ci) == true)
            {
				validLength++;
			}
		}

		return validLength;
	}

	void AlignmentRight(Vector3[] vs)
	{
		Rect rect = GetRect(vs);
			
		for(int i = 0; i < vs.Length; i++)
		{
			Vector3 v = vs[i];
			v.x -= rect.width;
			vs[i] = v;
		}
	}
	
	void AlignmentCenter(Vector3[] vs)
	{
		Rect rect = GetRect(vs);
		
		for(int i = 0; i < vs.Length; i++)
		{
			Vector3 v = vs[i];
			v.x -= rect.width * 0.5f;
			vs[i] = v;
		}
	}
	
	Rect GetRect(Vector3[] vs)
	{
		// Starting at the origin means width runs from the lesser of 0 and the leftmost x to the
		// greater of 0 and the rightmost x.
		Rect rect = new Rect(0, 0, 0, 0);
		
		for(int i = 0; i < vs.Length; i++)
		{
			Vector3 v = vs[i];
			
			if(v.x < rect.xMin) rect.xMin = v.x;
			if(v.x > rect.xMax) rect.xMax = v.x;
			if(v.y < rect.yMin) rect.yMin = v.y;
			if(v.y > rect.yMax) rect.yMax = v.y;
		}
		return rect;
	}
}
