/*
 * Places this object once, at Start, on one of nine anchor points of the camera's visible area,
 * plus a world-space offset. Refresh turns the screen's corners into world points and takes their
 * midpoint. The anchor then picks min, center or max on each axis, and z is kept.
 */
using UnityEngine;

public class PositionCorner : MonoBehaviour
{
	[SerializeField]
	[HeaderAttribute("Camera")]
	private Camera targetCamera;
	
	[SerializeField]
	[HeaderAttribute("Options")]
	private TextAnchor anchor = TextAnchor.LowerLeft;
	
	[SerializeField]
	private Vector2 offset = Vector2.zero;
	
	void Start()
	{		
		Refresh();
	}

	void Refresh()
	{
		// With no camera assigned, the main camera is used and kept for later calls.
		if(targetCamera == null)
		{
			targetCamera = Camera.main;
		}

		// Screen pixel (0,0) is the bottom-left corner, so min is the lower-left world point and
		// max the upper-right.
		Vector2 min = targetCamera.ScreenToWorldPoint(Vector3.zero);
		Vector2 max = targetCamera.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height, 0));
		// For min (-5,-3) and max (5,3), UpperRight with offset (-1,-1) lands at (4,2).
		Vector2 center = new Vector2(min.x+(max.x-min.x)*0.5f, min.y+(max.y-min.y)*0.5f);

		switch(anchor)
		{
			case TextAnchor.LowerCenter:
				transform.position = new Vector3(center.x + offset.x, min.y + offset.y, transform.position.z);
				break;
			case TextAnchor.LowerLeft:
				transform.position = new Vector3(min.x + offset.x, min.y + offset.y, transform.position.z);
				break;
			case TextAnchor.LowerRight:
				transform.position = new Vector3(max.x + offset.x, min.y + offset.y, transform.position.z);
				break;
			case TextAnchor.MiddleCenter:
				transform.position = new Vector3(center.x + offset.x, center.y + offset.y, transform.position.z);
				break;
			case TextAnchor.MiddleLeft:
				transform.position = new Vector3(min.x + offset.x, center.y + offset.y, transform.position.z);
				break;
			case TextAnchor.MiddleRight:
				transform.position = new Vector3(max.x + offset.x, center.y + offset.y, transform.position.z);
				break;
			case TextAnchor.UpperCenter:
				transform.position = new Vector3(center.x + offset.x, max.y + offset.y, transform.position.z);
				break;
			case TextAnchor.UpperLeft:
				transform.position = new Vector3(min.x + offset.x, max.y + offset.y, transform.position.z);
				break;
			case TextAnchor.UpperRight:
				transform.position = new Vector3(max.x + offset.x, max.y + offset.y, transform.position.z);
				break;
		}				
	}
}
