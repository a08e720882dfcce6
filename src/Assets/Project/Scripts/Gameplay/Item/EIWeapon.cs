/*
 * A base weapon item that owns the flight state, the damage values and an element set built from
 * three sources: permanent elements, temporary elements, and timed elements that expire in
 * DoUpdate. Elements returns the union of the three, and changes are reported through
 * onElementChanged with the elements involved and whether they were added. SetState reports real
 * state changes through onStateChanged. Setup applies the equipment's size and speed to the stats,
 * and GetSpeed turns the AttackSpeed stat into a per-step travel distance.
 */
using System.Collections;
using System.Collections.Generic;
using Data;
using UnityEngine;

/// <summary>
/// Item: Weapon
/// </summary>
[RequireComponent(typeof(Rigidbody2D))]
public class EIWeapon : EquipmentItem {
  public enum EState {
    Held,
    Thrown,
    Returning,
    Falling,
    Ground
  }

  [HeaderAttribute("State"), SerializeField]
  private EState _state = EState.Held;
  [SerializeField]
  private int _damage = 1;
  [SerializeField]
  private bool _allowUnitAbilities = true;
  [SerializeField]
  private float _effectScale = 1;
  [SerializeField, HideInInspector]
  protected float _travelDistance;
  [HideInInspector]
  public float distanceSinceLastHit;

  [HeaderAttribute("Elements"), SerializeField, HideInInspector]
  private EElementType elements;
  [SerializeField, HideInInspector]
  private EElementType temporaryElements;
  /// <summary>
  /// Each entry holds one element type and its remaining seconds; AddTimedElement keeps at most one
  /// entry per type.
  /// </summary>
  [HideInInspector, SerializeField]
  private List<TimedElement> timedElements = new List<TimedElement>();

  public GameSessionStatistics.OnRedirectStatistics onRedirectStatistics;
  public System.Action<EElementType, bool> onElementChanged;
  public System.Action<EState> onStateChanged;

  public EState State {
    get {
      return _state;
    }
  }

  public int Damage {
    get {
      return _damage;
    }
  }

  public bool AllowUnitAbilities {
    get {
      return _allowUnitAbilities;
    }
  }

  public float EffectScale {
    get {
      return _effectScale;
    }
  }

  public float TravelDistance {
    get {
      return _travelDistance;
    }
  }

  public EElementType Elements {
    get {
      // Bitwise union of all three sources, so a type present in several of them appears once.
      return EElementTypeUtility.AddElements(
        elements,
        temporaryElements,
        GetTimedElements()
      );
    }
  }

  public EElementType PermanentElements {
    get {
      return elements;
    }
  }

  public override IEnumerator Setup (UnitController controller, Equipment equipment, Asset asset) {
    yield return StartCoroutine(base.Setup(controller, equipment, asset));
    var ew = (EquipmentWeapon)equipment;
    this._damage = ew.Damage;
    this._allowUnitAbilities = ew.AllowUnitAbilities;
    this._effectScale = ew.EffectScale;
    stats.Get(EUnitStat.AxeSize).AddModifier(new Modifier(Modifier.ModType.Multiplication, ew.Size, true));
    stats.Get(EUnitStat.AttackSpeed).AddModifier(new Modifier(Modifier.ModType.Multiplication, ew.Speed, true));

    if (controller != null) {
      // Size changes on the unit's stat are forwarded to OnSizeChanged; this is skipped when there
      // is no controller.
      controller.Stats.AddEvent(EUnitStat.AxeSize, OnSizeChanged);
    }

    yield return null;
  }

  public override void DoUpdate (float dt) {
    base.DoUpdate(dt);
    int before = timedElements.Count;
    var removeElement = EElementType.None;

    // Iterates backwards so that RemoveAt does not shift entries not yet visited. TimedElement is
    // a struct, so each decremented copy must be written back.
    for (int i = before - 1; i >= 0; i--) {
      var element = timedElements[i];
      element.time -= dt;

      // An entry expires only below zero. Example: 0.05 s left with a dt of 0.1 gives -0.05, so
      // the entry is removed in this update.
      if (element.time < 0) {
        removeElement = EElementTypeUtility.AddElement(removeElement, element.type);
        timedElements.RemoveAt(i);
      }
      else {
        timedElements[i] = element;
      }
    }

    if (before != timedElements.Count) {
      if (onElementChanged != null) {
        // Listeners receive the combined set still in effect, with added set to false.
        onElementChanged(Elements, false);
      }
    }
  }

  protected float GetSpeed (float dt) {
    // Gives the distance for one step; for example, dt 0.02 with an AttackSpeed of 10 gives 0.2.
    return dt * stats.GetValue(EUnitStat.AttackSpeed, true);
  }

  public void SetDamage (int damage, bool allowUnitAbilities) {
    _damage = damage;
    _allowUnitAbilities = allowUnitAbilities;
  }

  public void AddElement (EElementType element, bool isTemporaryElement) {
    bool elementChange = false;

    if (isTemporaryElement) {
      // An element already present in that source changes nothing and raises no event.
      if (!EElementTypeUtility.HasElement(temporaryElements, element)) {
        temporaryElements = EElementTypeUtility.AddElement(temporaryElements, element);
        elementChange = true;
      }
    }
    else {
      if (!EElementTypeUtility.HasElement(elements, element)) {
        elements = EElementTypeUtility.AddElement(elements, element);
        elementChange = true;
      }
    }

    if (elementChange && onElementChanged != null)
      onElementChanged(element, true);
  }

  public void SetPermanentElement (EElementType element) {
    // Replaces the whole permanent set. The event reports the new set with added true, even if
    // some elements were dropped.
    if (elements == element) {
      return;
    }

    elements = element;

    if (onElementChanged != null)
      onElementChanged(element, true);
  }

  public void ResetTemporaryElements () {
    // Returns without an event when no temporary element is set; otherwise listeners receive the
    // elements just removed.
    if (temporaryElements == 0) {
      return;
    }

    var tempElements = temporaryElements;
    temporaryElements = EElementType.None;

    if (onElementChanged != null)
      onElementChanged(tempElements, false);
  }

  public void AddTimedElement (EElementType type, float time) {
    // A type that is already timed keeps the longer of its remaining time and the new time, and no
    // event fires. Example: 2 s left plus a new 1 s stays at 2 s.
    for (int i = 0; i < timedElements.Count; i++) {
      if (timedElements[i].type == type) {
        var element = timedElements[i];
        element.time = Mathf.Max(time, element.time);
        timedElements[i] = element;
        return;
      }
    }

    timedElements.Add(new TimedElement(type, time));

    if (onElementChanged != null)
      onElementChanged(type, true);
  }

  public EElementType GetTimedElements () {
    int addedElements = 0;

    for (int i = 0; i < timedElements.Count; i++) {
      // ORs the types of all entries, so order does not matter.
      addedElements |= (int)timedElements[i].type;
    }

    return (EElementType)addedElements;
  }

  public void ResetTimedElements () {
    if (timedElements.Count == 0) {
      return;
    }

    var removeElement = EElementType.None;

    for (int i = 0; i < timedElements.Count; i++) {
      var element = timedElements[i];
      removeElement = EElementTypeUtility.AddElement(removeElement, element.type);
    }

    timedElements.Clear();

    if (onElementChanged != null) {
      onElementChanged(removeElement, false);
    }
  }

  public virtual bool TryGetElementDeath (Controls controls, out Effect effect, out float delay) {
    delay = 0;
    effect = null;
    // Fire is checked before Death, so a weapon with both yields the fire effect.
    bool hasDeathEffect =
      EElementTypeUtility.HasElement(Elements, EElementType.Fire) &&
      MonoSingleton<Effects>.Instance.Has(EEffectType.Fire);

    if (hasDeathEffect) {
      effect = MonoSingleton<Effects>.Instance.Get(EEffectType.Fire);
      delay = MonoSingleton<Effects>.Instance.GetDelayTime(EEffectType.Fire);
    }

    if (!hasDeathEffect) {
      hasDeathEffect =
        EElementTypeUtility.HasElement(Elements, EElementType.Death) &&
        MonoSingleton<Effects>.Instance.Has(EEffectType.DeathAxe);

      if (hasDeathEffect) {
        effect = MonoSingleton<Effects>.Instance.Get(EEffectType.DeathAxe);
        delay = MonoSingleton<Effects>.Instance.GetDelayTime(EEffectType.DeathAxe);
      }
    }

    return hasDeathEffect;
  }

  protected virtual void OnSizeChanged (float value) {
    SetColliderScale(value);
  }

  protected void SetState (EState state) {
    // Setting the current state again is ignored, so onStateChanged fires only on a real change.
    if (_state == state) {
      return;
    }

    this._state = state;

    if (onStateChanged != null)
      onStateChanged(_state);
  }

  struct TimedElement {
    public float time;
    public EElementType type;

    public TimedElement (EElementType type, float time) {
      this.time = time;
      this.type = type;
    }
  }
}
