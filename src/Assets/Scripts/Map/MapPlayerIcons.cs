/*
 * Places the local player's map icon and a set of friend icons on the level map. The player icon
 * gets its picture and its last unlocked level in Start. After that it moves only through the
 * three Set methods, which share the iconsSat gate that a completed backend progress fetch
 * reopens. Friend icons are created inactive, one per friend id. A coroutine started in Start
 * shows those whose level lies inside the padded camera view and hides the rest, running one pass
 * each time LateUpdate or a friends update raises isFriendUpdateAllowed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

public class MapPlayerIcons : MonoBehaviour
{
    [Header("Root")]
    [SerializeField]
    private MapRoot root;

    [Header("Friends")]
    [FormerlySerializedAs("playerIconPrefab")]
    [SerializeField]
    private MapPlayerIcon iconPrefab;
    [SerializeField]
    private MapPlayerIcon _playerIcon;
    /// <summary>
    /// Set by each of the three player icon Set methods so that only the first call moves the icon;
    /// OnProgressRecieved clears it so the next call runs again. SetPlayerIconUnlock and
    /// SetToLastFromCurrent skip the check when force is true.
    /// </summary>
    private bool iconsSat = false;
    /// <summary>
    /// Gates the friend coroutine; only SetFriendsVisibility writes it, and OnUpdatedFriends turns
    /// it on through that method.
    /// </summary>
    private bool isVisible = false;
    /// <summary>
    /// Raised when the camera has moved or the friend list changed, and cleared at the start of
    /// each coroutine pass, so a pass runs once per such event rather than on every tick.
    /// </summary>
    private bool isFriendUpdateAllowed = false;

    public MapPlayerIcon PlayerIcon
    {
        get
        {
            return _playerIcon;
        }
    }
    
    [Header("Behaviour")]
    [SerializeField]
    private float timeBetweenTicks = 0.25f;
    [SerializeField]
    private float timeBetweenShow = 0.25f;
    /// <summary>
    /// Added above the camera bounds, with bottomPadding added below, so that friends on levels
    /// just outside the view are still shown; with the defaults a view spanning y -5 to 5 is tested
    /// as y -7.5 to 5.5.
    /// </summary>
    [SerializeField]
    private float topPadding = 0.5f;
    [SerializeField]
    private float bottomPadding = 2.5f;
    /// <summary>
    /// A list of all our friends that have something in common with our game
    /// </summary>
    private List<MapPlayerIcon> friendsIcons = new List<MapPlayerIcon>();

    /// <summary>
    /// Subscribes to friend and progress events here, and OnDestroy removes the same handlers; each
    /// subscription is skipped when its singleton is absent.
    /// </summary>
    void Awake()
    {
        if (Friends.Instance != null)
        {
            Friends.Instance.onUpdated += OnUpdatedFriends;
            Friends.Instance.onUpdatedYou += OnUpdatedYou;
        }
        if (WebBackendHandler.Instance != null)
        {
            WebBackendHandler.Instance.onGetProgressCompleted += OnProgressRecieved;
        }
    }

    void Start()
    {
        if (Friends.Instance != null)
        {
            Friends.You yourData = Friends.Instance.YourData;
            if (yourData.LoadImage())
            {
                _playerIcon.SetPicture(yourData.Texture);
            }
            else
            {
                _playerIcon.SetDefaultPicture();
            }

            // Stays at world 0, level 0 when nothing is unlocked yet.
            int worldId = 0;
            int levelId = 0;
            Data.LevelInfo last_unlocked = DataStorage.Worlds.GetLastUnlocked();
            if (last_unlocked != null)
            {
                worldId = last_unlocked.WorldId;
                levelId = last_unlocked.Id;
            }
            _playerIcon.Set(Prefs.GetFacebookId(), worldId, levelId, true);
        }

        // Started by name so that OnDestroy can stop it with the same string; its first pass still
        // waits on isVisible and isFriendUpdateAllowed.
        StartCoroutine("DoIconBehaviour");
        this.CreateFriendIcons();
    }

    void OnDestroy()
    {
        if(Friends.Instance != null)
        {
            Friends.Instance.onUpdated -= OnUpdatedFriends;
            Friends.Instance.onUpdatedYou -= OnUpdatedYou;
        }

        if(WebBackendHandler.Instance != null)
        {
            WebBackendHandler.Instance.onGetProgressCompleted -= OnProgressRecieved;
        }

        StopCoroutine("DoIconBehaviour");
    }

    /// <summary>
    /// LateUpdate runs after every Update, so camera movement made this frame is seen here; the
    /// flag stays raised until the coroutine consumes it.
    /// </summary>
    void LateUpdate()
    {
        if (root.MapCamera.HasCameraMoved)
        {
            isFriendUpdateAllowed = true;
        }
    }

    /// <summary>
    /// Runs for the lifetime of the component, showing in-view friend icons one at a time and
    /// hiding those out of view.
    /// </summary>
    private IEnumerator DoIconBehaviour()
    {
        UIFormMain uiMain = UIManager.Instance.GetForm<UIFormMain>();

        while (true)
        {
            // Waits frame by frame until friends are visible, an update was requested, the map
            // animator is idle and the main form is hidden.
            while(!isVisible || !isFriendUpdateAllowed || root.Animator.IsAnimating || uiMain.IsVisible)
            {
                yield return null;
            }

            // Cleared before the pass so that an update requested while this pass is yielding
            // triggers another pass.
            isFriendUpdateAllowed = false;
            Bounds bounds = root.MapCamera.GetBounds();
            // The two-argument Vector3 constructors leave z at 0, so both corners sit at z 0; each
            // level position gets that z below, so Contains compares only x and y.
            bounds.min = new Vector3(bounds.min.x, bounds.min.y - this.bottomPadding);
            bounds.max = new Vector3(bounds.max.x, bounds.max.y + this.topPadding);

            for (int i = 0; i < friendsIcons.Count; ++i)
            {
                MapPlayerIcon icon = friendsIcons[i];
                MapLevel ml = root.GetLevel(icon.WorldId, icon.LevelId);
                if (ml == null)
                    continue;

                // Icons whose friend is no longer in the list are left untouched.
                Friends.Friend friend = Friends.Instance.List.GetFriend(icon.Id);
                if (friend == null)
                    continue;

                Vector3 position = ml.transform.position;
                position.z = bounds.min.z;

                if (bounds.Contains(position))
                {
                    if (!icon.IsVisible)
                    {
                        // only show icon when we don't have more than 3 on a level
                        if (ml.IconCount < 3)
                        {
                            // Only the first icon on a level loads the friend's picture; icons
                            // added to a level that already holds one keep whatever picture they
                            // have. If the image fails to load, the icon stays inactive and is
                            // tried again on a later pass.
                            if(ml.IconCount == 0)
                            {
                                if (!friend.LoadImage())
                                {
                                    continue;
                                }
                                icon.SetPicture(friend.Texture);
                            }

                            icon.gameObject.SetActive(true);
                            icon.SetPosition(ml);
                            icon.Show(false);
                            // Staggers the icons so they appear one after another; the pass
                            // continues with the next icon after this wait.
                            yield return new WaitForSeconds(timeBetweenShow);
                        }
                    }
                }
                else
                {
                    // Runs for every out-of-view icon, visible or not, and also takes the icon off
                    // its level's icon count.
                    icon.Hide(ml, false);
                    ml.RemoveFromLevel(icon);
                }
            }

            yield return new WaitForSeconds(timeBetweenTicks);
        }
    }

    /// <summary>
    /// Adds one inactive icon for each friend id not yet in friendsIcons, so calling it again after
    /// a friends update adds only new friends. Each icon is parented under this object and reports
    /// back through OnMapIconHideCompleted.
    /// </summary>
    private void CreateFriendIcons()
    {
        if (Friends.Instance == null)
        {
            return;
        }

        Friends.Friend[] tempFriend = Friends.Instance.List.Entries;
        foreach (Friends.Friend friend in tempFriend)
        {
            if (!ExistsFriendIcon(friend.Id))
            {
                MapPlayerIcon instance = Instantiate<MapPlayerIcon>(iconPrefab);
                instance.transform.parent = transform;
                instance.Set(friend.Id, friend.WorldId, friend.LevelId, false);
                instance.OnHideCompleted += OnMapIconHideCompleted;
                instance.gameObject.SetActive(false);
                friendsIcons.Add(instance);
            }
        }
    }

    /// <summary>
    /// Callback for when a friend icon has completed it's transition
    /// </summary>
    /// <param name="icon"></param>
    private void OnMapIconHideCompleted(MapIcon icon)
    {
        // Once hidden, the icon drops back to the default picture and Dispose is called on the
        // friend entry if it is still listed; a later show on an empty level calls LoadImage
        // again.
        MapPlayerIcon _icon = icon as MapPlayerIcon;
        _icon.SetDefaultPicture();
        Friends.Friend friend = Friends.Instance.List.GetFriend(_icon.Id);
        if (friend != null)
        {
            friend.Dispose();
        }
    }

    /// <summary>
    /// Returns a friend icon based on an id
    /// </summary>
    /// <param name="id"></param>
    /// <returns></returns>
    private MapPlayerIcon GetFriendIcon(int id)
    {
        // Linear search that returns the first icon with the id, or null.
        for(int i = 0; i < friendsIcons.Count; ++i)
        {
            MapPlayerIcon icon = friendsIcons[i];
            if(icon.Id == id)
            {
                return icon;
            }
        }

        return null;
    }
    /// <summary>
    /// Checks whether or not we already have a permanent map icon for a friend
    /// </summary>
    /// <param name="id">The id of the friend</param>
    /// <returns>Whether or not we have a friend</returns>
    private bool ExistsFriendIcon(long id)
    {
        for (int i = 0; i < friendsIcons.Count; ++i)
        {
            if (friendsIcons[i].Id == id)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Sets the position of the flag to a new level and perform a "flag waving" unlock animation and camera movement
    /// </summary>
    /// <param name="worldId"></param>
    /// <param name="levelId"></param>
    public void SetPlayerIconUnlock(int worldId, int levelId, MapIcon unitIcon, bool force = false)
    {
        if(!force && iconsSat)
        {
            return;
        }

        iconsSat = true;

        Data.World previous_world = null;
        Data.LevelInfo previous_level = null;
        // Animates the player icon from the level before (worldId, levelId) to that level together
        // with unitIcon. When no previous level exists nothing animates, yet iconsSat stays set.
        // The icon's own world and level are not updated here.
        if (DataStorage.Worlds.TryGetPrevious(worldId, levelId, out previous_world, out previous_level))
        {
            MapLevel previous_map_level = root.GetLevel(previous_world.Id, previous_level.Id);
            MapLevel current_map_level = root.GetLevel(worldId, levelId);
            root.Animator.AnimateIconUnlock(previous_map_level, current_map_level, 1f, _playerIcon, unitIcon, true);
        }
    }

    /// <summary>
    /// Sets the position of the flag to a new level and performs a "flag waving" animation and camera movement
    /// </summary>
    /// <param name="worldId"></param>
    /// <param name="levelId"></param>
    public void SetToLastFromCurrent(int worldId, int levelId, bool force = false, bool cameraFollow = false)
    {
        if (!force && iconsSat)
        {
            return;
        }

        iconsSat = true;

        // Read before Set below overwrites the icon's world and level, so the animation starts
        // where the icon currently is.
        MapLevel previous_map_level = root.GetLevel(_playerIcon.WorldId, _playerIcon.LevelId);
        MapLevel current_map_level = root.GetLevel(worldId, levelId);
        _playerIcon.Set(worldId, levelId);
        root.Animator.AnimateFromCurrentPosition(previous_map_level, current_map_level, 0f, _playerIcon, cameraFollow);
    }

    /// <summary>
    /// Sets the position of the flag to the last unlocked level without animation
    /// </summary>
    public void SetPlayerIconToLast(bool followPlayer)
    {
        if (iconsSat)
        {
            return;
        }

        iconsSat = true;

        // When nothing is unlocked, the gate is still closed and the icon stays where it is.
        Data.LevelInfo last_unlocked = DataStorage.Worlds.GetLastUnlocked();
        if (last_unlocked != null)
        {
            MapLevel previous_map_level = root.GetLevel(_playerIcon.WorldId, _playerIcon.LevelId);
            MapLevel current_map_level = root.GetLevel(last_unlocked.WorldId, last_unlocked.Id);
            _playerIcon.Set(last_unlocked.WorldId, last_unlocked.Id);
            root.Animator.AnimateIconFirstEnter(previous_map_level, current_map_level, 0f, _playerIcon, followPlayer);
        }
    }

    /// <summary>
    /// Changes the visibility of our friends icons
    /// </summary>
    /// <param name="visible"></param>
    public void SetFriendsVisibility(bool visible)
    {
        isVisible = visible;
        // Hiding acts at once on every visible icon, while showing only lets the coroutine pick
        // icons up on its next allowed pass.
        if (!isVisible)
        {
            for (int i = 0; i < friendsIcons.Count; ++i)
            {
                MapIcon icon = friendsIcons[i];
                if (icon.IsVisible)
                {
                    MapLevel mapLevel = root.GetLevel(icon.WorldId, icon.LevelId);
                    icon.Hide(mapLevel, false);
                }
            }
        }
    }

    private void OnUpdatedFriends()
    {
        CreateFriendIcons();
        SetFriendsVisibility(true);
        // Forces a coroutine pass even though the camera has not moved.
        isFriendUpdateAllowed = true;
    }

    private void OnUpdatedYou()
    {
        // Repeats the picture logic from Start whenever the player's own data changes.
        if (_playerIcon != null)
        {
            Friends.You yourData = Friends.Instance.YourData;
            if (yourData.LoadImage())
            {
                _playerIcon.SetPicture(yourData.Texture);
            }
            else
            {
                _playerIcon.SetDefaultPicture();
            }
        }
    }

    private void OnProgressRecieved()
    {
        iconsSat = false;
    }
}
