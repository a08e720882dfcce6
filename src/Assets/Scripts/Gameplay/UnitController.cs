/*
 * Setup is a coroutine that builds the unit in order: a gravity-free Rigidbody2D, fresh stats, the
 * loaded asset as a child, the animator and slots found inside it, each equipment item, then the
 * Controls named by the behaviour data. Until it finishes, _isLoading keeps Update and FixedUpdate
 * idle. Each frame one scaled delta drives controls, slots and animator, and FixedUpdate moves the
 * body along the controls' direction at the Movement stat. Pool callbacks give each copy its own
 * stats and reset state when a unit returns.
 */
using System;
using System.Collections;
using UnityEngine;

// Runs one unit (enemy or hero): loads its asset, adds its Controls, stats and equipment from Data.Unit,
// and drives controls, animation and equipment each frame at the unit's own time scale.
public class UnitController : MonoPoolable, IPausable
{
    #region Variables
    [SerializeField]
    private int _id;

    [SerializeField]
    private Controls _controls;

    [SerializeField]
    private AnimationController _animator;

    [SerializeField]
    private UnitStats _stats;

    [SerializeField]
    private SlotController _slots;

    [SerializeField]
    private Rigidbody2D _rigidbody;

    [SerializeField]
    private EPlayState _playState = EPlayState.Playing;

    [SerializeField]
    private bool _isLocked;

    [SerializeField]
    private float _timeScale = 1f;

    [SerializeField]
    private float _unchangeableTimeScale = 1f;

    private bool _isLoading;

    public bool isMovementUserControlled;

    public Action<UnitController> onReturned;
    #endregion

    #region Properties
    public int Id { get { return _id; } }
    public Controls Controls { get { return _controls; } }
    public AnimationController Animator { get { return _animator; } }
    public UnitStats Stats { get { return _stats; } }
    public SlotController Slots { get { return _slots; } }
    public bool IsLoading { get { return _isLoading; } }

    /// <summary>
    /// This is zero whenever the unit is not Playing, otherwise the product. For example, global 1
    /// times unit 0.5 times unchangeable 1 gives 0.5, which halves every delta the unit sees.
    /// </summary>
    private float TimeScale
    {
        get { return _playState == EPlayState.Playing ? GameTime.TimeScale * _timeScale * _unchangeableTimeScale : 0f; }
    }
    #endregion

    #region Setup
    public IEnumerator Setup(Data.Unit unit)
    {
        _isLoading = true;
        _id = unit.Id;
        // The hash code is the unit id offset by 1024, so id 5 gives 1029.
        SetHashCode(1024 + unit.Id);

        _rigidbody = GetComponent<Rigidbody2D>();
        if (_rigidbody == null)
            _rigidbody = gameObject.AddComponent<Rigidbody2D>();
        // Gravity is off, so the body moves only through MovePosition below and what the controls
        // do with it.
        _rigidbody.gravityScale = 0f;

        _stats = new UnitStats(unit.Stats);

        // the unit's asset becomes the first child (its visual and colliders)
        AsyncAssetRequest request = AssetLoader.GetAsync(DataStorage.Assets.Get(unit.AssetId));
        while (!request.IsDone())
            yield return null;

        GameObject instance = Instantiate<GameObject>((GameObject)request.Object);
        Transform instanceTransform = instance.transform;
        instanceTransform.parent = transform;
        instanceTransform.localPosition = unit.AssetOffset;
        instanceTransform.localRotation = Quaternion.identity;
        // The layer is applied from the unit root down after the asset is parented. Equipment
        // objects created later are not covered.
        SetLayer(transform, unit.Behaviour.Layer);

        _animator = instance.GetComponentInChildren<AnimationController>();
        // The asset must carry an AnimationController below its root, since it is used directly.
        _animator.Setup(_stats);

        _slots = instance.GetComponentInChildren<SlotController>();
        // An asset without its own SlotController gets a SpineSlotController on the animator's
        // object.
        if (_slots == null)
            _slots = _animator.gameObject.AddComponent<SpineSlotController>();

        // equipment first: the controls look their weapon up in the slots
        int[] equipment = unit.Equipment;
        // Each item is awaited before the next one starts, so the slots keep the equipment list's
        // order.
        for (int i = 0; i < equipment.Length; i++)
            yield return StartCoroutine(Equip(DataStorage.Equipment.Get(equipment[i])));

        // The name is resolved with Type.GetType and must name a Controls subclass.
        _controls = (Controls)gameObject.AddComponent(Type.GetType(unit.Behaviour.ComponentName));
        yield return StartCoroutine(_controls.Setup(this, unit.Behaviour));
        _controls.PostSetup();

        _isLoading = false;
    }

    private IEnumerator Equip(Data.Equipment equipment)
    {
        GameObject obj = new GameObject(equipment.Name);
        obj.transform.parent = transform;

        // ComponentType must resolve to an EquipmentItem subclass.
        EquipmentItem item = (EquipmentItem)obj.AddComponent(Type.GetType(equipment.ComponentType));
        yield return StartCoroutine(item.Setup(this, equipment, DataStorage.Assets.Get(equipment.AssetId)));

        // The item is added only after its setup ends, so its PowerSlot collects the ability
        // controls present by then.
        _slots.Add(item);
    }

    private static void SetLayer(Transform root, int layer)
    {
        root.gameObject.layer = layer;
        for (int i = 0; i < root.childCount; i++)
            SetLayer(root.GetChild(i), layer);
    }
    #endregion

    #region Update
    private void Update()
    {
        if (_isLoading || _controls == null)
            return;

        float timeScale = TimeScale;
        // The animator gets the scale itself as well as the scaled delta.
        float dt = Time.deltaTime * timeScale;

        _controls.DoUpdate(dt);
        _slots.DoUpdate(dt);
        _animator.DoUpdate(dt, timeScale);
    }

    private void FixedUpdate()
    {
        if (_isLoading || _controls == null)
            return;

        // Inside FixedUpdate, Time.deltaTime returns the fixed step, so this is the scaled fixed
        // step.
        float dt = Time.deltaTime * TimeScale;

        _controls.DoFixedUpdate(dt);
        _controls.DoFixedUpdate(_rigidbody, dt);

        // For example, direction (1,0), Movement 2 and a step of 0.02 move the body 0.04 to the
        // right. User-controlled movement skips this.
        if (!isMovementUserControlled && _controls.MoveDirection != Vector2.zero)
            _rigidbody.MovePosition(_rigidbody.position + _controls.MoveDirection * (_stats.GetValue(EUnitStat.Movement) * dt));

        _slots.DoFixedUpdate(dt);
    }
    #endregion

    #region Play state
    public void SetPlayState(EPlayState state, ELocked locked)
    {
        // a locked state (e.g. a frozen unit) ignores plain changes until it is unlocked
        if (_isLocked && locked == ELocked.None)
            return;

        // None applies the state only while the unit is unlocked. Lock applies it and locks, and
        // any other value applies it and unlocks.
        _isLocked = locked == ELocked.Lock;
        _playState = state;
    }

    public void SetTimeScale(float timeScale)
    {
        _timeScale = timeScale;
    }

    public void SetUnchangeableTimeScale(float timeScale)
    {
        _unchangeableTimeScale = timeScale;
    }
    #endregion

    #region Pool
    protected override void OnPostPoolCreate(IPoolable original)
    {
        base.OnPostPoolCreate(original);

        // each copy gets its own stats and its own event hooks
        _stats = new UnitStats(((UnitController)original)._stats);
        // The animator is rebound to this copy's stats. Those stats hold their own modifier lists
        // and no value-changed handlers.
        _animator.Setup(_stats);

        EventCollider2D[] colliders = GetComponentsInChildren<EventCollider2D>(true);
        // Inactive colliders are included too.
        for (int i = 0; i < colliders.Length; i++)
            colliders[i].SetParent(_controls);
        _controls.PostSetup();
    }

    protected override void OnPostPoolUsed()
    {
        base.OnPostPoolUsed();
        _controls.OnPostPoolUsed();
    }

    protected override void OnPostPoolReturned()
    {
        base.OnPostPoolReturned();

        // Clears the controls, the temporary stat modifiers, the play state, the lock and the time
        // scale before onReturned fires. Permanent modifiers and the unchangeable time scale are
        // kept.
        _controls.Reset();
        _stats.Reset(false);
        _playState = EPlayState.Playing;
        _isLocked = false;
        _timeScale = 1f;

        if (onReturned != null)
            onReturned(this);
    }
    #endregion
}
