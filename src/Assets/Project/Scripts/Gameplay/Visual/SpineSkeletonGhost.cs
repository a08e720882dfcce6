/*
 * Keeps a list of ghost records (position, scale, colour) for a fading trail. Each Update first
 * lowers every ghost's alpha by fadeSpeed times scaled delta time and drops those at or below
 * zero. While enabled and a SkeletonRenderer was found, it then records the current position once
 * per spawnRate seconds. Refresh must have run first, because it looks up the renderer. A pending
 * material refresh clears the list at the next spawn.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Trail of fading copies of a skeleton: while enabled it leaves a ghost every 1/spawnRate seconds, each fading out at fadeSpeed.
/// </summary>
public class SpineSkeletonGhost : MonoBehaviour {
  public struct Ghost {
    public Vector3 position;
    public float scale;
    public Color color;
  }

  public bool isEnabled = true;
  public Color color = new Color(1, 1, 1, 0.5f);
  public float scale = 1;
  public float spawnRate = 0.05f;
  public float fadeSpeed = 10;

  private SkeletonRenderer _skeletonRenderer;
  private readonly List<Ghost> ghosts = new List<Ghost>();
  private float nextSpawnTime;
  private bool refreshMaterials;

  public void Refresh () {
    _skeletonRenderer = GetComponent<SkeletonRenderer>();
    ghosts.Clear();
    nextSpawnTime = 0;
  }

  public void MarkForRefreshMaterials () {
    refreshMaterials = true;
  }

  void Update () {
    float dt = Time.deltaTime * GameTime.TimeScale;

    for (int i = ghosts.Count - 1; i >= 0; i--) {
      var ghost = ghosts[i];
      // With the default alpha 0.5 and fadeSpeed 10, a ghost lasts 0.05 s of scaled time, which is
      // one default spawn interval.
      ghost.color.a -= fadeSpeed * dt;

      if (ghost.color.a <= 0) {
        ghosts.RemoveAt(i);
      }
      else {
        ghosts[i] = ghost;
      }
    }

    if (!isEnabled || _skeletonRenderer == null) {
      return;
    }

    nextSpawnTime -= dt;

    if (nextSpawnTime <= 0) {
      nextSpawnTime = spawnRate;

      if (refreshMaterials) {
        ghosts.Clear();
        refreshMaterials = false;
      }

      ghosts.Add(new Ghost { position = transform.position, scale = scale, color = color });
    }
  }
}
