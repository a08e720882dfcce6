/*
 * Draws editor gizmos for the MeshFilter's shared mesh while the object is selected, a red wire
 * cube at each vertex and a blue line along its normal, each toggled separately.
 */
using UnityEngine;

/// <summary>
/// Debug for the meshes if ContinuousLine is buggy
/// </summary>
public class MeshVisualizer : MonoBehaviour
{
	[Header ("Vertex")][SerializeField] private bool showVertices;
	[Header ("Normals")][SerializeField] private bool showNormals;
	[SerializeField] private float vertexSize = 0.01f;
	[SerializeField] private float normalLength = 0.05f;
	
	void OnDrawGizmosSelected()
	{
		MeshFilter mf = GetComponent<MeshFilter>();
		
		if(mf == null || mf.sharedMesh == null)
			return;
		
		Mesh mesh = mf.sharedMesh;
		Vector3 sphere = new Vector3(vertexSize, vertexSize, vertexSize);
		
		// Bounded by the normals count, so a mesh without normals draws nothing.
		for(int index = 0; index < mesh.normals.Length; ++index)
		{
			// Uses position and rotation only, so transform scale is ignored.
			Vector3 pnt = transform.position + ( transform.rotation * mesh.vertices[index] );
			if(showVertices)
			{
				Gizmos.color = Color.red;				
				Gizmos.DrawWireCube (pnt, sphere);
			}
			
			if(showNormals)
			{
				Gizmos.color = Color.blue;				
				Gizmos.DrawLine( pnt, pnt + transform.rotation*mesh.normals[index] * normalLength );
			}
		}
	}
}
