/*
 * Builds a flat ribbon mesh along a spline through the points: a middle strip between two border
 * strips. CreateLine samples the spline at even path fractions and places six vertices across the
 * line at each sample. It then joins neighbouring samples with three quads. It writes into the
 * MeshFilter's current shared mesh, so one must already be assigned.
 */
using UnityEngine;

[RequireComponent(typeof(MeshRenderer),typeof(MeshFilter))]
public class SolidLine : MonoBehaviour
{
	[HeaderAttribute("Draw Options")]
	[SerializeField]
	private float lineWidth = 0.2f;
	
	[SerializeField]
	private float lineUModifier = 1f;
	
	[SerializeField]
	private float lineUBorder = 0.1f;
	
	[HeaderAttribute("Points")]
	[SerializeField]
	private Vector3[] points = new Vector3[0];
	
	[RangeAttribute(2,256)]
	[SerializeField]
	private int samples = 2;	
	
	public void CreateLine()
	{
		if(points.Length < 2) return;
		
		//매쉬 피겨로 샘플 생성
		Vector3[] spoints = new Vector3[points.Length+2];
		System.Array.Copy(points, 0, spoints, 1, points.Length);				
		// The first and last points are repeated, giving the spline one extra point at each end.
		spoints[0] = points[0];
		spoints[spoints.Length-1] = points[points.Length-1];
		
		GoSpline spline = new GoSpline(spoints);			
		spline.buildPath();					
				
		int totalPoints = samples*6;
		
		Vector3[] vs = new Vector3[totalPoints];
		Vector3[] ns = new Vector3[totalPoints];
		Vector2[] uvs = new Vector2[totalPoints];
		int[] ts = new int[samples*3*6];

    
		// Two samples give delta 1 and five give 0.25, so the samples cover path fractions 0 to 1.
		float delta = 1f;
		if(samples > 2)			
			delta /= (samples-1);
		
		//계산		
		Vector2 prev0 = 2f*spline.getPointOnPath(0) - spline.getPointOnPath(delta);
		// prev0 to prev2 all start at the first point mirrored away from the first step, so the
		// first sample faces the same way as the next.
		Vector2 prev1 = 2f*spline.getPointOnPath(0) - spline.getPointOnPath(delta);
		Vector2 prev2 = 2f*spline.getPointOnPath(0) - spline.getPointOnPath(delta);			
		float u = 0;
		float u0 = 0;
		float u1 = 0;
		
		Vector3 n = new Vector3(0, 0, 1);
		for(int i = 0; i < samples; i++)
		{			
			int index = i*6;
			Vector2 cur = spline.getPointOnPath(delta*i);
			Vector2 segment = cur - prev1;
			float magnitude = segment.magnitude;
			segment.Normalize();
			float lineWidth2 = lineWidth * 0.5f;
			// offset is the step's left-hand normal, half the line width long.
			Vector2 offset = new Vector2(-segment.y*lineWidth2, segment.x*lineWidth2);
			Vector3 pos0 = new Vector3(cur.x+offset.x, cur.y+offset.y, 0);
			Vector3 pos1 = new Vector3(cur.x-offset.x, cur.y-offset.y, 0);

			// Width 0.2 and border 0.1 give mod 0.8, which puts the inner vertices 0.08 from the
			// centre; v2 and v3 are stored twice so each strip gets its own UVs.
			float mod = 1- lineUBorder * 2;
			Vector3 v1 = new Vector3(cur.x+offset.x, cur.y+offset.y, 0);
			Vector3 v2 = new Vector3(cur.x+offset.x*mod, cur.y+offset.y*mod, 0);
			Vector3 v3 = new Vector3(cur.x-offset.x*mod, cur.y-offset.y*mod, 0);
			Vector3 v4 = new Vector3(cur.x-offset.x, cur.y-offset.y, 0);
			vs[index] = v1;
			vs[index+1] = v2;
			vs[index+2] = v2;
			vs[index+3] = v3;
			vs[index+4] = v3;
			vs[index+5] = v4;

            			
			ns[index] = n;
			ns[index+1] = n;
			ns[index+2] = n;
			ns[index+3] = n;
			ns[index+4] = n;
			ns[index+5] = n;
			
			// V spans 0 to border, border to 1-border, and 1-border to 1 across the strips; U is
			// distance travelled so far along the near edge, centre line or far edge, times
			// lineUModifier.
			Vector2 uv0 = new Vector2(u*lineUModifier, 0);
			Vector2 uv1 = new Vector2(u*lineUModifier, lineUBorder);
			Vector2 uv2 = new Vector2(u0*lineUModifier, lineUBorder);
			Vector2 uv3 = new Vector2(u0*lineUModifier, 1-lineUBorder);
			Vector2 uv4 = new Vector2(u1*lineUModifier, 1-lineUBorder);
			Vector2 uv5 = new Vector2(u1*lineUModifier, 1);
			uvs[index] = uv0;
			uvs[index+1] = uv1;
			uvs[index+2] = uv2;
			uvs[index+3] = uv3;
			uvs[index+4] = uv4;
			uvs[index+5] = uv5;
			
			
			u += (prev0-(Vector2)pos0).magnitude;
			u0 += magnitude;
			u1 += (prev2-(Vector2)pos1).magnitude;
			prev0 = pos0;
			prev1 = cur;
			prev2 = pos1;
		}
		
		for(int i = 0; i < samples-1; i++)
		{						
			// Segment i links sample i's six vertices to the next sample's, six indices on, using
			// one pair per strip.
			int lb = (i+0)*6;
			
			int index = i*18;
			ts[index+0] = lb+6;
			ts[index+1] = lb+1;
			ts[index+2] = lb+0;

			ts[index+3] = lb+1;
			ts[index+4] = lb+6;
			ts[index+5] = lb+7;

			ts[index+6] = lb+9;
			ts[index+7] = lb+3;
			ts[index+8] = lb+2;
			
			ts[index+9] = lb+2;
			ts[index+10] = lb+8;
			ts[index+11] = lb+9;
			
			ts[index+12] = lb+10;
			ts[index+13] = lb+5;
			ts[index+14] = lb+4; 
			
			ts[index+15] = lb+5; 
			ts[index+16] = lb+10;
			ts[index+17] = lb+11;
		}				
		MeshFilter mf = GetComponent<MeshFilter>();
        Mesh mesh = mf.sharedMesh;
        mesh.Clear();
        mesh.vertices = vs;
		mesh.normals = ns;
        mesh.uv = uvs;
        mesh.triangles = ts;
	}
}
