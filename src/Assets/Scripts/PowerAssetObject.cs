/*
 * Base part of a power, with virtual hooks that subclasses fill in. PowerAsset calls Setup, then
 * activates, deactivates and resets only parts whose IsReady is true, and treats the power as
 * finished once each activated part has raised onCompleted.
 */
using UnityEngine;
using System.Collections;
using System;

public class PowerAssetObject : MonoBehaviour
{
	//------------------------------------------------------------------------
	//Variables
	//--------------------------------
	[HideInInspector, SerializeField]
	protected bool _isReady;

	//--------------------------------
	//Events
	public Action onCompleted;

	//------------------------------------------------------------------------
	//Getters
	//--------------------------------
	public bool IsReady { get { return _isReady; } }

	//------------------------------------------------------------------------
	//Public methods
	//------------------------------------------------------------------------
	//--------------------------------
	//Setup
    public virtual IEnumerator Setup(Data.ConsumablePower consumable, int levelIndex) {
        // Parts must be ready for PowerAsset to drive them, so an override that skips this base
        // call stays inactive.
        _isReady = true;
        yield return null;
    }

    public virtual IEnumerator PostSetup() {
        yield return null;
    }

    public virtual void Startup() {
	}

	//--------------------------------
	//Logic
	public virtual void Activate(){
	}
    public virtual void ActivateOnTarget(UnitController controller)
    {
    }

    public virtual void Deactivate(){
	}
	public virtual void Reset(){
	}
}
