/*
 * Gives each MonoBehaviour type T one registered instance, held in a static field. Awake registers
 * the first instance and removes later duplicate components, and OnDestroy clears the
 * registration. Instance first looks for an existing object. If none is found, it creates a
 * GameObject named after T with the component added, unless creation has been switched off.
 */
using UnityEngine;

public class MonoCreateSingleton<T> : MonoBehaviour where T : MonoBehaviour
{
    private static T instance;

    /// <summary>
    /// OnDestroy sets this from the destroyed instance's AllowDestruction. While it is true,
    /// Instance stops creating objects and may return null.
    /// </summary>
    private static bool isDestroyed = false;

    public bool AllowDestruction
    {
        get;
        protected set;
    }

    protected virtual void Awake()
    {
        if (MonoCreateSingleton<T>.instance != null && !this.Equals(MonoCreateSingleton<T>.instance))
        {
            // Destroys only this component; the GameObject it sits on stays.
            Destroy(this);
            return;
        }

        MonoCreateSingleton<T>.instance = (T)(object)this;
    }

    protected virtual void OnDestroy()
    {
        if (MonoCreateSingleton<T>.instance != null && MonoCreateSingleton<T>.instance.Equals(this))
        {
            MonoCreateSingleton<T>.instance = null;
            MonoCreateSingleton<T>.isDestroyed = this.AllowDestruction;
        }
    }

    public bool IsInstance(T t)
    {
        return MonoCreateSingleton<T>.instance != null && MonoCreateSingleton<T>.instance.Equals(t);
    }

    public static T Instance
    {
        get
        {
            if (MonoCreateSingleton<T>.instance == null)
            {
                // FindObjectOfType searches only active objects.
                MonoCreateSingleton<T>.instance = (T)FindObjectOfType(typeof(T));
            }

            if (MonoCreateSingleton<T>.instance == null && !MonoCreateSingleton<T>.isDestroyed)
            {
                GameObject singleton = new GameObject(typeof(T).Name);
                // AddComponent runs Awake on the new component, which registers it before this
                // assignment happens.
                MonoCreateSingleton<T>.instance = singleton.AddComponent<T>();
            }

            return MonoCreateSingleton<T>.instance;
        }
    }
}
