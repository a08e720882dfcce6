/*
 * Base component with empty virtual Setup and per-frame DoUpdate hooks.
 */
using UnityEngine;

public class MapElement : MonoBehaviour {

    public virtual void Setup()
    {
        
    }
	
	public virtual void DoUpdate(float deltaTime)
    {
        
    }
}
