/*
 * Pushes the serialized sorting layer name and order onto the attached Renderer on Awake, on
 * inspector edits and from either setter; ExecuteInEditMode applies it in the editor too.
 */
using UnityEngine;

[ExecuteInEditMode]
public class RendererSortingUtility : MonoBehaviour
{
	[SerializeField] private int sortingOrder;
	[SerializeField] private string sortingLayer = string.Empty;
	void Awake()
	{
		Set();
	}
	
	void OnValidate ()
	{
		Set();
	}
	
	public void SetSortingLayer(string layerName)
	{
		this.sortingLayer = layerName;
		Set ();
	}
	
	public void SetSortingOrder(int order)
	{
		this.sortingOrder = order;
		Set ();
	}
	
	void Set()
	{
		GetComponent<Renderer>().sortingLayerName = sortingLayer;
		GetComponent<Renderer>().sortingOrder = sortingOrder;
	}
}
