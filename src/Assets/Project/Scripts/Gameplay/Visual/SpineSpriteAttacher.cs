/*
 * Puts a sprite into one named slot of the object's Spine skeleton through a region attachment
 * built once and cached. Attach places it, Detach removes it only while the slot still holds it,
 * and Clear also drops the cache so the next Attach rebuilds from the current sprite.
 */
using Spine;
using UnityEngine;

/// <summary>
/// Puts a Sprite into a slot of the SkeletonRenderer on the same object, as a region attachment that can be scaled.
/// </summary>
public class SpineSpriteAttacher : MonoBehaviour {
  public Sprite sprite;
  public string slot = string.Empty;

  [SerializeField]
  private bool _attachOnStart = true;
  [SerializeField]
  private float _scale = 1;

  private RegionAttachment attachment;

  public RegionAttachment Attachment {
    get {
      return attachment;
    }
  }

  /// <summary>
  /// Looked up on every access. It is null with no SkeletonRenderer, no skeleton yet or no slot of
  /// that name.
  /// </summary>
  private Slot Slot {
    get {
      var skeletonRenderer = GetComponent<SkeletonRenderer>();
      return skeletonRenderer != null && skeletonRenderer.skeleton != null ? skeletonRenderer.skeleton.FindSlot(slot) : null;
    }
  }

  void Start () {
    if (_attachOnStart) {
      Attach();
    }
  }

  public void Attach () {
    var target = Slot;

    if (sprite == null || target == null) {
      return;
    }

    // Built only once, so a new sprite shows only after Clear.
    if (attachment == null) {
      attachment = SpriteAttachmentLoader.NewRegionAttachment(sprite);
      attachment.scaleX = _scale;
      attachment.scaleY = _scale;
      attachment.UpdateOffset();
    }

    target.Attachment = attachment;
  }

  public void Detach () {
    var target = Slot;

    if (target != null && target.Attachment == attachment) {
      target.Attachment = null;
    }
  }

  public void Clear () {
    Detach();
    attachment = null;
  }

  public void SetScale (float scale) {
    _scale = scale;

    if (attachment != null) {
      attachment.scaleX = scale;
      attachment.scaleY = scale;
      attachment.UpdateOffset();
    }
  }
}
