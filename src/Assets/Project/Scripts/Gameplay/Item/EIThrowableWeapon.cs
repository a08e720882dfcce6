/*
 * Moves a thrown weapon along a precomputed path of points, then either flies it back to the unit
 * it was last attached to or drops it to the ground. On each fixed step, DoFixedUpdate dispatches
 * on the inherited State. Throw enters Thrown, the path follower switches to Returning or Falling
 * at the path end, and the return step snaps the weapon back to Held and reattaches it. An
 * optional WeaponEffect child, loaded in Setup, stands in for the plain renderer in flight and
 * takes its look from the element-change event. Detach and Reattach swap the slot graphics for the
 * flight visuals and back again.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Item: Throwable Weapon
/// </summary>
[RequireComponent(typeof(Rigidbody2D))]
public class EIThrowableWeapon : EIWeapon {
  [HideInInspector, SerializeField]
  private Data.EquipmentThrowableWeapon throwableEquipment;
  [HideInInspector, SerializeField]
  private Rigidbody2D rigidbody2d;
  [SerializeField, HideInInspector]
  private WeaponEffect _weaponEffect;
  [HideInInspector, SerializeField]
  private Transform weaponTransform;
  [HideInInspector, SerializeField]
  private SpineSlotController slotController;

  /// <summary>
  /// Index of the next path point to reach; it equals points.Length once the path is used up, which
  /// ends the Thrown state.
  /// </summary>
  private int atPoint;
  /// <summary>
  /// Local pose of weaponTransform, captured at the end of Setup and restored whenever the weapon
  /// goes back to Held.
  /// </summary>
  private Vector3 initialLocalPosition = Vector3.zero;
  private Quaternion initialLocalRotation = Quaternion.identity;
  private Vector2[] points = new Vector2[0];

  public WeaponEffect WeaponEffect {
    get {
      return _weaponEffect;
    }
  }

  public float MaximumThrowDistance {
    get {
      return throwableEquipment.ThrowDistance;
    }
  }

  protected override void Awake () {
    base.Awake();
    rigidbody2d = GetComponent<Rigidbody2D>();
    // Physics gravity is switched off for the body; its movement comes only from MovePosition
    // calls.
    rigidbody2d.gravityScale = 0;

    // Keeps the effect's element look and the nearby-unit check in step with every reported
    // element change.
    onElementChanged += OnElementChanged;
  }

  /// <summary>
  /// Do fixed update.
  /// </summary>
  public override void DoFixedUpdate (float dt) {
    base.DoFixedUpdate(dt);

    // Held and Ground need no movement here; only the three flight states are advanced.
    if (State == EIWeapon.EState.Thrown) {
      UpdateFollowPoints(dt);
    }
    else if (State == EIWeapon.EState.Returning) {
      UpdateReturnToSender(dt);
    }
    else if (State == EIWeapon.EState.Falling) {
      UpdateFalling(dt);
    }
  }

  public override IEnumerator Setup (UnitController controller, Data.Equipment equipment, Data.Asset asset) {
    yield return StartCoroutine(base.Setup(controller, equipment, asset));
    // The cast throws if the equipment is not a throwable weapon.
    this.throwableEquipment = (Data.EquipmentThrowableWeapon)equipment;
    // The plain renderer's transform is the default pose target; it is replaced by the effect's
    // transform when an effect is created below.
    weaponTransform = Renderer.transform;

    if (throwableEquipment.HasEffect) {
      var effectAsset = DataStorage.Assets.Get(throwableEquipment.EffectAssetId);

      if (effectAsset != null) {
        var request = AssetLoader.GetAsync(effectAsset);

        // Polls the asynchronous load once per frame, so the coroutine resumes only after the
        // asset is ready.
        while (!request.IsDone()) {
          yield return null;
        }

        var effectObj = Instantiate<GameObject>((GameObject)request.Object);
        effectObj.transform.parent = transform;
        effectObj.transform.localPosition = Vector3.zero;
        effectObj.transform.localRotation = Quaternion.identity;
        _weaponEffect = effectObj.GetComponent<WeaponEffect>();

        var sr = GetComponentInChildren<SpriteRenderer>();
        // The effect is scaled by both the weapon's effect scale and the equipment size; for
        // example, 1.5 × 2 gives 3.
        _weaponEffect.SetScale(EffectScale * throwableEquipment.Size, false);
        _weaponEffect.SetWeapon(sr.sprite);
        // Negated, so the bone spin runs opposite to the sign of RotationSpeed.
        _weaponEffect.speed = -throwableEquipment.RotationSpeed;
        weaponTransform = _weaponEffect.transform;
        // Stays hidden until Detach makes it visible on a throw.
        _weaponEffect.SetVisibility(false);
      }
    }

    // Captured after weaponTransform may have been switched to the effect, so later restores
    // target whichever transform moves in flight.
    initialLocalPosition = weaponTransform.localPosition;
    initialLocalRotation = weaponTransform.localRotation;

    // Starts in the held look, with no collisions and no plain renderer.
    myCollider.enabled = false;
    Renderer.enabled = false;
  }

  private void UpdateFollowPoints (float dt) {
    if (_weaponEffect != null) {
      _weaponEffect.DoUpdate(dt);
    }

    // Distance budget for this step; GetSpeed returns dt times the AttackSpeed stat.
    var speed = GetSpeed(dt);
    float speedLeft = speed;
    var moveToPoint = rigidbody2d.position;

    // Spends the budget along the path: each whole segment it covers passes its point, and what is
    // left moves partway along the next segment. Example: a budget of 5 at (0,0) with points (3,0)
    // and (10,0) passes (3,0) with 2 left and stops at (5,0). A segment exactly equal to the
    // remaining budget counts as reached.
    while (speedLeft > 0 && atPoint < points.Length) {
      var nextPoint = points[atPoint];
      var direction = nextPoint - moveToPoint;
      var distance = direction.magnitude;

      if (speedLeft < distance) {
        moveToPoint += direction.normalized * speedLeft;
        _travelDistance += speedLeft;
        distanceSinceLastHit += speedLeft;
        break;
      }
      else {
        speedLeft -= distance;
        moveToPoint = nextPoint;
        atPoint++;
        _travelDistance += distance;
        distanceSinceLastHit += distance;
      }
    }

    // There is a single MovePosition per step, so the body can pass several path points within one
    // fixed update.
    rigidbody2d.MovePosition(moveToPoint);

    // Path finished. Returning needs both the equipment flag and a known holder transform;
    // otherwise the weapon falls.
    if (atPoint == points.Length) {
      if (
        throwableEquipment.ReturnToSender &&
        lastAttachmentTransform != null
      ) {
        SetState(EState.Returning);
      }
      else {
        SetState(EState.Falling);
      }
    }
  }

  private void UpdateReturnToSender (float dt) {
    if (_weaponEffect != null) {
      _weaponEffect.DoUpdate(dt);
    }

    // Aims at the holder's current position, so the target moves with the unit.
    var vectorToHolder = (Vector2)lastAttachmentTransform.position - rigidbody2d.position;
    var direction = vectorToHolder.normalized;
    var distance = vectorToHolder.magnitude;
    // Capped at the remaining distance, so a step cannot carry the weapon past the holder.
    var speed = Mathf.Min(GetSpeed(dt), distance);
    _travelDistance += speed;
    distanceSinceLastHit += speed;
    rigidbody2d.MovePosition(rigidbody2d.position + direction * speed);

    // Uses the distance measured before this step's move. Example: with a snap distance of 0.5, a
    // distance of 0.3 returns the weapon to Held now, while 0.6 waits for a later step.
    if (distance < throwableEquipment.SnapDistanceToSender) {
      // Same restore sequence as Reset, except that timed elements are kept and the throw
      // statistic is closed.
      SetState(EState.Held);
      myCollider.enabled = false;
      weaponTransform.localPosition = initialLocalPosition;
      weaponTransform.localRotation = initialLocalRotation;
      Reattach();
      var follower = GetComponent<BoneFollower>();

      if (follower != null) {
        follower.enabled = true;
      }

      ResetTemporaryElements();

      if (Game.Instance != null) {
        Game.Instance.Statistics.EndThrow();
      }
    }
  }

  private void UpdateFalling (float dt) {
    // Falling lasts one step and moves nothing before it lands in Ground.
    SetState(EState.Ground);
  }

  /// <summary>
  /// Call this to throw the weapon on the given trajectory.
  /// The last point will be where the weapon will go then.
  /// </summary>
  /// <param name="points">Points.</param>
  public void Throw (Vector2[] points) {
    // points must hold at least one entry, because the first one is read as the start; travel and
    // hit distances restart from zero for this throw.
    SetState(EState.Thrown);
    this.points = points;
    this.atPoint = 0;
    _travelDistance = 0;
    distanceSinceLastHit = 0;
    // Detaching first shows the flight visuals and clears the local rotation before the weapon is
    // placed at the start.
    Detach(false);
    // Both the transform and the Rigidbody2D are set to the start point, so the first path step
    // measures from there.
    transform.position = points[0];
    rigidbody2d.MovePosition(points[0]);
    myCollider.enabled = true;
    // The Spine BoneFollower is turned off so it does not hold the weapon to the unit's bone
    // during flight; return and Reset turn it back on.
    var follower = GetComponent<BoneFollower>();

    if (follower != null) {
      follower.enabled = false;
    }

    if (Game.Instance != null) {
      Game.Instance.Statistics.StartThrow();
    }
  }

  public void ReturnToSender () {
    // An early recall is honoured only while Thrown, and only under the same conditions as the
    // automatic return at the path end.
    if (
      State == EState.Thrown &&
      throwableEquipment.ReturnToSender &&
      lastAttachmentTransform != null
    ) {
      SetState(EState.Returning);
    }
  }

  /// <summary>
  /// Attach the weapon to a unit.
  /// </summary>
  /// <param name="unit">Unit.</param>
  protected override void Attach(UnitController unit, Transform root) {
    base.Attach(unit, root);
    // Stays null when the unit's Slots are not a SpineSlotController, and slot visibility calls
    // are then skipped.
    this.slotController = unit.Slots as SpineSlotController;
  }

  protected override void Detach (bool removeController) {
    base.Detach(removeController);

    if (slotController != null) {
      slotController.SetSlotGraphicsVisibility(Type, false);
    }

    if (_weaponEffect != null) {
      _weaponEffect.SetVisibility(true);
    }
    else {
      Renderer.enabled = true;
    }

    transform.localRotation = Quaternion.identity;
  }

  public override bool TryGetElementDeath (Controls controls, out Effect effect, out float delay) {
    delay = 0;
    effect = null;
    // Replaces the base rule without checking Fire: Death comes first, then the effect of the
    // elemental ability found on the given controls.
    var effects = MonoSingleton<Effects>.Instance;

    bool hasDeathEffect =
      EElementTypeUtility.HasElement(Elements, EElementType.Death) &&
      effects.Has(EEffectType.DeathAxe);

    if (hasDeathEffect) {
      effect = effects.Get(EEffectType.DeathAxe);
      delay = effects.GetDelayTime(EEffectType.DeathAxe);
    }

    if (!hasDeathEffect) {
      var elementAbility = controls.GetAbility<AbilityControlElemental>();

      if (elementAbility != null) {
        hasDeathEffect = effects.Has(elementAbility.Effect);
        if (hasDeathEffect) {
          effect = effects.Get(elementAbility.Effect);
          delay = effects.GetDelayTime(elementAbility.Effect);
        }
      }
    }

    return hasDeathEffect;
  }

  protected override void Reattach () {
    base.Reattach();

    if (slotController != null) {
      slotController.SetSlotGraphicsVisibility(Type, true);
    }

    // Held look: slot graphics on, with the plain renderer and the effect both hidden.
    Renderer.enabled = false;

    if (_weaponEffect != null) {
      _weaponEffect.SetVisibility(false);
    }
  }

  private void OnElementChanged (EElementType type, bool added) {
    if (_weaponEffect != null) {
      var element = Elements;

      // Picks one look from the full combined element set, in the priority Death, then Fire, then
      // Lightning.
      if (EElementTypeUtility.HasElement(element, EElementType.Death)) {
        _weaponEffect.SetElement(EElementType.Death);
      }
      else if (EElementTypeUtility.HasElement(element, EElementType.Fire)) {
        _weaponEffect.SetElement(EElementType.Fire);
      }
      else if (EElementTypeUtility.HasElement(element, EElementType.Lightning)) {
        _weaponEffect.SetElement(EElementType.Lightning);
      }
      else {
        _weaponEffect.SetElement(EElementType.None);
      }
    }

    // Runs only when an element was added. Units on the Unit layer inside the weapon's circle
    // whose elemental ability has that element get a forced trigger entry, so units already
    // overlapping react without a new contact.
    if (added) {
      var collider = myCollider;
      var hits = Physics2D.OverlapCircleAll(
        (Vector2)transform.position + collider.offset, collider.radius,
        1 << LayerMask.NameToLayer("Unit")
      );

      for (int i = 0; i < hits.Length; i++) {
        var ai = hits[i].GetComponentInParent<AiControls>();

        if (ai != null) {
          var elementAbility = ai.GetAbility<AbilityControlElemental>();

          if (elementAbility != null && EElementTypeUtility.HasElement(elementAbility.ElementType, type)) {
            ai.ForceTriggerEntered(myCollider);
          }
        }
      }
    }
  }

  protected override void OnSizeChanged (float value) {
    base.OnSizeChanged(value);
    slotController.SetSlotScale(EEquipmentType.ThrowableWeapon, value);
    if (_weaponEffect != null) {
      // Passing true re-applies the element, so ghost values follow the new scale.
      _weaponEffect.SetScale(EffectScale * value, true);
    }
  }

  /// <summary>
  /// Restores Held at once from any state and also clears timed elements, without closing a throw
  /// statistic.
  /// </summary>
  public override void Reset () {
    SetState(EState.Held);
    myCollider.enabled = false;
    weaponTransform.localPosition = initialLocalPosition;
    weaponTransform.localRotation = initialLocalRotation;
    Reattach();
    var follower = GetComponent<BoneFollower>();

    if (follower != null) {
      follower.enabled = true;
    }

    ResetTemporaryElements();
    ResetTimedElements();
  }

  private void OnDrawGizmosSelected () {
    Gizmos.color = Color.green;

    // Draws only the part of the path not yet reached, joining each point to the next.
    for (int i = atPoint; i < points.Length; i++) {
      Gizmos.DrawSphere(points[i], 0.1f);

      if (i != (points.Length - 1)) {
        Gizmos.DrawLine(points[i], points[i+1]);
      }
    }
  }
}
