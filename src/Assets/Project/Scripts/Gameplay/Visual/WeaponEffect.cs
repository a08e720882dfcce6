/*
 * Drives the Spine visual of a weapon in flight. It spins configured bones, picks an animation,
 * ghost trail and flying sound by element, and places a shadow beneath the weapon. The owner must
 * call DoUpdate to advance the spin, while LateUpdate moves the shadow every frame. SetVisibility
 * gates all of this: while hidden, spin and shadow stop, the ghost is off, audio stops, and the
 * object is parked to the side instead of being deactivated. SetElement stores the last element so
 * that SetWeapon and SetScale can re-apply it.
 */
using System;
using Spine;
using UnityEngine;
using UnityEngine.Serialization;

public class WeaponEffect : MonoBehaviour {
  [Serializable]
  public struct Element {
    public string name;
    public float speed;

    /// <summary>
    /// Found by name in SetupBone. It stays null when the skeleton has no such bone, and Rotate
    /// then does nothing.
    /// </summary>
    private Bone bone;

    public Element (string name, float speed) {
      this.name = name;
      this.speed = speed;
      bone = null;
    }

    public void SetupBone (Skeleton skeleton) {
      bone = skeleton.FindBone(name);
    }

    public void Rotate (float time) {
      if (bone != null) {
        // Sets an absolute rotation from the accumulated time rather than adding to it. Example: a
        // time of -180 with a speed of 2 gives -360.
        bone.rotation = time * speed;
      }
    }
  }

  [Serializable]
  public struct GhostElement {
    public EElementType type;
    public Color color;
    public float scale;
    public float spawnRate;
    public float fadeSpeed;
  }

  private const string ANIMATION_DEATH = "death_throw";
  private const string ANIMATION_FIRE = "fire_throw";
  private const string ANIMATION_LIGHTNING = "lightning_throw";
  private const string ANIMATION_BASIC = "basic_throw";

  [HeaderAttribute("Spine"), SerializeField]
  private SkeletonRenderer skeletonRenderer;
  [SerializeField]
  private SkeletonAnimation skeletonAnimation;

  [HeaderAttribute("Rotation Animation")]
  public float speed = 1;
  [SerializeField]
  private Element[] elements = new Element[0];
  [SerializeField]
  private float offsetMultiplier = 3;

  [HeaderAttribute("Ghost"), SerializeField]
  private SpineSkeletonGhost ghost;
  [SerializeField]
  private GhostElement[] ghostElements = new GhostElement[0];

  [HeaderAttribute("Weapon"), SerializeField]
  private SpineSpriteAttacher attacher;
  [SerializeField]
  private Sprite sprite;

  [HeaderAttribute("Shadow"), SerializeField]
  private SpriteRenderer shadowSpriteRenderer;
  [SerializeField]
  private Transform shadowTransform;
  [SerializeField]
  private float shadowMaximumYPosition;
  [SerializeField]
  private Color shadowColor = Color.white;
  [SerializeField]
  private float shadowYOffset = -1;
  [SerializeField]
  private float shadowReachMinimumDistance = 1;
  [SerializeField]
  private float shadowMaximumScale = 0.61f;
  [SerializeField]
  private float shadowMinimumScale;

  [HeaderAttribute("Audio"), SerializeField]
  private AudioController audioController;

  private bool isVisible;
  private string currentlyPlaying = string.Empty;
  private EElementType lastElement;
  private float time;

  void Start () {
    for (int i = 0; i < elements.Length; i++) {
      // Bones are bound before any Rotate call. elements is an array of structs, so each entry is
      // updated in place through its index.
      elements[i].SetupBone(skeletonRenderer.skeleton);
    }

    if (sprite != null) {
      SetWeapon(sprite);
    }

    SetElement(EElementType.None);
    ghost.Refresh();
  }

  public void DoUpdate (float dt) {
    if (isVisible) {
      // Advances only while visible, by the signed speed, so a negative speed spins the bones
      // backwards.
      time += dt * speed;

      for (int i = 0; i < elements.Length; i++) {
        elements[i].Rotate(time);
      }
    }
  }

  void LateUpdate () {
    if (isVisible == false) {
      return;
    }

    // Calculate shadow position
    var shadowPosition = (Vector2)transform.position;
    shadowPosition.y += shadowYOffset;

    // The shadow follows the weapon at a fixed vertical offset but never rises above
    // shadowMaximumYPosition.
    if (shadowPosition.y > shadowMaximumYPosition) {
      shadowPosition.y = shadowMaximumYPosition;
    }

    shadowTransform.position = shadowPosition;

    // Calculate shadow scale
    var ratio = Mathf.Clamp01((transform.position.y - shadowPosition.y + shadowYOffset) / shadowReachMinimumDistance);
    // ratio stays zero until the shadow is capped, then grows with the weapon's height above the
    // cap. Example: offset -1, cap 2 and reach 1 with the weapon at y 3.5 give a shadow y of 2 and
    // a ratio of 0.5. Scale then lies halfway between maximum and minimum, and alpha is half of
    // shadowColor's.
    var scale = Mathf.Lerp(shadowMaximumScale, shadowMinimumScale, ratio);
    shadowTransform.localScale = new Vector3(scale, scale, scale);

    var color = new Color(shadowColor.r, shadowColor.g, shadowColor.b, 1);
    color.a = Mathf.Lerp(shadowColor.a, 0, ratio);
    shadowSpriteRenderer.color = color;
  }

  public void SetWeapon (Sprite sprite) {
    // Clears the old attachment before attaching the new sprite, then re-applies the last element.
    attacher.Clear();
    attacher.sprite = sprite;
    attacher.Attach();
    AdjustWeapon();
    SetElement(lastElement);
    ghost.MarkForRefreshMaterials();
  }

  public void SetElement (EElementType type) {
    lastElement = type;
    string animation = string.Empty;

    if (type == EElementType.Death) {
      animation = ANIMATION_DEATH;
    }
    else if (type == EElementType.Fire) {
      animation = ANIMATION_FIRE;
    }
    else if (type == EElementType.Lightning) {
      animation = ANIMATION_LIGHTNING;
    }
    else {
      animation = ANIMATION_BASIC;
    }

    PlayAudio();
    SetGhostElement(type);

    // The pose is reset and the animation switched only when the name differs, so repeated calls
    // do not restart a running animation.
    if (!animation.Equals(currentlyPlaying)) {
      skeletonAnimation.skeleton.SetToSetupPose();
      currentlyPlaying = animation;
      skeletonAnimation.AnimationName = animation;
    }

    // Re-attaches the sprite after any animation change.
    attacher.Attach();
  }

  public void SetScale (float scale, bool updateElement = false) {
    transform.localScale = new Vector3(scale, scale, scale);

    // Passing true also re-applies the element, so ghost values are recomputed from the new scale.
    if (updateElement) {
      SetElement(lastElement);
    }
  }

  private void SetGhostElement (EElementType type) {
    for (int i = 0; i < ghostElements.Length; i++) {
      var element = ghostElements[i];

      // Only the first entry matching the exact element value is used; with no match, the ghost
      // keeps its previous settings.
      if (element.type != type) {
        continue;
      }

      // Ghost size and spawn rate grow with the effect's scale, while fade speed shrinks
      // inversely. Example: a scale of 2 doubles the first two and halves the fade speed.
      float scale = transform.localScale.x;
      ghost.scale = element.scale * scale;
      ghost.color = element.color;
      ghost.spawnRate = element.spawnRate * scale;
      ghost.fadeSpeed = element.fadeSpeed * (1f / scale);
      break;
    }
  }

  private void AdjustWeapon () {
    var usedSprite = attacher.sprite;

    if (usedSprite != null && attacher.Attachment != null) {
      // Scales the attachment by the inverse of the effect scale and shifts it by how far the
      // sprite pivot sits from its horizontal centre. Example: a pivot at 16 on a 64-wide sprite
      // adds -0.25 times offsetMultiplier times the inverse scale.
      var inverseScale = 1f/transform.localScale.x;
      attacher.Attachment.scaleX = inverseScale;
      attacher.Attachment.scaleY = inverseScale;
      attacher.Attachment.regionOffsetX += (usedSprite.pivot.x / (usedSprite.rect.width) - 0.5f) * offsetMultiplier * inverseScale;
      attacher.Attachment.UpdateOffset();
    }
  }

  public void SetVisibility (bool visible) {
    this.isVisible = visible;
    ghost.isEnabled = visible;

    if (visible) {
      transform.localPosition = Vector3.zero;
    }
    else {
      // Hidden by moving 100 units aside in local space while the object stays active.
      transform.localPosition = new Vector3(100, 0, 0);
    }

    PlayAudio();
  }

  private void PlayAudio () {
    if (!isVisible) {
      if (audioController != null) {
        audioController.Stop();
      }
      return;
    }

    if (audioController == null) {
      return;
    }

    // Lightning and no element both use the default flying clip.
    var audio = EAudioClip.AxeFlying;

    if (lastElement == EElementType.Fire) {
      audio = EAudioClip.FireAxeFlying;
    }
    else if (lastElement == EElementType.Death) {
      audio = EAudioClip.DeathAxeFlying;
    }

    audioController.Play(audio);
  }
}
