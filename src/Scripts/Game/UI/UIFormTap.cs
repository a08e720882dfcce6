/*
 * Shows a "tap" hint near the last enemy of a wave to point the player at the final item drops.
 * When a kill leaves zero units, it plays a sound, waits a second, and sizes a square around the
 * kill spot from the wave's final drop count. It then places the hint in a screen quadrant offset
 * by that size, plays its modifiers and waits until every drop is collected, destroyed or
 * deactivated before playing them back. Level unload and restart stop the coroutine and hide the
 * hint. The hint's flips, rotations and offsets for each quadrant come from inspector settings.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UIFormTap : UIForm {
  #region Inspector
  [Header("Content")]
  [SerializeField]
  private RectTransform tapContext;
  [SerializeField]
  private RectTransform tapText;
  [SerializeField]
  private RectTransform tapArrow;
  [SerializeField]
  private RectTransform formTransform;
  [SerializeField]
  private float maxDistance = 1.0f;

  [Header("Tap directions")]
  [SerializeField]
  private TapPositionSettings[] positionSettings;

  [Header("Audio")]
  [SerializeField]
  private EAudioClip audioClip = EAudioClip.FinalUnitKill;
  #endregion

  #region Private variables
  /// <summary>
  /// Collected from tapContext's children in Awake; Reset and the coroutine iterate this array.
  /// </summary>
  private UIModifier[] modifiers;
  private UIFlip tapTextFlip;
  private UIFlip tapArrowFlip;
  /// <summary>
  /// Half-extent used to push the hint away from the target; set in DoWaitForDrops before each
  /// SetTap.
  /// </summary>
  private Vector2 size = Vector2.zero;
  #endregion

  #region Monobehaviour functions
  protected override void Awake() {
    base.Awake();
    // Must be assigned before Reset, which loops over the modifiers.
    modifiers = tapContext.GetComponentsInChildren<UIModifier>();
    Reset();
    tapTextFlip = tapText.GetComponentInChildren<UIFlip>();
    tapArrowFlip = tapArrow.GetComponentInChildren<UIFlip>();

    // Game may be absent, so the kill subscription is optional; LevelController is used unguarded
    // here.
    if (Game.Instance != null) {
      Game.Instance.Statistics.onUnitKilled += OnUnitKilled;
    }
    LevelController.Instance.onLevelUnloaded += OnLevelUnloaded;
    LevelController.Instance.onLevelRestarted += OnLevelRestarted;
  }
  /// <summary>
  /// Unsubscribes with null checks, because the singletons may already be destroyed on teardown.
  /// </summary>
  protected override void OnDestroy() {
    base.OnDestroy();
    if (Game.Instance != null) {
      Game.Instance.Statistics.onUnitKilled -= OnUnitKilled;
    }
    if (LevelController.Instance != null) {
      LevelController.Instance.onLevelUnloaded -= OnLevelUnloaded;
      LevelController.Instance.onLevelRestarted -= OnLevelRestarted;
    }
  }
  #endregion

  #region Observers
  private void OnLevelUnloaded() {
    StopAllCoroutines();
    Reset();
  }
  private void OnLevelRestarted() {
    StopAllCoroutines();
    Reset();
  }
  private void OnUnitKilled(UnitController controller) {
    int unitsRemaining = LevelController.Instance.WaveLoader.GetUnitsRemaining();
    // Reacts only to the kill that leaves no units in the wave.
    if (unitsRemaining != 0) {
      return;
    }

    if (UIAudioController.Instance != null) {
      UIAudioController.Instance.PlaySfx(audioClip);
    }

    StartCoroutine(DoWaitForDrops(controller));
  }
  private IEnumerator DoWaitForDrops(UnitController controller) {
    // The one-second delay gives the drops time to spawn before they are searched for below.
    yield return new WaitForSeconds(1);
    Data.WaveOptionDrop wo = LevelController.Instance.WaveLoader.GetOption<Data.WaveOptionDrop>();
    int radius = wo.FinalDropCount;
    Vector3 wp = controller.transform.localPosition;
    wp += new Vector3(0, 1);
    float dropDistance = DataStorage.Configuration.ItemDropDistance;
    // Square side is drop spacing times final drop count, e.g. 0.5 × 4 = 2 world units.
    float boxSize = dropDistance * radius;
    size = new Vector2(boxSize, boxSize);
    // Positions tapContext first so the nearest-drop search below measures from the hint's actual
    // position.
    SetTap(wp);
    float nearestDistance = float.MaxValue;
    DropItem nearestItem = null;
    DropItem[] items = GameObject.FindObjectsOfType<DropItem>();
    for (int i = 0; i < items.Length; i++) {
      float distance = Vector3.Distance(items[i].transform.position, tapContext.position);
      if (distance < nearestDistance) {
        nearestDistance = distance;
        nearestItem = items[i];
      }
    }
    if (nearestItem != null) {
      // If the closest drop lies outside maxDistance, the box is resized to that drop's distance
      // from the killed unit, so the hint clears the spread-out drops.
      if (nearestDistance > maxDistance) {
        Vector3 distance = controller.transform.position - nearestItem.transform.position;
        boxSize = distance.magnitude;
      }
    }
    size = new Vector2(boxSize, boxSize);
    // wp is reused unchanged, because SetTap(Vector3) takes a copy and the ref offset only alters
    // that copy.
    SetTap(wp);

    if (modifiers != null) {
      for (int i = 0; i < modifiers.Length; i++) {
        modifiers[i].Go(false);
      }
    }
    DropItem[] drops = GameObject.FindObjectsOfType<DropItem>();
    foreach (DropItem di in drops) {
      // Unity's overloaded null test makes destroyed drops end the wait; otherwise it yields a
      // frame at a time until each drop is collected or deactivated.
      while (di != null && (di.IsCollected == false && di.gameObject.activeSelf == true)) {
        yield return null;
      }
    }

    // Plays the modifiers back once all drops are gone.
    for (int i = 0; i < modifiers.Length; i++) {
      modifiers[i].Go(true);
    }
  }
  #endregion

  #region Taptext location functions
  public void SetTap(Vector3 position) {
    ETapDirection direction = CalculateOptimalDirection(ref position);
    SetTap(direction, position);
  }

  public void SetTap(ETapDirection direction, Vector3 position) {
    tapContext.gameObject.SetActive(true);
    SetupTapFromSettings(direction);
    // Viewport coordinates run from 0 to 1 and are scaled by the form's rect, e.g. (0.25, 0.5) on
    // an 800×600 form gives (200, 300).
    Vector2 viewportPosition = Camera.main.WorldToViewportPoint(position);
    Vector2 percentagePosition = viewportPosition;
    percentagePosition.x *= formTransform.rect.size.x;
    percentagePosition.y *= formTransform.rect.size.y;
    tapContext.anchoredPosition = percentagePosition;
  }

  /// <summary>
  /// Picks the quadrant of the target relative to the world origin and shifts it by size toward the
  /// origin. For example, (-3, -2) with size (2, 2) becomes (-1, 0) and returns BottomLeft. A point
  /// with x of 0 and positive y falls through to TopRight.
  /// </summary>
  private ETapDirection CalculateOptimalDirection(ref Vector3 target) {
    if (formTransform == null) {
      return ETapDirection.TopLeft;
    }
    if (target.x <= 0 && target.y <= 0) {
      target.x += size.x;
      target.y += size.y;
      return ETapDirection.BottomLeft;
    } else if (target.x > 0 && target.y <= 0) {
      target.x += -size.x;
      target.y += size.y;
      return ETapDirection.BottomRight;
    } else if (target.x < 0 && target.y > 0) {
      target.x += size.x;
      target.y += -size.y;
      return ETapDirection.TopLeft;
    } else {
      target.x += -size.x;
      target.y += -size.y;
      return ETapDirection.TopRight;
    }
  }

  private void SetupTapFromSettings(ETapDirection direction) {
    // Get the tap settings
    TapPositionSettings settings = GetSettings(direction);
    // With no settings for the direction, the previous flip, rotation and offset layout stays in
    // place.
    if (settings == null) {
      return;
    }

    // Tap
    if (tapTextFlip == null) {
      tapTextFlip = tapText.GetComponentInChildren<UIFlip>();
    }
    tapTextFlip.SetFlipX(settings.tapFlipX);
    tapTextFlip.SetFlipY(settings.tapFlipY);
    tapText.rotation = Quaternion.Euler(new Vector3(0, 0, settings.tapZRotation));

    // Offset text
    tapText.anchoredPosition = settings.tapOffset;

    // Arrow
    if (tapArrowFlip == null) {
      tapArrowFlip = tapArrow.GetComponentInChildren<UIFlip>();
    }
    tapArrowFlip.SetFlipX(settings.arrowFlipX);
    tapArrowFlip.SetFlipY(settings.arrowFlipY);
    // Moves the arrow pivot to the flipped corner so the arrow extends from its anchor in the
    // flipped direction.
    tapArrow.pivot = new Vector2() { x = settings.arrowFlipX ? 1 : 0, y = settings.arrowFlipY ? 1 : 0 };
    tapArrow.rotation = Quaternion.Euler(new Vector3(0, 0, settings.arrowZRotation));
    tapArrow.anchoredPosition = Vector2.zero;
  }

  /// <summary>
  /// Linear search that returns the first entry for the direction, or null if none exists.
  /// </summary>
  private TapPositionSettings GetSettings(ETapDirection direction) {
    for (int i = 0; i < positionSettings.Length; i++) {
      if (positionSettings[i].tapDirection == direction) {
        return positionSettings[i];
      }
    }
    return null;
  }

  [System.Serializable]
  private class TapPositionSettings {
    public ETapDirection tapDirection;
    public bool tapFlipX = false;
    public bool tapFlipY = false;
    public float tapZRotation = 0;

    [Header("Tap text settings")]
    public Vector2 tapOffset = Vector2.zero;

    [Header("Arrow Settings")]
    public bool arrowFlipX = false;
    public bool arrowFlipY = false;
    public float arrowZRotation = 0;
  }
  #endregion

  #region Reset
  private void Reset() {
    for (int i = 0; i < modifiers.Length; i++) {
      modifiers[i].Reset();
    }
    // Hides the hint until the next SetTap reactivates it.
    tapContext.gameObject.SetActive(false);
  }
  #endregion

  public enum ETapDirection {
    TopLeft,
    TopRight,
    BottomLeft,
    BottomRight
  }
}
