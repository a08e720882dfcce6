/*
 * Hosts a unit's abilities and event colliders and relays per-frame work to them. Setup runs as a
 * coroutine: it builds AbilityControl components by type name from the behaviour data and sets
 * each one up in turn. After that it runs every PostSetup, then binds the child EventCollider2D
 * components to this object. DoUpdate, DoFixedUpdate, OnPostPoolUsed and Reset then fan out to the
 * abilities in array order. Reset also restores the starting move direction and resets the
 * colliders.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Controls : MonoBehaviour
{
    [SerializeField]
    private UnitController _controller;

    [HideInInspector]
    [SerializeField]
    protected Rigidbody2D myRigidbody;

    [SerializeField]
    private AudioController _audioController;

    [SerializeField]
    private AbilityControl[] _abilities = new AbilityControl[0];

    [SerializeField]
    private Vector2 _moveDirection = Vector2.zero;

    [SerializeField]
    protected EventCollider2D[] colliders = new EventCollider2D[0];

    public UnitController Controller { get { return _controller; } }
    public AbilityControl[] Abilities { get { return _abilities; } }
    public Vector2 MoveDirection { get { return _moveDirection; } }

    [SerializeField]
    [HideInInspector]
    protected Vector2 _initialMoveDirection = Vector2.zero;

    public Vector2 InitialMoveDirection { get { return _initialMoveDirection; } }

    public AudioController AudioController { get { return _audioController; } }

    public virtual IEnumerator Setup(UnitController controller, Data.ControlBehaviour behaviour)
    {
        this._controller = controller;
        this._moveDirection = behaviour.MoveDirection;
        this._audioController = gameObject.GetComponentInChildren<AudioController>();
        this._initialMoveDirection = behaviour.MoveDirection;

        List<AbilityControl> arr = new List<AbilityControl>(behaviour.Abilities.Length);

        for (int i = 0; i < behaviour.Abilities.Length; i++)
        {
            Data.Ability ability = behaviour.Abilities[i];
            // Abilities with no component name are skipped with a warning, so the final array can
            // be shorter than the data list.
            if (string.IsNullOrEmpty(ability.ComponentName))
            {
                Debug.LogWarning("Missing component name for ability <" + ability.GetType().Name+ ">");
                continue;
            }

            Type type = Type.GetType(ability.ComponentName);
            // The type is resolved from its name at run time. A component that is not an
            // AbilityControl gives null from the cast and is skipped.
            AbilityControl ac = gameObject.AddComponent(type) as AbilityControl;

            if (ac == null)
            {
                Debug.LogWarning("Couldn't find component <" + ability.ComponentName + "> for ability <" + ability.GetType().Name + ">");
                continue;
            }

            // Waiting on each Setup means abilities are set up one at a time, in data order.
            yield return StartCoroutine(ac.Setup(this, ability));

            arr.Add(ac);
        }

        // The array is assigned before any PostSetup runs, so PostSetup code can already find
        // sibling abilities through GetAbility.
        _abilities = arr.ToArray();
        for (int i = 0; i < _abilities.Length; i++)
        {
            yield return StartCoroutine(_abilities[i].PostSetup());
        }

        colliders = GetComponentsInChildren<EventCollider2D>();
        for (int i = 0; i < colliders.Length; i++)
        {
            colliders[i].SetParent(this);
        }
    }

    public virtual void PostSetup()
    {

    }

	public virtual void DoUpdate(float dt)
    {
        for (int i = 0; i < _abilities.Length; i++)
        {
            _abilities[i].DoUpdate(dt);
        }
    }

	public virtual void DoFixedUpdate(float dt)
    {
        for (int i = 0; i < _abilities.Length; i++)
        {
            _abilities[i].DoFixedUpdate(dt);
        }
    }

    public virtual void DoFixedUpdate(Rigidbody2D rigidbody, float dt)
    {
        
    }

	public void SetColliderState(bool enabled)
	{
		for (int i = 0; i < colliders.Length; i++)
		{
            colliders[i].SetEnabled(enabled);
        }
	}

    /// <summary>
    /// Returns the first ability in array order that is a T or derives from it, or null when none
    /// matches.
    /// </summary>
    public T GetAbility<T>() where T : AbilityControl
    {
        for (int i = 0; i < _abilities.Length; i++)
        {
            AbilityControl ac = _abilities[i];
            if (ac is T)
            {
                return ac as T;
            }
        }

        return null;
    }

    /// <summary>
    /// Matches the runtime type's short name exactly and case-sensitively, so a namespace-qualified
    /// name or a base-class name finds nothing.
    /// </summary>
    public AbilityControl GetAbility(string name)
    {
        for (int i = 0; i < _abilities.Length; i++)
        {
            AbilityControl ac = _abilities[i];
            if (ac.GetType().Name.Equals(name))
            {
                return ac;
            }
        }

        return null;
    }

    /// <summary>
    /// Stored as a unit vector, so (3, 4) becomes (0.6, 0.8). Unity's normalized gives zero for a
    /// zero vector.
    /// </summary>
    public void SetMovementDirection(Vector2 direction)
    {
        _moveDirection = direction.normalized;
    }

    public virtual void OnPostPoolUsed()
    {
        for (int i = 0; i < _abilities.Length; i++)
        {
            _abilities[i].DoStart();
        }
    }

    /// <summary>
    /// Returns the unit to its post-Setup state for reuse: first the direction from the data, then
    /// the abilities, then the colliders.
    /// </summary>
    public virtual void Reset()
    {
        _moveDirection = _initialMoveDirection;

        for (int i = 0; i < _abilities.Length; i++)
        {
            _abilities[i].Reset();
        }

        for (int i = 0; i < colliders.Length; i++)
        {
            colliders[i].Reset();
        }
    }
}
