/*
 * Looks up prefabs either by position or by an id. The ids array is set in the Inspector next to
 * prefabs, and ids[i] names prefabs[i].
 */
using UnityEngine;

public class EnvironmentAtlas : MonoBehaviour 
{
	[SerializeField, Header("Prefabs")] private GameObject [] prefabs = new GameObject[0];
	[SerializeField] private int [] ids = new int[0];
	
	public int Count {
		get { return prefabs.Length; }
	}
	
	public GameObject GetAt(int index)
	{
		// An index of Count or more gives null instead of throwing.
		return index < Count ? prefabs[index] : null;
	}

	public GameObject Get(int id)
	{
		// An id that is not in ids gives -1, which maps to null.
		int i = ArrayUtility.IndexOf(ids, id);
		return i != -1 ? prefabs[i] : null;
	}
}
