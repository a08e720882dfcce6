/*
 * Uses the same registration as MonoCreateSingleton but never creates objects: Instance falls back
 * to a scene search and returns null when nothing is found. OnDestroy clears the slot so that a
 * later instance can register.
 */
using UnityEngine;

public class MonoSingleton<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T instance;

    protected virtual void Awake()
    {
        if (MonoSingleton<T>.instance != null && !this.Equals(MonoSingleton<T>.instance))
        {
            Destroy(this);
            return;
        }

        MonoSingleton<T>.instance = (T)(object)this;
    }

    protected virtual void OnDestroy()
    {
        if (MonoSingleton<T>.instance != null && MonoSingleton<T>.instance.Equals(this))
        {
            MonoSingleton<T>.instance = null;
        }
    }

    /// <summary>
    /// True only when t is the registered instance; false while nothing is registered.
    /// </summary>
    public bool IsInstance(T t)
    {
        return MonoSingleton<T>.instance != null && MonoSingleton<T>.instance.Equals(t);
    }

    public static T Instance
    {
        get
        {
            if (MonoSingleton<T>.instance == null)
            {
                // If we don't have a reference, then find one.
                MonoSingleton<T>.instance = (T)FindObjectOfType(typeof(T));
            }

            // Return the singleton.
            return MonoSingleton<T>.instance;
        }
    }
}
