/*
 * Pools reusable objects under an integer key taken from the original's GetHashCode. Create
 * registers a PoolList that builds copies through IPoolable.Create. Get takes an available copy,
 * making a new one when none are left, and calls OnPoolUsed. Return and ReturnAll move copies back
 * and call OnPoolReturned, while Destroy and Clear destroy copies and drop pools. MonoPoolable
 * implements this for GameObjects: it clones itself inactive and returns a stored hash code, so a
 * clone and its original share one key and Return can find the pool from the clone alone.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

//----------------------------------------------------------------------------
public interface IPoolable
{
	/// <summary>
	/// A persistent object is skipped by Pool.Return and by ReturnAll(false); being returned resets
	/// it to false.
	/// </summary>
	bool IsPersistent { get; set; }

	//--------------------------------
	IPoolable Create();
	/// <summary>
	/// Destroys one pooled copy; called from PoolList.Clear.
	/// </summary>
	void Destroy();

	//--------------------------------
	void OnPoolUsed();
	/// <summary>
	/// Called after the object is moved back into the available list.
	/// </summary>
	void OnPoolReturned();
}

//----------------------------------------------------------------------------
public class MonoPoolable : MonoBehaviour, IPoolable {
    //------------------------------------------------------------------------
    [SerializeField, HideInInspector]
    private int hashcode;
    /// <summary>
    /// Set in OnDestroy so that a later pool clear does not destroy an object that is already gone.
    /// </summary>
    private bool isDestroyed = false;
    private bool isPersistent = false;

    //------------------------------------------------------------------------
    bool IPoolable.IsPersistent {
        get { return isPersistent; }
        set { isPersistent = value; }
    }

    //------------------------------------------------------------------------
    IPoolable IPoolable.Create() {
		// Instantiate copies serialized fields, so the clone carries the same hashcode and maps to
		// the original's pool.
		var gameObject = Instantiate( this.gameObject ) as GameObject;
		gameObject.transform.parent = this.gameObject.transform.parent;
		// Copying the name keeps the clone from getting the "(Clone)" suffix that Instantiate
		// adds.
		gameObject.name = this.gameObject.name;
		// Clones stay inactive until Get activates them through OnPoolUsed.
		gameObject.SetActive( false );

        var poolable = gameObject.GetComponent< MonoPoolable >();
        // The hook runs on the new clone with the source object as its argument.
        poolable.OnPostPoolCreate( this );

		//--------------------------------
		return poolable;
	}
	void IPoolable.Destroy() {
        if (!isDestroyed) {
            Destroy( gameObject );
        }
	}

	void IPoolable.OnPoolUsed() {
		gameObject.SetActive( true );

        OnPostPoolUsed();
	}
	void IPoolable.OnPoolReturned() {
		gameObject.SetActive( false );

        OnPostPoolReturned();
	}

    //------------------------------------------------------------------------
    protected virtual void OnDestroy() {
        isDestroyed = true;
    }

    //------------------------------------------------------------------------
    protected virtual void OnPostPoolCreate( IPoolable original ) {
    }
    protected virtual void OnPostPoolUsed() {
    }
    protected virtual void OnPostPoolReturned() {
    }

    //------------------------------------------------------------------------
    public void SetHashCode( int hashcode ) {
        this.hashcode = hashcode;
    }

    /// <summary>
    /// Pool keys come from this. An object whose SetHashCode was never called returns 0.
    /// </summary>
    public override int GetHashCode() {
        return hashcode;
    }
}

//----------------------------------------------------------------------------
public static class Pool
{
	//------------------------------------------------------------------------
	private class PoolList
	{
		//--------------------------------
		//Object to copy for pool
		private IPoolable original;

		//--------------------------------
		private List< IPoolable > available;
		/// <summary>
		/// Copies currently handed out; Return only accepts objects found here.
		/// </summary>
		private List< IPoolable > used;

		//--------------------------------
		//Creates a pool with a given size
		public PoolList( IPoolable original, int count ) {
			this.original = original;
			available = new List< IPoolable >( count );
			used = new List< IPoolable >( count );

			//--------------------------------
			for ( var i = 0; i < count; ++i ) {
				// Builds count copies up front. The pool can still grow later in Get.
				available.Add( original.Create() );
			}
		}

		//--------------------------------
		public IPoolable Get() {
			//If there are no available, copy one of the original
			if ( available.Count == 0 ) {
				// An empty pool grows by one copy instead of failing.
				available.Add( original.Create() );
			}

			//Getting the object off the end for maximum speed
			var index = available.Count - 1;
			var obj = available[index];
			available.RemoveAt( index );
			used.Add( obj );

            //--------------------------------
            obj.OnPoolUsed();
			return obj;
		}
		public IPoolable[] GetAll() {
			// Available copies come first, then used ones.
			var objs = new IPoolable[available.Count + used.Count];

			//Available
			for ( var i = 0; i < available.Count; ++i ) {
				objs[i] = available[i];
			}
			//Used
			for ( var i = 0; i < used.Count; ++i ) {
				objs[available.Count + i] = used[i];
			}
			return objs;
		}
		public IPoolable[] GetAllUsed() {
			return used.ToArray();
		}

		//--------------------------------
		public bool Is< T >() where T : IPoolable {
			// Compares the type of the original only, not the copies.
			return original is T;
		}
		public bool Is( IPoolable other ) {
			return original.Equals( other );
		}

		//--------------------------------
		public void Return( IPoolable obj ) {
			// An object that is not currently in use, whether already returned or from another
			// pool, is ignored, so it is never added to available twice.
			if ( !used.Remove( obj ) ) {
				return;
			}
			obj.IsPersistent = false; 
			available.Add( obj );
			obj.OnPoolReturned();
		}
		public void ReturnAll( bool includePersistent = true ) {
			// Iterates backwards because items are removed by index during the loop.
			for ( var i = used.Count - 1; i >= 0; --i ) {
                var obj = used[i];
				if ( obj.IsPersistent && !includePersistent ) {
					continue;
				}

				obj.IsPersistent = false;
				available.Add( obj );
				used.RemoveAt( i );
				obj.OnPoolReturned();
			}
		}

        //--------------------------------
		public void Clear() {
			// Destroys every copy, used or not, and empties both lists; the original passed to the
			// constructor is not destroyed here.
			for ( var i = 0; i < available.Count; ++i ) {
                var obj = available[i];
                if ( obj != null ) {
                    obj.Destroy();
                }
			}
			for ( var i = 0; i < used.Count; ++i ) {
                var obj = used[i];
                if ( obj != null ) {
                    obj.Destroy();
                }
			}
			available.Clear();
			used.Clear();
		}
	}

	//------------------------------------------------------------------------
	private static Dictionary< int, PoolList > pools = new Dictionary< int, PoolList >();

	//--------------------------------
	public static int Create( IPoolable obj, int count ) {
        // An existing key returns at once without building more copies. A different original under
        // the same key only logs a warning and shares the existing pool.
        var key = obj.GetHashCode();
		if ( Has( key ) ) {
			if ( !Is( key, obj ) ) {
				Debug.LogWarning( "Already contains objects with key <" + key + "> and is not the same as the one tried to pool." );
			}
			return key;
		}
		pools.Add( key, new PoolList( obj, count ) );
		return key;
	}

	/// <summary>
	/// Destroys all copies of the pool keyed by obj's hash code and forgets the key.
	/// </summary>
	public static void Destroy( IPoolable obj ) {
        var key = obj.GetHashCode();
		if ( Has( key ) ) {
			pools[ key ].Clear();
			pools.Remove( key );
		}
	}

    //--------------------------------
    private static bool Is( int poolId, IPoolable original ) {
        PoolList pool = null;
        if ( !pools.TryGetValue( poolId, out pool ) ) {
            return false;
        }
        return pool.Is( original );
    }

	public static IPoolable Get( IPoolable original ) {
        return Get( original.GetHashCode() );
	}
	public static IPoolable Get( int key ) {
        PoolList pool = null;
		// Returns null when no pool has this key.
		if ( pools.TryGetValue( key, out pool ) ) {
			return pool.Get();
		}
		return null;
	}
	public static T Get< T >( int key ) where T : IPoolable {
        var poolable = Get( key );
        // A missing pool yields null when T is a reference type; a pooled object not assignable to
        // T throws on the cast.
        return (T)( poolable );
	}

	public static T[] GetAll< T >( int key ) where T : IPoolable {
        PoolList pool = null;
        if ( pools.TryGetValue( key, out pool ) ) {
            // ArrayList.ToArray with a type throws if any pooled object cannot be stored as T.
            return ( T[] )new System.Collections.ArrayList( pool.GetAll() ).ToArray( typeof( T ) );
        }
        return new T[] {};
	}
	/// <summary>
	/// Collects every copy from all pools whose original is a T.
	/// </summary>
	public static T[] GetAll< T >() where T : IPoolable {
		var result = new System.Collections.ArrayList();
		foreach ( var pool in pools.Values ) {
			if ( pool.Is< T >() ) {
				result.AddRange( pool.GetAll() );
			}
		}
		return ( T[] )result.ToArray( typeof( T ) );
	}

	public static T[] GetAllUsed< T >() where T : IPoolable {
		var result = new System.Collections.ArrayList();
		foreach ( var pool in pools.Values ) {
			if ( pool.Is< T >() ) {
				result.AddRange( pool.GetAllUsed() );
			}
		}
		return ( T[] )result.ToArray( typeof( T ) );
	}

	//--------------------------------
	public static bool Has( int key ) {
		return pools.ContainsKey( key );
	}

    //--------------------------------
    public static void Return( IPoolable obj ) {
		// Persistent objects stay in the used list and keep their state.
		if ( obj.IsPersistent ) {
			return;
		}

        PoolList pool = null;
		// Finds the pool by the object's hash code; an object with no matching pool is ignored.
		if ( pools.TryGetValue( obj.GetHashCode(), out pool ) ) {
			pool.Return( obj );
		}
	}

	/// <summary>
	/// When includePersistent is false, persistent objects stay in use; all others go back.
	/// </summary>
	public static void ReturnAll( bool includePersistent = true ) {
		foreach ( var pool in pools.Values ) {
			pool.ReturnAll( includePersistent );
		}
	}

    //--------------------------------
    public static void Clear() {
        // Destroys every copy in every pool, then forgets all keys.
        foreach ( var pool in pools.Values ) {
            pool.Clear();
        }
        pools.Clear();
    }
}
