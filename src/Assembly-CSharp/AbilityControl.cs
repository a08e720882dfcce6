/*
 * Base component for one ability hosted by a Controls. Controls adds it, runs Setup and then
 * PostSetup as coroutines, and forwards update, fixed update, start and reset calls to it. Every
 * hook here is an empty or pass-through default for subclasses to override.
 */
using System;
using System.Collections;
using UnityEngine;

public class AbilityControl : MonoBehaviour
{
    [SerializeField]
    protected Controls controls;

    public bool isEnabled;

    public virtual IEnumerator Setup(Controls controls, Data.Ability ability)
    {
        this.controls = controls;
        this.isEnabled = ability.IsEnabled;

        yield return null;
    }

    public virtual IEnumerator PostSetup()
    {
        yield return null;
    }

    public virtual void DoStart()
    {
        
    }

    public virtual void DoLateStart()
    {
        
    }

    /// <summary>
    /// By default this answers false for every object and collider pair.
    /// </summary>
    public virtual bool DoCheckObject(UnityEngine.Object obj, Collider2D otherCollider, Collider2D myCollider)
    {
        return false;
    }

    /// <summary>
    /// By default the earlier result passes through unchanged.
    /// </summary>
    public virtual bool DoPostCheckObject(UnityEngine.Object obj, bool value)
    {
        return value;
    }

    public virtual void DoDeath()
    {
        
    }

    public virtual void Drop()
    {
    }

    public virtual void DoUpdate(float dt)
    {

    }

	public virtual void DoFixedUpdate(float dt)
    {

    }

	public virtual void DoBehaviour(int index)
	{

	}

	public virtual void Reset()
	{

	}
}
