/*
 * A component whose empty Start and Update do nothing at runtime.
 */
using UnityEngine;

public class UISubContent : MonoBehaviour 
{

	void Start () 
	{
	
	}
	
	void Update () 
	{
	
	}
}
