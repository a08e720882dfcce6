/*
 * Setup builds the item in stages: it waits for the asset to load, instantiates it as a child,
 * picks up the renderer and circle collider, then adds one component per equipment ability by type
 * name. It runs each control's Setup in turn and then every PostSetup, and attaches to the
 * controller when one is given. Attach, Detach and Reattach move the object under a unit's
 * transform. Attach equips every kept ability control, and Reattach re-equips them. Reset and
 * SetColliderScale work only on what Setup stored.
 */
using System.Collections;
using System.Collections.Generic;
using Data;
using UnityEngine;

/// <summary>
/// Item: base of everything a unit equips. Loads the equipment's asset as its visual child,
/// adds the equipment's ability controls and attaches itself to the unit.
/// </summary>
public class EquipmentItem : MonoBehaviour {
  /// <summary>
  /// Set only by Attach and cleared only by Detach(true), so it stays null after a Setup without a
  /// controller.
  /// </summary>
  [HeaderAttribute("Equipment"), SerializeField, HideInInspector]
  private UnitController _controller;
  [SerializeField, HideInInspector]
  private Equipment _equipment;
  [SerializeField, HideInInspector]
  private Renderer _renderer;
  /// <summary>
  /// Radius as loaded; SetColliderScale multiplies this, not the current radius, so calls don't
  /// compound: with 0.5 stored, scale 2 gives 1.0 and a later scale 3 gives 1.5.
  /// </summary>
  [SerializeField, HideInInspector]
  private float _colliderRadius = 1;
  /// <summary>
  /// Holds only the controls whose component was found, in the equipment's ability order.
  /// </summary>
  [SerializeField, HideInInspector]
  private EquipmentAbilityControl[] _abilities = new EquipmentAbilityControl[0];

  protected UnitStats stats;
  protected CircleCollider2D myCollider;
  /// <summary>
  /// Root from the last Attach; Detach keeps it so Reattach can return to it.
  /// </summary>
  protected Transform lastAttachmentTransform;

  public UnitController Controller {
    get {
      return _controller;
    }
  }

  public EEquipmentType Type {
    get {
      return _equipment.Type;
    }
  }

  public Renderer Renderer {
    get {
      return _renderer;
    }
  }

  protected virtual void Awake () {
  }

  public virtual IEnumerator Setup (UnitController controller, Equipment equipment, Asset asset) {
    _equipment = equipment;
    // Without a controller the item gets its own UnitStats built from the configured base stats.
    stats = controller != null ? controller.Stats : new UnitStats(DataStorage.Configuration.UnitBaseStats);

    var request = AssetLoader.GetAsync(asset);

    // Polls once per frame with no timeout, so a load that never finishes keeps this coroutine
    // waiting.
    while (!request.IsDone()) {
      yield return null;
    }

    var visual = Instantiate<GameObject>((GameObject)request.Object);
    visual.transform.parent = transform;
    visual.transform.localPosition = Vector3.zero;
    visual.transform.localRotation = Quaternion.identity;
    // GetComponentInChildren also searches this object itself, not only the new visual.
    _renderer = GetComponentInChildren<Renderer>();
    myCollider = GetComponentInChildren<CircleCollider2D>();

    // Records the radius before any SetColliderScale call; without a collider it keeps its default
    // of 1 and scaling does nothing.
    if (myCollider != null) {
      _colliderRadius = myCollider.radius;
    }

    var abilities = new List<EquipmentAbilityControl>(equipment.Abilities.Length);

    for (int i = 0; i < equipment.Abilities.Length; i++) {
      var ability = equipment.Abilities[i];
      var type = System.Type.GetType(ability.ComponentName);
      // Null both when the type name can't be resolved and when the type isn't an
      // EquipmentAbilityControl; either case is logged and the ability is skipped.
      var control = type != null ? gameObject.AddComponent(type) as EquipmentAbilityControl : null;

      if (control == null) {
        Debug.LogWarning("Couldn't find component <" + ability.ComponentName + "> for equipment <" + equipment.Id + ">");
        continue;
      }

      // Each control's Setup finishes before the next component is added, so the setups run
      // strictly one after another.
      yield return StartCoroutine(control.Setup(this, ability));
      abilities.Add(control);
    }

    _abilities = abilities.ToArray();

    // PostSetup starts only after every kept control has finished Setup, so a PostSetup can rely
    // on all sibling controls being set up.
    for (int i = 0; i < _abilities.Length; i++) {
      yield return StartCoroutine(_abilities[i].PostSetup());
    }

    if (controller != null) {
      Attach(controller, controller.Animator.transform);
    }
  }

  public virtual void DoUpdate (float dt) {
  }

  public virtual void DoFixedUpdate (float dt) {
  }

  /// <summary>
  /// Zeroes local position and rotation so the item sits exactly on the root, then equips every
  /// ability control on the unit.
  /// </summary>
  protected virtual void Attach (UnitController unit, Transform root) {
    _controller = unit;
    lastAttachmentTransform = root;
    transform.parent = root;
    transform.localPosition = Vector3.zero;
    transform.localRotation = Quaternion.identity;

    for (int i = 0; i < _abilities.Length; i++) {
      _abilities[i].Equip(unit);
    }
  }

  /// <summary>
  /// Setting parent this way keeps the world pose; with removeController false, Controller still
  /// reports the unit.
  /// </summary>
  protected virtual void Detach (bool removeController) {
    transform.parent = null;

    if (removeController) {
      _controller = null;
    }
  }

  /// <summary>
  /// Before any Attach the stored root is null, so the item goes to the scene root at the world
  /// origin.
  /// </summary>
  protected virtual void Reattach () {
    transform.parent = lastAttachmentTransform;
    transform.localPosition = Vector3.zero;
    transform.localRotation = Quaternion.identity;

    for (int i = 0; i < _abilities.Length; i++) {
      _abilities[i].Reequip();
    }
  }

  /// <summary>
  /// Resets only the ability controls; attachment and collider stay as they are.
  /// </summary>
  public virtual void Reset () {
    for (int i = 0; i < _abilities.Length; i++) {
      _abilities[i].Reset();
    }
  }

  public void SetColliderScale (float value) {
    if (myCollider != null) {
      myCollider.radius = _colliderRadius * value;
    }
  }
}
