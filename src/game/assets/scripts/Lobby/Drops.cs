/*
 * Singleton registry that maps each drop type to a pool id and prefab. Whenever the level
 * controller reports a loaded level, it creates a pool for every configured type whose pool does
 * not exist yet. Get and Has resolve a type to its pool id and then query the pool.
 */
using UnityEngine;

public class Drops : MonoSingleton<Drops>
{
	[System.Serializable]
    private struct Element
    {
        public EDropType    type;
        public GameObject   prefab;
        public int          preloadCount;
        public int          poolId;
    }

    [Header("Drops")]
    [SerializeField]
    private Element[] elements = new Element[0];

    // - MonoSingleton

    protected override void Awake()
    {
        base.Awake();
        LevelController.Instance.onLevelLoaded += OnLevelLoaded;
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        if (LevelController.Instance != null)
        {
            LevelController.Instance.onLevelLoaded -= OnLevelLoaded;            
        }
    }

    // - Private

    private void Preload(Element element)
    {
        // The id comes from GetPoolId rather than element.poolId. A later entry with a repeated
        // type therefore resolves to the first entry's pool and is skipped.
        int poolId = GetPoolId(element.type);
        if (Pool.Has(poolId))
        {
            return;
        }
        GameObject gameObject = element.prefab;
        MonoPoolable poolable = gameObject.GetComponent<MonoPoolable>();
        // Tags the prefab with the pool id before the pool is created from it.
        poolable.SetHashCode(poolId);
        Pool.Create(poolable, element.preloadCount);
    }

    /// <summary>
    /// Gets the specified drop.
    /// </summary>
    /// <returns>The get.</returns>
    /// <param name="type">Type.</param>
    public DropItem Get(EDropType type)
    {
        IPoolable poolable = Pool.Get(GetPoolId(type));
        // Yields null when the pooled object is not a DropItem.
        return poolable as DropItem;
    }

    /// <summary>
    /// Determines whether there are drops of this type.
    /// </summary>
    /// <returns><c>true</c> if this instance has; otherwise, <c>false</c>.</returns>
    /// <param name="type">Type.</param>
    public bool Has(EDropType type)
    {
        return Pool.Has(GetPoolId(type));
    }

    private int GetPoolId(EDropType type)
    {
        // Returns the first matching entry's id; types with no entry map to -1.
        for (int i = 0; i < elements.Length; i++)
        {
            Element element = elements[i];
            if (element.type == type)
            {
                return element.poolId;
            }
        }
        return -1;
    }

    // - LevelListener

    private void OnLevelLoaded()
    {
        for (int i = 0; i < elements.Length; i++)
        {
            Element element = elements[i];
            Preload(element);
        }
    }

}
