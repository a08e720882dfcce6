/*
 * Keeps the unit icons assigned in the inspector in step with progress. Icons at or before the
 * last unlocked level are hidden and later ones are shown, both at Start and whenever a backend
 * progress fetch completes; GetIcon finds an icon by world and level id.
 */
using UnityEngine;

public class MapUnitIcons : MonoBehaviour
{
    [Header("Prefab")]
    [SerializeField]
    private MapIcon _prefab;

    [Header("Atlas")]
    [SerializeField]
    private SpriteAtlas _atlas;

    [Header("Units")]
    [SerializeField]
    private MapIcon[] icons = new MapIcon[0];

    /// <summary>
    /// The prefab we base our units on
    /// </summary>
    public MapIcon Prefab
    {
        get
        {
            return _prefab;
        }
    }

    /// <summary>
    /// The icon atlas that contains the image sprites
    /// </summary>
    public SpriteAtlas Atlas
    {
        get
        {
            return _atlas;
        }
    }

    void Awake()
    {
        if (WebBackendHandler.Instance != null)
        {
            WebBackendHandler.Instance.onGetProgressCompleted += OnProgressRecieved;
        }
    }

    void Start()
    {
        RefreshIconVisibility(true);
    }

    void OnDestroy()
    {
        if(WebBackendHandler.Instance != null)
        {
            WebBackendHandler.Instance.onGetProgressCompleted -= OnProgressRecieved;
        }
    }

    /// <summary>
    /// Returns null when no icon matches.
    /// </summary>
    public MapIcon GetIcon(int worldId, int levelId)
    {
        for(int i = 0; i < icons.Length; ++i)
        {
            MapIcon icon = icons[i];
            if(icon.WorldId == worldId && icon.LevelId == levelId)
            {
                return icon;
            }
        }

        return null;
    }

    void RefreshIconVisibility(bool immediate)
    {
        Data.LevelInfo last_unlocked = DataStorage.Worlds.GetLastUnlocked();
        // Nothing changes when no level is unlocked.
        if (last_unlocked == null)
        {
            return;
        }

        // Example with last unlocked world 2, level 5: icons (1, 9) and (2, 5) are hidden, while
        // (2, 6) and (3, 0) are shown.
        for (int i = 0; i < icons.Length; ++i)
        {
            MapIcon icon = icons[i];

            if(icon.WorldId < last_unlocked.WorldId)
            {
                icon.Hide(immediate);
            }
            else if (icon.WorldId == last_unlocked.WorldId && icon.LevelId <= last_unlocked.Id)
            {
                icon.Hide(immediate);
            }
            else
            {
                icon.Show(immediate);
            }
        }
    }

    void OnProgressRecieved()
    {
        RefreshIconVisibility(true);
    }
}
