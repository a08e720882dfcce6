/*
 * Owns the level map. In Awake it collects every MapWorld and MapLevel under it, sets them up,
 * limits the camera to the unlocked area and moves the camera to the last unlocked level. Each
 * frame it updates the worlds against the camera bounds and blends the camera colour between the
 * ocean colours of the visible worlds. It also maps world and level ids to scene objects and
 * forwards player icon placement to MapPlayerIcons and MapUnitIcons. A completed backend progress
 * fetch reruns setup and the viewable-area calculation, because unlock state may have changed.
 */
using UnityEngine;

public class MapRoot : MonoBehaviour
{
    /// <summary>
    /// World limits the camera to the combined bounds of unlocked worlds; Level limits it to the
    /// area spanned by unlocked levels.
    /// </summary>
    public enum EBoundsType : byte
    {
        World = 0,
        Level
    }

    [Header("Camera")]
    [SerializeField]
    private MapCamera _mapCamera;

    [Header("Animator")]
    [SerializeField]
    private MapAnimator _animator;

    [Header("Icons")]
    [SerializeField]
    private MapPlayerIcons _playerIcons;
    [SerializeField]
    private MapUnitIcons _unitIcons;

    [Header("Restrictions")]
    [SerializeField]
    private MapRestrictions _restrictions = new MapRestrictions();
    [SerializeField]
    private EBoundsType _boundsType = EBoundsType.Level;

    /// <summary>
    /// Filled in Awake from child components; every lookup in this class is a linear search over
    /// these arrays.
    /// </summary>
    private MapWorld[] _worlds = new MapWorld[0];
    private MapLevel[] _levels = new MapLevel[0];
    private bool isEnabled = true;

    public MapCamera MapCamera
    {
        get
        {
            return _mapCamera;
        }
    }

    public MapAnimator Animator
    {
        get
        {
            return _animator;
        }
    }

    public MapRestrictions Restrictions
    {
        get
        {
            return _restrictions;
        }
    }

    public EBoundsType BoundsType
    {
        get
        {
            return _boundsType;
        }
    }

    public MapPlayerIcons PlayerIcons
    {
        get
        {
            return _playerIcons;
        }
    }

    public MapUnitIcons UnitIcons
    {
        get
        {
            return _unitIcons;
        }
    }

    public MapWorld[] Worlds
    {
        get
        {
            return _worlds;
        }
    }

    public MapLevel[] Levels
    {
        get
        {
            return _levels;
        }
    }

    void Awake()
    {

        // Setup, the viewable area and the lookups below all read these arrays, so they must be
        // filled first.
        _worlds = GetComponentsInChildren<MapWorld>();
        _levels = GetComponentsInChildren<MapLevel>();

        SetupLevels();
        UpdateViewableArea();

        if (WebBackendHandler.Instance != null)
        {
            WebBackendHandler.Instance.onGetProgressCompleted += OnProgressRecieved;
        }

        Data.LevelInfo last_unlocked = DataStorage.Worlds.GetLastUnlocked();

        // If the last unlocked level has no scene object, the camera goes to GetLastLevel instead.
        MapLevel last_level = GetLevel(last_unlocked.WorldId, last_unlocked.Id);
        if (last_level == null)
        {
            last_level = GetLastLevel();
        }

        _mapCamera.MoveTo(last_level.transform.position);
    }

    void OnDestroy()
    {
        if(WebBackendHandler.Instance != null)
        {
            WebBackendHandler.Instance.onGetProgressCompleted -= OnProgressRecieved;
        }
    }

    void Update()
    {
        if (!isEnabled)
        {
            return;
        }

        Bounds cameraBounds = _mapCamera.GetBounds();

        // from and to end up as the camera percentages of the first and the last visible world; to
        // stays 1 when only one world is visible.
        bool found = false;
        float from = 0f;
        float to = 1f;

        Color colorFrom = _mapCamera.Color;
        Color colorTo = _mapCamera.Color;

        for (int i = 0; i < _worlds.Length; ++i)
        {
            MapWorld mw = _worlds[i];
            mw.DoUpdate(cameraBounds, Time.deltaTime);

            if (mw.IsVisible)
            {
                if (found)
                {
                    to = mw.GetCameraPercentage(cameraBounds);
                    colorTo = mw.OceanColor;
                }
                else
                {
                    from = mw.GetCameraPercentage(cameraBounds);
                    colorFrom = colorTo = mw.OceanColor;
                }

                found = true;
            }
        }

        // Turns to into a blend weight: a first world at 0.25 and a second at 0.75 give 0.75,
        // three quarters of the way to the second ocean colour. With one visible world both
        // colours are equal, and with none both stay the camera's own colour. A sum near zero
        // falls back to weight 1 instead of dividing.
        float percent = from + to;
        if (Mathf.Approximately(0f, percent))
        {
            to = 1f;
        }
        else
        {
            to /= percent;
        }

        _mapCamera.Color = Color.Lerp(colorFrom, colorTo, to);
    }

    /// <summary>
    /// Worlds are set up before levels.
    /// </summary>
    public void SetupLevels()
    {
        for(int i = 0; i < _worlds.Length; ++i)
        {
            _worlds[i].Setup();
        }

        for(int i = 0; i < _levels.Length; ++i)
        {
            _levels[i].Setup();
        }
    }

    /// <summary>
    /// Disabling stops world updates and colour blending in Update and passes the same flag on to
    /// the camera.
    /// </summary>
    public void SetEnabled(bool enabled)
    {
        isEnabled = enabled;
        _mapCamera.SetEnabled(enabled);
    }

    public void UpdateViewableArea()
    {
        if (_boundsType == EBoundsType.World)
        {
            // The first world is always included, locked or not; later worlds are added only when
            // their data marks them unlocked. At least one world is required.
            Bounds bounds = _worlds[0].Bounds;
            for (int i = 1; i < _worlds.Length; ++i)
            {
                MapWorld mw = _worlds[i];

                Data.World data = DataStorage.Worlds.Get(mw.WorldId);
                if(data != null && data.IsUnlocked)
                {
                    bounds.Encapsulate(mw.Bounds);
                }
            }

            _restrictions.SetViewableArea(bounds.min.x, bounds.max.x, bounds.min.y, bounds.max.y);
        }
        else
        {
            // Each level counts as a one-unit box around its position. The first level seeds the
            // box whether or not it is unlocked, and every level whose world and level data exist
            // and are unlocked is added. At least one level is required.
            Bounds bounds = new Bounds(_levels[0].transform.position, Vector3.one);
            for(int i = 0; i < _levels.Length; ++i)
            {
                MapLevel ml = _levels[i];

                Data.World world = DataStorage.Worlds.Get(ml.WorldId);
                if(world == null)
                {
                    continue;
                }

                Data.LevelInfo info = world.Get(ml.LevelId);
                if(info == null || !info.IsUnlocked)
                {
                    continue;
                }

                bounds.Encapsulate(new Bounds(ml.transform.position, Vector3.one));
            }

            _restrictions.SetViewableArea(bounds.min.x, bounds.max.x, bounds.min.y, bounds.max.y);
        }
    }

    public MapWorld GetViewableWorld(float yMapOffset = 0)
    {
        Bounds bounds = this.MapCamera.GetBounds();
        // Shifts the camera bounds vertically by yMapOffset before testing, then picks the
        // colliding world with the highest WorldId; the first world is the fallback and is not
        // itself tested.
        bounds.center = new Vector3(bounds.center.x, bounds.center.y + yMapOffset, bounds.center.z);

        // for some reason we want the world on top
        MapWorld world = _worlds[0];
        for (int i = 1; i < _worlds.Length; ++i)
        {
            MapWorld tempworld = _worlds[i];
            if (tempworld.HasCollision(bounds))
            {
                if(tempworld.WorldId > world.WorldId)
                {
                    world = tempworld;
                }
            }
        }

        return world;
    }

    public void SetPlayerIconUnlock(int worldId, int levelId)
    {
        // unitIcon is null when no unit icon matches the level, and is passed on as is.
        MapIcon unitIcon = _unitIcons.GetIcon(worldId, levelId);
        _playerIcons.SetPlayerIconUnlock(worldId, levelId, unitIcon);
    }

    public MapWorld GetWorld(int worldId)
    {
        for (int i = 0; i < _worlds.Length; ++i)
        {
            MapWorld world = _worlds[i];
            if (world.WorldId == worldId)
            {
                return world;
            }
        }

        return null;
    }

    /// <summary>
    /// Returns the first level matching both ids, or null.
    /// </summary>
    public MapLevel GetLevel(int worldId, int levelId)
    {
        MapLevel foundLevel = null;

        for (int i = 0; i < _levels.Length; ++i)
        {
            MapLevel ml = _levels[i];
            if (ml.WorldId == worldId && ml.LevelId == levelId)
            {
                return ml;
            }
        }

        return foundLevel;
    }

    /// <summary>
    /// Starts from the scene level for world 0, level 0 and walks every unlocked level, taking it
    /// when its world id is greater than the current pick's, or otherwise when its level id is
    /// greater.
    /// </summary>
    public MapLevel GetLastLevel()
    {
        MapLevel lastLevel = GetLevel(0, 0);
        for (int i = 0; i < _levels.Length; ++i)
        {
            MapLevel ml = _levels[i];

            Data.World world = DataStorage.Worlds.Get(ml.WorldId);
            if (world == null)
            {
                continue;
            }

            Data.LevelInfo info = world.Get(ml.LevelId);
            if (info == null || !info.IsUnlocked)
            {
                continue;
            }

            if (lastLevel.WorldId < ml.WorldId)
            {
                lastLevel = ml;
            }
            else if (lastLevel.LevelId < ml.LevelId)
            {
                lastLevel = ml;
            }
        }

        return lastLevel;
    }

    /// <summary>
    /// Null when the data has no previous level or that level has no scene object.
    /// </summary>
    public MapLevel GetPreviousLevel(int worldId, int levelId)
    {
        Data.World world;
        Data.LevelInfo level;
        if (!DataStorage.Worlds.TryGetPrevious(worldId, levelId, out world, out level))
        {
            return null;
        }
        return GetLevel(world.Id, level.Id);
    }

    /// <summary>
    /// Null when the data has no next level or that level has no scene object.
    /// </summary>
    public MapLevel GetNextLevel(int worldId, int levelId)
    {
        Data.World world;
        Data.LevelInfo level;
        if (!DataStorage.Worlds.TryGetNext(worldId, levelId, out world, out level))
        {
            return null;
        }
        return GetLevel(world.Id, level.Id);
    }

    /// <summary>
    /// New progress can change unlock state, so levels and the camera's viewable area are rebuilt.
    /// </summary>
    void OnProgressRecieved()
    {
        SetupLevels();
        UpdateViewableArea();
    }

    public void SetPlayerIconAndCamera(bool followPlayer, int cameraWorldId, int cameraLevelId)
    {
        // Let's see if we follow
        Data.LevelInfo last_unlocked = DataStorage.Worlds.GetLastUnlocked();
        // Follow is forced when the requested camera level is the last unlocked one.
        // SetPlayerIconToLast does nothing while its gate is closed, but the camera move below
        // still runs.
        if (last_unlocked != null && last_unlocked.WorldId == cameraWorldId && last_unlocked.Id == cameraLevelId)
        {
            followPlayer = true;
        }

        _playerIcons.SetPlayerIconToLast(followPlayer);
        if (!followPlayer)
        {
            // And if we don't follow focus on the level sent in
            MapLevel foundLevel = GetLevel(cameraWorldId, cameraLevelId);
            if (foundLevel != null)
            {
                MapCamera.MoveTo(foundLevel.transform.position);
            }
        }
    }

    /// <summary>
    /// Draws the restriction area in the editor scene view.
    /// </summary>
    void OnDrawGizmos()
    {
        _restrictions.OnDrawGizmos(_mapCamera);
    }
}
