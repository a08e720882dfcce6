/*
 * Runs coroutine-driven map transitions: a player icon moving to a newly unlocked level (within
 * one world, or across worlds by boat), its first entry onto the map, a move from its current
 * level, and a camera pan to a chest. Each public Animate method sets IsAnimating, does any
 * immediate setup, and starts a coroutine. A typical coroutine waits for the delay, hides the icon
 * at the old level, pans the camera, reveals the target, and shows the icon before clearing the
 * flag. Camera targets are passed through root.Restrictions.GetPoint so pans stay inside the
 * allowed area.
 */
using UnityEngine;
using System.Collections;
using System;

public class MapAnimator : MonoBehaviour {

    [Header("Root")]
    [SerializeField] MapRoot root = null;

    [Header("Unlock Animation")]
    [SerializeField] float unlockCameraDuration = 1f;

    /// <summary>
    /// Raised at the end of DoUnlockWorld and DoUnlockLevel, after the icon's show animation has
    /// finished; the first-enter, current-position and chest routes never raise it.
    /// </summary>
    public System.Action onUnlockedLevelCompleted;

    /// <summary>
    /// True only while the chest pan runs; IsAnimating is also set for that pan.
    /// </summary>
    public bool IsAnimatingChest {get; private set; }

    /// <summary>
    /// Every public Animate method sets this flag and its coroutine clears it, so overlapping
    /// animations share it and the first one to finish clears it.
    /// </summary>
    public bool IsAnimating
    {
        get;
        private set;
    }

    /// <summary>
    /// The icon is snapped back to `from` and recorded there before the coroutine runs. For a
    /// same-world move, the camera follows only when `icon` is the root's player icon.
    /// </summary>
    public void AnimateIconUnlock(MapLevel from, MapLevel to, float delay, MapPlayerIcon icon, MapIcon unitIcon, bool resetCameraPosition = false)
    {
        IsAnimating = true;
        // The target level stays inactive until the coroutine reactivates it and calls to.Show.
        to.gameObject.SetActive(false);

        if(unitIcon != null)
        {
            unitIcon.Show(true);
        }

        to.RemoveFromLevel(icon);
        icon.SetPosition(from);
        icon.Set(from.WorldId, from.LevelId);

        if(resetCameraPosition)
        {
            root.MapCamera.MoveTo(root.Restrictions.GetPoint(root.MapCamera, from.transform.position));
        }

        // A different WorldId takes the boat route; otherwise the icon moves level to level within
        // the same world.
        if(from.WorldId != to.WorldId)
        {
            StartCoroutine(DoUnlockWorld(to, from, delay, icon, unitIcon));
        }
        else
        {
            StartCoroutine(DoUnlockLevel(to, from, delay, icon, unitIcon, root.PlayerIcons.PlayerIcon == icon));
        }
    }

    /// <summary>
    /// The camera first centres on the boat. The boat is started but then disabled, and it is
    /// re-enabled only after the icon has hidden and left `from`.
    /// </summary>
    IEnumerator DoUnlockWorld(MapLevel to, MapLevel from, float delay, MapPlayerIcon icon, MapIcon unitIcon)
    {
        MapWorld world = root.GetWorld(from.WorldId);
        world.Boat.Play(to.WorldId);
        world.Boat.enabled = false;

        root.MapCamera.MoveTo(root.Restrictions.GetPoint(root.MapCamera, world.Boat.transform.position));

        yield return new WaitForSeconds(delay);

        icon.Hide(from, false);
        while(icon.IsAnimating())
        {
            yield return null;
        }

        from.RemoveFromLevel(icon);

        MapCamera camera = root.MapCamera;
        world.Boat.enabled = true;
        Vector2 cameraFrom = camera.transform.position;
        Vector2 cameraTo = to.transform.position;
        // The camera tracks the boat's progress: at NormalizedTime 0.5 it sits halfway between its
        // start and the target level, then is clamped by GetPoint.
        while (world.Boat.IsPlaying)
        {
            float t = world.Boat.NormalizedTime;
            Vector2 position = Vector2.Lerp(cameraFrom, cameraTo, t);
            position = root.Restrictions.GetPoint(camera, position);
            camera.MoveTo(position);
            yield return null;
        }

        // The unit icon finishes hiding before the target level is revealed.
        if(unitIcon != null)
        {
            unitIcon.Hide(false);
            while(unitIcon.IsAnimating())
            {
                yield return null;
            }
        }

        to.gameObject.SetActive(true);
        to.Show();

        icon.SetPosition(to);
        icon.Show(false);

        while(icon.IsAnimating())
        {
            yield return null;
        }
        IsAnimating = false;

        if(onUnlockedLevelCompleted != null)
        {
            onUnlockedLevelCompleted();
        }
    }

    /// <summary>
    /// Same-world unlock: the icon is moved and re-recorded at `to` while still hidden, then shown
    /// there after the optional camera pan.
    /// </summary>
    IEnumerator DoUnlockLevel(MapLevel to, MapLevel from, float delay, MapPlayerIcon icon, MapIcon unitIcon, bool shouldFollow)
    {
        yield return new WaitForSeconds(delay);

        icon.Hide(from, false);
        while(icon.IsAnimating())
        {
            yield return null;
        }
        from.RemoveFromLevel(icon);
        icon.SetPosition(to);
        icon.Set(to.WorldId, to.LevelId);

        if(shouldFollow)
        {
            MapCamera camera = root.MapCamera;
            Vector2 fromPosition = camera.transform.position;
            Vector2 toPosition = root.Restrictions.GetPoint(camera, to.transform.position);

            // time rises from 0 to at least 1 at 1/unlockCameraDuration per second; with a
            // duration of 1 at 60 fps that is about 60 frames. SmoothStep eases both ends and
            // clamps t, so the last frame lands exactly on toPosition.
            float time = 0;
            float speed = 1f / unlockCameraDuration;
            while(time < 1f)
            {
                time += Time.deltaTime * speed;
                camera.MoveTo(Vector2.Lerp(fromPosition, toPosition, Mathf.SmoothStep(0f, 1f, time)));
                yield return null;
            }
        }

        if(unitIcon != null)
        {
            unitIcon.Hide(false);
            while(unitIcon.IsAnimating())
            {
                yield return null;
            }
        }

        to.gameObject.SetActive(true);
        to.Show();

        icon.Show(false);

        while(icon.IsAnimating())
        {
            yield return null;
        }
        IsAnimating = false;

        if(onUnlockedLevelCompleted != null)
        {
            onUnlockedLevelCompleted();
        }
    }

    /// <summary>
    /// A null `to` falls back to root.GetLastLevel(). The icon is removed from `from`, placed at
    /// `to` and hidden before the coroutine starts.
    /// </summary>
    public void AnimateIconFirstEnter(MapLevel from, MapLevel to, float delay, MapPlayerIcon icon , bool cameraShouldFollow = false)
    {
        if(to == null)
        {
            to = root.GetLastLevel();
        }

        from.RemoveFromLevel(icon);
        icon.SetPosition(to);
        icon.Hide(from, true);

        IsAnimating = true;
        StartCoroutine(DoAnimateFirstEnter(to, delay, icon, cameraShouldFollow));
    }

    IEnumerator DoAnimateFirstEnter(MapLevel to, float delay, MapPlayerIcon icon, bool shouldFollow)
    {
        yield return new WaitForSeconds(delay);
        if(shouldFollow)
        {
            MapCamera camera = root.MapCamera;
            Vector2 fromPosition = camera.transform.position;
            Vector2 toPosition = root.Restrictions.GetPoint(camera, to.transform.position);

            float time = 0;
            float speed = 1f / unlockCameraDuration;
            while(time < 1f)
            {
                time += Time.deltaTime * speed;
                camera.MoveTo(Vector2.Lerp(fromPosition, toPosition, Mathf.SmoothStep(0f, 1f, time)));
                yield return null;
            }
        }

        icon.Show(false);
        // The icon is registered at the target level only after the optional pan, together with
        // Show and Set.
        to.SetUserAtLevel(icon);
        icon.Set(to.WorldId, to.LevelId);

        while(icon.IsAnimating())
        {
            yield return null;
        }
        IsAnimating = false;
    }

    public void AnimateFromCurrentPosition(MapLevel from, MapLevel to, float delay, MapPlayerIcon icon, bool cameraFollow = false)
    {
        IsAnimating = true;
        StartCoroutine(DoAnimateFromCurrent(from, to, icon, delay, cameraFollow));
    }

    /// <summary>
    /// The camera follows only when the icon is the player and cameraFollow is set; the icon is
    /// placed at `to` after the pan and then shown.
    /// </summary>
    IEnumerator DoAnimateFromCurrent(MapLevel from, MapLevel to, MapPlayerIcon icon, float delay, bool cameraFollow)
    {
        yield return new WaitForSeconds(delay);

        icon.Hide(from, false);
        while(icon.IsAnimating())
        {
            yield return null;
        }
        from.RemoveFromLevel(icon);

        if(icon.IsPlayer && cameraFollow)
        {
            MapCamera camera = root.MapCamera;
            Vector2 fromPosition = camera.transform.position;
            Vector2 toPosition = root.Restrictions.GetPoint(camera, to.transform.position);

            float time = 0;
            float speed = 1f / unlockCameraDuration;
            while (time < 1f)
            {
                time += Time.deltaTime * speed;
                camera.MoveTo(Vector2.Lerp(fromPosition, toPosition, Mathf.SmoothStep(0f, 1f, time)));
                yield return null;
            }
        }

        icon.SetPosition(to);
        icon.Show(false);

        while(icon.IsAnimating())
        {
            yield return null;
        }
        IsAnimating = false;
    }

    /// <summary>
    /// Pans the camera to the chest position with the same eased timing as the level pans.
    /// </summary>
    public void AnimateChestOpen(Vector2 chestPosition)
    {
        IsAnimating = true;
        StartCoroutine(DoAnimateChestOpen(chestPosition));
    }

    IEnumerator DoAnimateChestOpen(Vector2 chestPosition)
    {
        IsAnimatingChest = true;

        MapCamera camera = root.MapCamera;
        Vector2 from = camera.transform.position;
        Vector2 to = root.Restrictions.GetPoint(camera, chestPosition);
        float time = 0;
        float speed = 1f / unlockCameraDuration;
        while(time < 1f)
        {
            time += Time.deltaTime * speed;
            camera.MoveTo(Vector2.Lerp(from, to, Mathf.SmoothStep(0f, 1f, time)));
            yield return null;
        }

        IsAnimatingChest = false;
        IsAnimating = false;
    }
}
