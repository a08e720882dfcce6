/*
 * Builds a ribbon mesh point by point. BeginDraw records the start point. Each AddPoint appends a
 * four-vertex quad for the segment from the previous point and, from the second segment on, joint
 * geometry chosen by connectionType. EndDraw appends a cap segment of endLength along the last
 * direction. Geometry accumulates in the serialized lists and reaches the Mesh only when Redraw
 * copies it over; each vertex stores in z the scaled time since BeginDraw, while Update sends the
 * current scaled time to the material as _CTime.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Builds a line mesh from the points added between BeginDraw and EndDraw.
/// HasEnded tells whether the line was finished.
/// </summary>
[RequireComponent (typeof (MeshRenderer))]
[RequireComponent (typeof (MeshFilter))]
public class ContinuousLine : MonoBehaviour
{
	[Header ("Draw Conditions")]
	[SerializeField] private float lineWidth = 0.2f;
	/// <summary>
	/// Distance over which the u coordinate ramps from 0 up to tailMaxUValue at the start of the
	/// line; see GetU.
	/// </summary>
	[SerializeField] private float startLength = 0.2f;
	/// <summary>
	/// Length of the cap segment EndDraw appends, and the distance over which the cap's u runs from
	/// the last body u to 1.
	/// </summary>
	[SerializeField] private float endLength = 0.2f;
	/// <summary>
	/// Threshold on the sine of the turn between two segments, below which no joint is built; 0.01
	/// is a turn of about 0.57 degrees, and near-reversals also fall under it.
	/// </summary>
	[SerializeField] private float parallelCloseness = 0.01f;
	/// <summary>
	/// Step in degrees between arc vertices of a Rounded joint; it must be positive for the arc
	/// loop to end.
	/// </summary>
	[SerializeField] private float angleRoundness = 5f;
	
	[Header ("Draw options")]
	[SerializeField] private ConnectionType connectionType;
	
	[Header ("Texture Usage")]
	[SerializeField] private float tailMaxUValue = 0.25f;
	/// <summary>
	/// Scales elapsed time both in the vertex z stamps and in the _CTime value Update sends.
	/// </summary>
	[SerializeField] private float fadeInSpeed = 1f;
	
	/// <summary>
	/// Sum of all segment lengths, the end cap included.
	/// </summary>
	[SerializeField, HideInInspector] private float _length;
	
	[SerializeField, HideInInspector] public bool isDebugEnabled = false;
	
	[SerializeField, HideInInspector] private List<Vector3> vertices = new List<Vector3> (128);
	[SerializeField, HideInInspector] private List<int> triangles = new List<int> (256);
	[SerializeField, HideInInspector] private List<Vector2> uvs = new List<Vector2> (128);
	[SerializeField, HideInInspector] private List<Color32> colors32 = new List<Color32> (128);
	/// <summary>
	/// Every point given to BeginDraw and AddPoint, plus the cap point EndDraw adds; OnValidate
	/// replays them to rebuild the mesh.
	/// </summary>
	[SerializeField, HideInInspector] private List<Vector2> points = new List<Vector2> (32);
	
	[SerializeField, HideInInspector] private Vector2 previousPoint = Vector2.zero;
	/// <summary>
	/// Unit direction of the last segment; zero before any segment and after a repeated point.
	/// </summary>
	[SerializeField, HideInInspector] private Vector2 previousDirection = Vector2.zero;
	/// <summary>
	/// When true, addedVerticeCount joint vertices were appended after the last segment's quad, and
	/// GetVertexIndex shifts back by that count to reach the quad's corners.
	/// </summary>
	[SerializeField, HideInInspector] private bool addedAdditionalVertex;
	[SerializeField, HideInInspector] private int addedVerticeCount;
	
	[Header ("Custom")]
	[SerializeField] private bool useCustomMesh = false;
	[SerializeField] private Mesh customMesh;
	
	
	[SerializeField, HideInInspector] Mesh mesh;
	[SerializeField,HideInInspector] MeshFilter meshFilter;
	[SerializeField,HideInInspector] MeshRenderer meshRenderer;
	
	
	
	[SerializeField, HideInInspector] bool _hasEnded = false;

	/// <summary>
	/// u at the end of the last segment, used as the starting u of the end cap.
	/// </summary>
	float currentU;
	
	public float Length
	{
		get
		{
			return _length;
		}
	}


	public bool HasEnded
	{
		get
		{
			return _hasEnded;
		}
	}
	
	private Material copyMaterial;
	private int propertyId;
	private float startTime;
	
	void Awake()
	{	
		// A custom mesh flag with no mesh assigned falls back to a generated mesh.
		useCustomMesh = useCustomMesh && customMesh != null;
		
		if(useCustomMesh)
		{
			customMesh.MarkDynamic ();
			// The custom mesh asset is written to directly and, unlike the generated mesh, is not
			// destroyed in OnDestroy.
			mesh = customMesh;
		}
		else
		{
			mesh = new Mesh();
			mesh.MarkDynamic ();
		}
		
		meshFilter = GetComponent<MeshFilter>();
		meshFilter.sharedMesh = mesh;
		
		meshRenderer = GetComponent<MeshRenderer>();
		
		if(meshRenderer.sharedMaterial != null)
		{
			// Update writes _CTime to sharedMaterial, so a per-instance copy keeps other renderers
			// using the same material asset from receiving this line's time.
			copyMaterial = new Material(meshRenderer.sharedMaterial);
			meshRenderer.sharedMaterial = copyMaterial;
		}
		
		propertyId = Shader.PropertyToID("_CTime");
	}
	
	void OnDestroy()
	{
		if(copyMaterial != null)
			Destroy(copyMaterial);
		
		meshFilter.sharedMesh = null;
		
		if(!useCustomMesh)
			Destroy(mesh);
	}
	
	
	
	/// <summary>
	/// Redraws this instance.
	/// Used to update lines with changes before playing mode
	/// in ExecuteInEditMode scripts.
	/// For example you change the lineWidth before enter play mode.
	/// </summary>
	void OnValidate()
	{
		if(points.Count == 0)
			return;
		
		// Copied first because Clear empties points.
		List<Vector2> cachedPoints = new List<Vector2> (points);
		bool previousHasEnded = _hasEnded;
		
		// takes care of removing last vertice if it has ended
		// by adding again that vertice if it has ended
		if(previousHasEnded)
			cachedPoints.RemoveAt (cachedPoints.Count - 1);
		
		// Clear wipes the lists because BeginDraw does not; BeginDraw then resets startTime, so
		// rebuilt vertices carry times measured from this rebuild rather than from the original
		// drawing.
		Clear ();
		
		// start drawing
		BeginDraw (cachedPoints[0]);
		for(int i = 1; i < cachedPoints.Count; i++)
		{
			AddPoint (cachedPoints[i]);	
		}
		
		// end drawing
		if(previousHasEnded)
			EndDraw ();
		
		Redraw ();
	}
	
	void Update()
	{
		if(!meshRenderer.enabled)
			return;
		
		// Same formula as the vertex z stamps, so _CTime and the stamps share one time base.
		float time = (Time.time - startTime) * fadeInSpeed;
		meshRenderer.sharedMaterial.SetFloat (propertyId, time);
	}
	
	/// <summary>
	/// Adds the first point in the line and prepares
	/// the line to draw
	/// </summary>
	/// <param name="point">Point.</param>
	public void BeginDraw (Vector2 point)
	{
		// Resets per-line state but leaves vertices, triangles, uvs and colors untouched, so an
		// earlier line's geometry remains unless Clear runs first.
		previousPoint = point;
		
		_length = 0f;
		addedAdditionalVertex = false;
		addedVerticeCount = 0;
		_hasEnded = false;
		
		startTime = Time.time;
		
		points.Clear ();
		points.Add (point);
	}
	
	/// <summary>
	/// Prepares the end part of the line and changes _hasEnded to true
	/// </summary>
	public void EndDraw ()
	{
		// The cap runs from the last point endLength further along the last segment's direction,
		// and GetU ramps its u to 1.
		AddPoint (previousPoint + previousDirection * endLength, true);
		_hasEnded = true;
	}
	
	/// <summary>
	/// Adds the point.
	/// </summary>
	/// <param name="point">Point.</param>
	public void AddPoint (Vector2 point)
	{
		AddPoint (point, false);
	}
	
	/// <summary>
	/// Adds a point to the line.
	/// </summary>
	void AddPoint (Vector2 point, bool isEnd)
	{
		points.Add(point);
		
		// normalized difference vector between two points
		Vector2 dif = point - previousPoint;
		float difMag = dif.magnitude;
		// Unity's Normalize leaves a near-zero vector at zero, so a repeated point yields a
		// collapsed quad and a zero previousDirection.
		dif.Normalize();
		
		// half of the line width
		float width = lineWidth * 0.5f;
		// Half-width perpendicular, dif turned 90 degrees counterclockwise; the + corners lie on
		// that side and the - corners on the other.
		Vector2 lineVector = new Vector2(-dif.y * width, dif.x * width);

		// the z value holds the time the segment was added
		float time = (Time.time - startTime) * fadeInSpeed;
		// Corner order is start +, start -, end +, end -; the joint code depends on it when it
		// counts back from vertices.Count.
		Vector3[] lineVertices = new Vector3[4]{
			new Vector3(previousPoint.x + lineVector.x, previousPoint.y + lineVector.y, time),
			new Vector3(previousPoint.x - lineVector.x, previousPoint.y - lineVector.y, time),
			new Vector3(point.x + lineVector.x, point.y + lineVector.y, time),
			new Vector3(point.x - lineVector.x, point.y - lineVector.y, time)   
		};
		
		
		int index = vertices.Count;
		
		// The two triangles share edge 1-2, walked in opposite directions, so both have the same
		// winding.
		int[] lineTriangles = new int[6]
		{ 
			index + 2, index + 1, index + 0, 
			index + 1, index + 2, index + 3 
		};
		
		// The cap measures its own length from 0 to endLength; body segments use the running
		// length.
		float s = isEnd ? 0f : _length;
		float e = isEnd ? endLength : _length + difMag;
		
		// With startLength 0.2 and tailMaxUValue 0.25, a segment from length 0.1 to 0.3 gets sU
		// 0.125 and eU 0.5.
		float sU = GetU (s, isEnd);
		float eU = GetU (e, isEnd);
		
		Vector2[] lineUVs = new Vector2[4]
		{
			new Vector2(sU, 0f), new Vector2(sU, 1f), 
			new Vector2(eU, 0f), new Vector2(eU, 1f)
		};
		// Set after both GetU calls so the cap's sU equals the previous segment's end u.
		currentU = eU;
		
		
		
		
		Color32 c = new Color32(255, 255, 255, 255);
		
		colors32.AddRange(new Color32[]{c, c, c, c});

		// adding
		vertices.AddRange(lineVertices);
		uvs.AddRange(lineUVs);
		triangles.AddRange(lineTriangles);
		_length += difMag;
		
			
		// Joints begin with the third point, since the first segment has nothing to join, and the
		// cap never gets one; the field still holds the old segment's direction here.
		if(isEnd == false && connectionType != ConnectionType.None && points.Count > 2)
			AddConnectionTriangle (previousDirection, ref dif);
		
		// Updated only after the joint, which still needs the old end point and direction.
		previousPoint = point;
		previousDirection = dif;
	}
	
	/// <summary>
	/// right is previousDirection turned 90 degrees counterclockwise, so dir is the sine of the
	/// turn, negative for a clockwise turn, and angle is its cosine.
	/// </summary>
	void AddConnectionTriangle (Vector2 previousDirection, ref Vector2 direction)
	{
		if(connectionType == ConnectionType.Connected)
		{
			// if direction is R and previousDirection is up then right is positive
			// if direction is R and previousDirection is down then right is negative
			// if direction is L and previousDirection is up then right is negative
			// if direction is L and previousDirection is down then right is positive
			Vector2 right = new Vector2(-previousDirection.y, previousDirection.x);
			float dir = Vector2.Dot (direction, right);
					
			float angle = Vector2.Dot (direction, previousDirection);
			
			// Nearly straight or reversed turns get no joint and clear the extra-vertex state, so
			// the next joint finds this quad at the end of the list.
			if(Mathf.Abs (dir) < parallelCloseness)
			{
				addedAdditionalVertex = false;
				addedVerticeCount = 0;
				return;
			}

			// A cosine below 0.5 is a turn of more than 60 degrees; a 90 degree turn, cosine 0,
			// takes the sharp path.
			if(angle < 0.5f) // sharp angle
				AddConnectionGeometryConnectedSharpAngle (previousDirection, direction);
			else
				AddConnectionGeometryBelow45 (previousDirection, direction);
		}
		else
		{
			AddConnectionGeometryRounded (previousDirection, ref direction);
		}
	}
	
	/// <summary>
	/// Miters the inner side and fills the outer gap with one triangle. On a clockwise turn, the
	/// previous end - and current start - are the inner corners and are both moved to the
	/// intersection of their edge lines; the triangle links previous end +, current start + and
	/// current start -. The other branch swaps + and -.
	/// </summary>
	void AddConnectionGeometryBelow45 (Vector2 previousDirection, Vector2 direction)
	{
		Vector2 right = new Vector2(-previousDirection.y, previousDirection.x);
		float dir = Vector2.Dot (direction, right);
		
		int[] triangles = new int[3];
		// After the second segment with no earlier joint, vertexCount is 8: previous end corners
		// are 2 and 3, current start corners 4 and 5.
		int vertexCount = vertices.Count;
		
		if(dir < 0f)
		{
			// a
			int vAIndex = GetVertexIndex (vertexCount - 5);
			// x
			int vXIndex = vertexCount - 3;
			
			Vector3 vA = vertices[vAIndex];
			Vector3 vX = vertices[vXIndex];
			Vector2 intersection = Vector2.zero;
			
			if(LineUtility.TryGetIntersection ((Vector2)vA, previousDirection, (Vector2)vX, direction, out intersection, false))
			{
				// z is kept so each moved corner retains its time stamp.
				vertices[vAIndex] = new Vector3(intersection.x, intersection.y, vA.z);
				vertices[vXIndex] = new Vector3(intersection.x, intersection.y, vX.z);
			}

			// b
			int vBIndex = GetVertexIndex (vertexCount - 6);
			// y
			int vYIndex = vertexCount - 4;
			
			triangles[0] = vBIndex;
			triangles[1] = vYIndex;
			triangles[2] = vXIndex;
		}
		else
		{
			// a
			int vAIndex = GetVertexIndex (vertexCount - 6);
			// x
			int vXIndex = vertexCount - 4;
			
			Vector3 vA = vertices[vAIndex];
			Vector3 vX = vertices[vXIndex];
			Vector2 intersection = Vector2.zero;
			
			if(LineUtility.TryGetIntersection ((Vector2)vA, previousDirection, (Vector2)vX, direction, out intersection, false))
			{
				vertices[vAIndex] = new Vector3(intersection.x, intersection.y, vA.z);
				vertices[vXIndex] = new Vector3(intersection.x, intersection.y, vX.z);
			}
			
			
			// b
			int vBIndex = GetVertexIndex (vertexCount - 5);
			// y
			int vYIndex = vertexCount - 3;
			
			triangles[0] = vBIndex;
			triangles[1] = vXIndex;
			triangles[2] = vYIndex;
		}

		this.triangles.AddRange (triangles);
		
		// Reset only after GetVertexIndex was used above, since the counters describe vertices
		// after the previous quad and this joint adds none.
		addedVerticeCount = 0;
		addedAdditionalVertex = false;
	}
	
	/// <summary>
	/// Both lines pass through previousPoint, the shared point of the two segments, so a found
	/// intersection is that centre. It is appended with v 0.5 and one triangle joins it to the
	/// outer corners, leaving the inner corners where the quads overlap.
	/// </summary>
	void AddConnectionGeometryConnectedSharpAngle (Vector2 previousDirection, Vector2 direction)
	{
		Vector2 right = new Vector2(-previousDirection.y, previousDirection.x);
		float dir = Vector2.Dot (direction, right);
		Vector2 intersection = Vector2.zero;
		
		if(!LineUtility.TryGetIntersection (previousPoint, previousDirection, previousPoint, direction, out intersection, true))
			return;
		
		Vector3 intersection3 = intersection;
		int[] triangles = new int[3];
		int vertexCount = vertices.Count;
		
		if(dir < 0f)
		{
			triangles[0] = GetVertexIndex (vertexCount - 6);
			triangles[1] = vertexCount - 4;
			// vertexCount is the index the centre vertex receives when added below.
			triangles[2] = vertexCount;
		}
		else
		{
			triangles[0] = vertexCount;
			triangles[1] = vertexCount - 3;
			triangles[2] = GetVertexIndex (vertexCount - 5);
		}
		
		intersection3.z = (Time.time - startTime) * fadeInSpeed;
		
		vertices.Add(intersection3);
		colors32.Add(new Color32(255, 255, 255, 255));
		uvs.Add(new Vector2(GetU (_length, false), 0.5f));
		
		this.triangles.AddRange (triangles);

		// The next joint skips this one vertex when it looks for this segment's quad.
		addedVerticeCount = 1;
		addedAdditionalVertex = true;
	}
	
	/// <summary>
	/// Returns false if an intersection is not found, or if the inner-edge intersection lies
	/// farther from a tested corner than the vertex it is compared with; on a clockwise turn these
	/// compare current start - with current end -, and previous end - with previous start -.
	/// </summary>
	bool IsConnectedAbove45Usable (Vector2 previousDirection, Vector2 direction)
	{
		Vector2 right = new Vector2(-previousDirection.y, previousDirection.x);
		float dir = Vector2.Dot (direction, right);
		Vector2 intersection = Vector2.zero;
		
		if(!LineUtility.TryGetIntersection (previousPoint, previousDirection, previousPoint, direction, out intersection, true))
			return false;
		
		int vertexCount = vertices.Count; 
		
		if(dir < 0f)
		{
			// a
			int a = GetVertexIndex (vertexCount - 5);
			// y
			int y = vertexCount - 3;
			
			Vector2 pointA = (Vector2)vertices[a];
			Vector2 pointY = (Vector2)vertices[y];
			Vector2 intersectionAB = Vector2.zero;			
			
			if(!LineUtility.TryGetIntersection (pointA, previousDirection, pointY, direction, out intersectionAB, false))
				return false;

			
			Vector2 point = pointY;
			Vector2 point2 = (Vector2)vertices[vertexCount - 1];
			
			if((point - intersectionAB).magnitude > (point - point2).magnitude)
				return false;	
			
			// a
			point = pointA;
			point2 = (Vector2)vertices[GetVertexIndex (vertexCount - 7)];
			
			if((point - intersectionAB).magnitude > (point - point2).magnitude)
				return false;
		}
		else
		{
			// x
			int x = GetVertexIndex (vertexCount - 6);
			// b
			int b = vertexCount - 4;
			
			Vector2 pointX = (Vector2)vertices[x];
			Vector2 pointB = (Vector2)vertices[b];
			Vector2 intersectionXB = Vector2.zero;
			
			if(!LineUtility.TryGetIntersection (pointX, previousDirection, pointB, direction, out intersectionXB, false))
				return false;

			Vector2 point = pointB;
			Vector2 point2 = (Vector2)vertices[vertexCount - 2];
			
			// if smaller angle than needed return
			if((point - intersectionXB).magnitude > (point - point2).magnitude)
				return false;
			
			point = pointX;
			point2 = (Vector2)vertices[GetVertexIndex (vertexCount - 4)];
			
			// return if smaller angle than needed
			if((point - intersectionXB).magnitude > (point - point2).magnitude)
				return false;
		}
		
		return true;
	}
	
	/// <summary>
	/// Adds a centre vertex and three triangles: the outer gap triangle as in the sharp case, plus
	/// two triangles from the centre to the inner corners, which are moved to the intersection of
	/// their edge lines; the branches differ by turn direction.
	/// </summary>
	void AddConnectionGeometryConnectedAbove45 (Vector2 previousDirection, Vector2 direction)
	{
		Vector2 right = new Vector2(-previousDirection.y, previousDirection.x);
		float dir = Vector2.Dot (direction, right);
		Vector2 intersection = Vector2.zero;
		
		if(!LineUtility.TryGetIntersection (previousPoint, previousDirection, previousPoint, direction, out intersection, true))
			return;

		Vector3 intersection3 = intersection;

		int[] triangles = new int[9];
		int vertexCount = vertices.Count;
		
		if(dir < 0f)
		{
			int b = GetVertexIndex (vertexCount - 6);
			int y = vertexCount - 4;
			int ss = vertexCount;
			triangles[0] = b;
			triangles[1] = y;
			triangles[2] = ss;
			
			int d = GetVertexIndex (vertexCount - 5);
			int z = vertexCount - 3;
			Vector3 pointD = vertices[d];
			Vector3 pointZ = vertices[z];
			Vector2 intersectionDZ = Vector2.zero;			

			if(LineUtility.TryGetIntersection (pointD, previousDirection, pointZ, direction, out intersectionDZ, false))
			{
				vertices[d] = new Vector3(intersectionDZ.x, intersectionDZ.y, pointD.z);
				vertices[z] = new Vector3(intersectionDZ.x, intersectionDZ.y, pointZ.z);
			}
			
			triangles[3] = d;
			triangles[4] = b;
			triangles[5] = ss;
			triangles[6] = ss;
			triangles[7] = y;
			triangles[8] = z;
		}
		else
		{
			int ss = vertexCount;
			int a = vertexCount - 3;
			int b = GetVertexIndex (vertexCount - 5);
			triangles[0] = ss;
			triangles[1] = a;
			triangles[2] = b;
						
			// x
			int x = GetVertexIndex (vertexCount - 6);
			// y
			int y = vertexCount - 4;
			
			Vector3 pointX = vertices[x];
			Vector3 pointY = vertices[y];
			Vector2 intersectionXY = Vector2.zero;			

			if(LineUtility.TryGetIntersection (pointX, previousDirection, pointY, direction, out intersectionXY, false))
			{
				vertices[x] = new Vector3(intersectionXY.x, intersectionXY.y, pointX.z);
				vertices[y] = new Vector3(intersectionXY.x, intersectionXY.y, pointX.z);
			}
			
			triangles[3] = ss;
			triangles[4] = b;
			triangles[5] = x;
			triangles[6] = y;
			triangles[7] = a;
			triangles[8] = ss;
		}
		
		intersection3.z = (Time.time - startTime) * fadeInSpeed;
		vertices.Add(intersection3);
		colors32.Add(new Color32(255, 255, 255, 255));
		uvs.Add(new Vector2(GetU (_length, false), 0.5f));		
		this.triangles.AddRange (triangles);
		addedVerticeCount = 1;
		addedAdditionalVertex = true;
	}		
	
	/// <summary>
	/// Fans an arc round the inner corner. With an intersection, both inner corners move onto
	/// previousPoint offset half a width inward, which becomes the pivot; the outer corners go a
	/// full width from it along each segment's normal, and arc vertices are added angleRoundness
	/// degrees apart, each making a triangle with the pivot and the next, the last closing on the
	/// current start's outer corner. Without one, no joint is built.
	/// </summary>
	void AddConnectionGeometryRounded (Vector2 previousDirection, ref Vector2 direction)
	{
		Vector2 right = new Vector2(-previousDirection.y, previousDirection.x);
		float dir = Vector2.Dot (direction, right);
		int vertexCount = vertices.Count;
	
		if(dir < 0f)
		{
			// a
			int a = GetVertexIndex (vertexCount - 5);
			// x
			int x = vertexCount - 3;
			
			Vector3 pointA = vertices[a];
			Vector3 pointX = vertices[x];
			Vector2 intersectionAX = Vector2.zero;
			
			bool intersected = LineUtility.TryGetIntersection (pointA, previousDirection, pointX, direction, out intersectionAX, false);
	
			if(intersected)
			{
				// These corners are assigned from Vector2 values, so they get z 0 rather than a
				// time stamp.
				vertices[a] = previousPoint - right * lineWidth * 0.5f;
				vertices[x] = vertices[a];
				
				intersectionAX = vertices[a];
				
				// a
				a = GetVertexIndex (vertexCount - 6);
				// x
				x = vertexCount - 4;
				
				Vector2 xDirection = new Vector2(-direction.y, direction.x);
				vertices[a] = intersectionAX + right * lineWidth;
				vertices[x] = intersectionAX + xDirection * lineWidth;
				
				// Unsigned turn angle in degrees, 0 to 180, between the two normals.
				float angle = Vector2.Angle (right, xDirection);
				float lookRot = Quaternion.LookRotation ((Vector3)right).eulerAngles.z;
				int r = vertexCount;
				
				int c = GetVertexIndex (vertexCount - 5);
				int v = vertexCount - 4;
				
				addedVerticeCount = 0;

				Vector3 axis = new Vector3(0f, 0f, 1f);
				
				// A 30 degree turn with angleRoundness 5 runs i = 0, 5, ..., 25: six arc vertices
				// and six triangles, the last closing on the outer corner.
				for(float i = 0; i < angle; i += angleRoundness)
				{
					Vector3 point = (Vector3)intersectionAX + Quaternion.AngleAxis (lookRot - i, axis) * (Vector3)right * lineWidth;
					point.z = (Time.time - startTime) * fadeInSpeed;
					vertices.Add(point);
					colors32.Add(new Color32(255, 255, 255, 255));
					// v 0 matches the + corners on the outer side of this turn; the mirrored
					// branch uses 1 for the - side.
					uvs.Add(new Vector2(GetU (_length, false), 0f));
					
					if(i + angleRoundness < angle)
						triangles.AddRange (new int[3]{c, r, r + 1});
					else // finished	
					{
						triangles.AddRange (new int[3]{c, r, v});
					}
					
					// Counted so the next joint's GetVertexIndex skips every arc vertex.
					addedVerticeCount++;
					r++;
				}
			}
			else
			{
				addedVerticeCount = 0;
			}
			
		}
		else
		{
			// x
			int x = GetVertexIndex (vertexCount - 6);
			// y
			int y = vertexCount - 4;
			
			Vector3 pointX = vertices[x];
			Vector3 pointY = vertices[y];
			Vector2 intersectionXY = Vector2.zero;
			
			bool intersected = LineUtility.TryGetIntersection (pointX, previousDirection, pointY, direction, out intersectionXY, false);
			
			if(intersected)
			{
				
				vertices[x] = previousPoint + right * lineWidth * 0.5f;
				vertices[y] = vertices[x];
					
				intersectionXY = vertices[x];
				x = GetVertexIndex (vertexCount - 5);
				y = vertexCount - 3;
				
				Vector2 yDirection = new Vector2(-direction.y, direction.x);
				vertices[x] = intersectionXY - right * lineWidth;
				vertices[y] = intersectionXY - yDirection * lineWidth;
				
				float angle = Vector2.Angle (right, yDirection);
				float lookRot = 180f + Quaternion.LookRotation ((Vector3)(new Vector2(-right.x, -right.y))).eulerAngles.z;
				int c = vertexCount;
				
				int b = GetVertexIndex (vertexCount - 6);
				int a = vertexCount - 3;
				
				addedVerticeCount = 0;
					
				Vector3 axis = new Vector3(0f, 0f, 1f);
				
				for(float i = 0; i < angle; i += angleRoundness)
				{
					Vector3 point = (Vector3)intersectionXY + Quaternion.AngleAxis (lookRot + i, axis) * (Vector3)right * lineWidth;
					point.z = (Time.time - startTime) * fadeInSpeed;
					vertices.Add(point);
					colors32.Add(new Color32(255, 255, 255, 255));
					uvs.Add(new Vector2(GetU (_length, false), 1f));
					
					if(i + angleRoundness < angle)
					{
						triangles.AddRange (new int[3]{b, c + 1, c});
					}
					else // finished	
					{			
						triangles.AddRange (new int[3]{a, c, b});
					}
					addedVerticeCount++;
					
					c++;
				}
			}
			else
			{
				addedVerticeCount = 0;
			}
		}

		// Any arc vertices make the next joint shift its indices back by their count.
		addedAdditionalVertex = addedVerticeCount != 0;
	}
	
	
	/// <summary>
	/// Gets the u value for new points
	/// </summary>
	float GetU (float length, bool isEnd)
	{		
		// finish starting at the current u value
		if(isEnd)
		{
			// For the cap, length runs 0 to endLength, so u goes from currentU to 1; with currentU
			// 0.5 and endLength 0.2, a cap length of 0.1 gives 0.75.
			return currentU + (1f - currentU) * Mathf.Clamp01 (length / endLength);
		}
		// start ending at tailMaxUValue
		else if(length < startLength)
		{
			// Linear ramp from 0 at length 0 to tailMaxUValue at startLength.
			return tailMaxUValue * (length / startLength);
		}
		
		// Past startLength every body point uses 0.5, so u steps from tailMaxUValue to 0.5 there.
		return 0.5f;
	}
	
	
	/// <summary>
	/// Offsets the vertex index by the connection vertices
	/// added after the previous segment.
	/// </summary>
	int GetVertexIndex (int vertexIndex)
	{
		// After a joint added one vertex, the previous end + sits at vertexCount - 7, so passing
		// vertexCount - 6 returns that index.
		if(addedAdditionalVertex)
			return vertexIndex - addedVerticeCount;
		
		return vertexIndex;
	}
	
	/// <summary>
	/// Redrawed the mesh rendered in the scene given the current
	/// set of data.
	/// </summary>
	public void Redraw ()
	{
		// object was deleted.
		if(mesh == null)
			return;
		
		// redraw
		mesh.Clear();
    	// AddPoint and EndDraw only fill the lists; the mesh changes here. Clearing first keeps
    	// old triangles from indexing past a shorter vertex array while the new arrays are
    	// assigned.
    	mesh.vertices = vertices.ToArray();
    	mesh.triangles = triangles.ToArray();
    	mesh.uv = uvs.ToArray();
    	mesh.colors32 = colors32.ToArray();
	}
	
	/// <summary>
	/// Clear all vertices, uvs, triangles to prepare to
	/// redraw and clear the mesh in the scene.
	/// </summary>
	public void Clear()
	{
		// clear all info
		mesh.Clear();
		// Resets geometry only; _length, _hasEnded and the direction state stay until the next
		// BeginDraw.
		points.Clear();
		colors32.Clear();
		vertices.Clear();
		triangles.Clear();
		uvs.Clear();
	}
	
	/// <summary>
	/// Selects joint geometry in AddConnectionTriangle; with None, consecutive quads are left
	/// unjoined.
	/// </summary>
	private enum ConnectionType : byte
	{
		/// <summary>
		/// Does not connect to the next lines mesh
		/// </summary>
		None = 0,
		
		/// <summary>
		/// Connects to the next lines mesh
		/// but no rounded portion if the angle is sharp
		/// </summary>
		Connected = 1,
		
		/// <summary>
		///  will always determine the number of triangles by the division
		/// of the angle and an assigned angle interval
		/// </summary>
		Rounded = 2
	}
}
