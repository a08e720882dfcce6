/*
 * Mode where the player drags units from a UI panel onto lanes and each dropped unit is
 * immediately handed a fixed weapon. Setup builds pooled copies of every unit type in the mode
 * data that is not already pooled, keyed by 1024 plus the unit id, waits for each to finish
 * loading and wires the drag UI to OnDrag. Dragging shows an area marker snapped to a lane;
 * releasing takes a unit from the pool, places and activates it, then at end of frame makes its
 * controls handle the weapon. Each dropped unit's useStatistics flag is switched off and restored
 * on death or Restart.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GMCUnitDrag : GameModeController
{
    [Header("Area")]
    [SerializeField] private Transform areaTransform;

    [Header("Weapon")]
    [SerializeField] private EIThrowableWeapon weapon;
    [SerializeField] private CircleCollider2D weaponCollider;

    private Data.GMUnitDrag specificMode = null;

    /// <summary>
    /// Original useStatistics flag of every dropped unit still alive, so it can be restored later.
    /// </summary>
    private Dictionary<AiControls, bool> useStatistics = new Dictionary<AiControls, bool>();

    private void Awake()
    {
        weapon.onRedirectStatistics += OnRedirectStatistics;
    }

    public override IEnumerator Setup(Data.GameMode mode)
    {
        yield return StartCoroutine(base.Setup(mode));

        specificMode = mode as Data.GMUnitDrag;
        // For any other mode type the setup ends after the base setup.
        if(specificMode == null) yield break;

        // Load only those units that are not present in the pool
        // Otherwise the same units from the WaveLoader would be 'overwritten'
        List<Data.GMUnitDrag.Unit> units = new List<Data.GMUnitDrag.Unit>();
        List<UnitController> controllers = new List<UnitController>(specificMode.Units.Length);
        for(int i = 0; i < specificMode.Units.Length; i++)
        {
            Data.GMUnitDrag.Unit u = specificMode.Units[i];
            // The key 1024 + id must match the one used in DoDragEnded; types already pooled are
            // skipped.
            if(Pool.Has(1024 + u.id)) continue;

            Data.Unit unit = DataStorage.Units.Get(u.id);

            GameObject obj = new GameObject("Unit");
            obj.transform.parent = transform;

            UnitController controller = obj.AddComponent<UnitController>();
            // Setup is started but not awaited here; the loop below waits on IsLoading instead.
            StartCoroutine(controller.Setup(unit));

            units.Add(u);
            controllers.Add(controller);
        }

        // Wait until all updated the ControllerPaths if necessary
        for(int i = 0; i < controllers.Count; i++)
        {
            while(controllers[i].IsLoading) yield return null;
        }

        // Store in pool
        for(int i = 0; i < controllers.Count; i++)
        {
            UnitController controller = controllers[i];
            // units and controllers share indices because both are appended together; the count
            // from mode data becomes the pool size.
            Pool.Create(controller, units[i].count);
            controller.gameObject.SetActive(false);
        }

        // Set drags
        UIFormGMDragUnit ui = UIManager.Instance.GetForm<UIFormGMDragUnit>();
        ui.Setup(specificMode.Units);
        // Subscribed once here; Restart only re-runs ui.Setup and does not add the handler again.
        ui.onDrag += OnDrag;
    }

    protected override void Go()
    {
        base.Go();

        Restart();
    }
    protected override void Restart()
    {
        base.Restart();

        // Hides the marker in case a drag was in progress.
        areaTransform.gameObject.SetActive(false);

        UIFormGMDragUnit ui = UIManager.Instance.GetForm<UIFormGMDragUnit>();
        if(specificMode != null) ui.Setup(specificMode.Units);

        // Restores flags of units that did not die before the restart, then clears the map so the
        // next round starts empty.
        foreach(KeyValuePair<AiControls, bool> pair in useStatistics)
        {
            pair.Key.useStatistics = pair.Value;
        }

        useStatistics.Clear();

        ui.SetVisibility(true);
        // Cancels any pending DoDragEnded of this component so no unit is armed after a restart.
        StopAllCoroutines();
    }

    public void OnDrag(UIDraggableUnit.EDrag state, int unitId, Vector2 position)
    {
        // Drags are ignored unless the game is Playing.
        if(GameTime.PlayState != EPlayState.Playing) return;

        position = WaveUtility.SnapToLane(position);

        if(state == UIDraggableUnit.EDrag.Started)
        {
            areaTransform.gameObject.SetActive(true);

            // The marker keeps x at 0 and follows only the snapped lane.
            position.x = 0;
            areaTransform.position = position;
        }
        else if(state == UIDraggableUnit.EDrag.Moved)
        {
            position.x = 0;
            areaTransform.position = position;
        }
        else if(state == UIDraggableUnit.EDrag.Ended)
        {
            // The unit is placed at the full snapped position, while the marker is hidden at once.
            StartCoroutine(DoDragEnded(unitId, position));
            areaTransform.gameObject.SetActive(false);
        }
    }

    private IEnumerator DoDragEnded(int unitId, Vector2 position)
    {
        IPoolable obj = Pool.Get(1024 + unitId);
        UnitController controller = obj as UnitController;
        controller.Animator.DoReset();
        controller.Animator.DoUpdate(0, GameTime.TimeScale);
        controller.SetUnchangeableTimeScale(1);

        Transform transform = controller.transform;
        transform.position = position;

        obj.OnPoolUsed();

        AiControls controls = controller.Controls as AiControls;
        // Dictionary.Add throws if the same controls are already stored, i.e. if the unit is
        // dropped again before it dies or Restart runs.
        useStatistics.Add(controls, controls.useStatistics);

        controls.useCollisionEvents = false;
        controls.useStatistics = false;
        controls.SetState(AiControls.EState.Alive);
        // Removing before adding keeps a reused pooled unit from getting the handler twice.
        controls.onStateChanged -= OnStateChanged;
        controls.onStateChanged += OnStateChanged;

        controller.Animator.GetComponent<ZSorting>().Refresh();
        controller.SetPlayState(EPlayState.Playing, ELocked.None);
        controller.SetTimeScale(1);

        controller.isMovementUserControlled = false;
        controller.Animator.Enable();
        controller.Animator.DoReset();

        // Waits until end of frame so the unit is active and placed before the weapon is handled.
        yield return new WaitForEndOfFrame();

        controls.HandleWeapon(controls.GetComponent<Collider2D>(), weaponCollider, weapon);
    }

    private void OnStateChanged(AiControls controls, AiControls.EState state)
    {
        if(state == AiControls.EState.Dead)
        {
            // Each death closes one throw in the session statistics.
            Game.Instance.Statistics.EndThrow();

            bool prevUseStatistics = false;
            if(useStatistics.TryGetValue(controls, out prevUseStatistics))
            {
                controls.useStatistics = prevUseStatistics;
                useStatistics.Remove(controls);
            }
        }
    }

    private void OnRedirectStatistics(UnitController controller)
    {
    }
}
