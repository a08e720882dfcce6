/*
 * Intersects two infinite lines by Cramer's rule, each line given as a point and a direction, with
 * optional debug drawing.
 */
using UnityEngine;
using UnityEngine.UI;

public static class LineUtility
{
	public static bool TryGetIntersection(Vector2 p0, Vector2 d0, Vector2 p1, Vector2 d1, out Vector2 point, bool isDebugEnabled = false)
	{
		point = new Vector2();
		float a0 = d0.y;
	    float b0 = -d0.x;
	    float c0 = a0 * p0.x + b0 * p0.y;

	    float a1 = d1.y;
	    float b1 = -d1.x;
	    float c1 = a1 * p1.x + b1 * p1.y;

		//determinant
		float det = a0 * b1 - a1 * b0;            
		if(isDebugEnabled)
		{
			Debug.DrawLine(p0, p0 - d0, Color.red);
			Debug.DrawLine(p1, p1 + d1, Color.blue);
		}		                				
		// Only an exact zero counts as parallel, and in that case point stays zero.
		if(det == 0)
		{			
			// lines are parallel
			return false;
		}

		// p0 (0,0) along (1,0) and p1 (2,-1) along (0,1) give det 1 and point (2,0).
		point.x = (b1 * c0 - b0 * c1) / det;
		point.y = (a0 * c1 - a1 * c0) / det;				
		if(isDebugEnabled)
		{
			CDebug.DrawRectangle(point, new Vector2(0.1f, 0.1f), Color.green);
		}
		return true;		
	}	
}
