/*
 * Target-practice mode with a limited number of throws: each wave's new units are frozen, shifted
 * sideways by the lane offset and rotated upright, and the player must kill them all before the
 * throws run out. Setup reads throw count and offset from the mode data and attaches the UI; Go
 * subscribes to wave starts and to the main player's weapon state. Each return of the weapon to
 * Held consumes a throw and throwUsed reports the remaining count; running out with units left
 * ends the game as a loss, while the death that leaves no units remaining ends it as a win.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class GMCTargets : GameModeController
{
    [Header("Properties")]
    [SerializeField] private float rotationDuration = 2;

    private int _throwsRemaining = 0;
    public int ThrowsRemaining { get { return _throwsRemaining; } }

    /// <summary>
    /// Units this mode is animating; toggled in OnWaveStarted and pruned as units return to the
    /// pool.
    /// </summary>
    private List<UnitController> currentControllers = new List<UnitController>();
    /// <summary>
    /// X offset added to every new unit's local position.
    /// </summary>
    private float laneXLength = 0;
    private Data.GMTarget specificMode = null;
    private PlayerControls player = null;
    private WaveLoader waveLoader = null;

    public Action<int> throwUsed = null;

    public override IEnumerator Setup(Data.GameMode mode)
    {
        yield return StartCoroutine(base.Setup(mode));

        specificMode = (Data.GMTarget)mode;
        _throwsRemaining = specificMode.ThrowsAvailable;
        laneXLength = specificMode.XOffset;

        UIFormGMTargets ui = UIManager.Instance.GetForm<UIFormGMTargets>();
        ui.Setup(this);
        ui.SetVisibility(true);
    }
    protected override void OnDestroy()
    {
        base.OnDestroy();

        LevelController c = LevelController.Instance;
        if(c != null && c.WaveLoader != null)
        {
            c.WaveLoader.onWaveStarted -= OnWaveStarted;
        }
    }

    protected override void Go()
    {
        base.Go();
        Restart();

        LevelController.Instance.WaveLoader.onWaveStarted += OnWaveStarted;

        if(Game.Instance != null)
        {
            UnitController u = Game.Instance.GetPlayer(0);
            // Player 0 must use PlayerControls; any other controls make this cast throw.
            player = (PlayerControls)u.Controls;
            player.Weapon.onStateChanged += OnWeaponStateChanged;
        }

        waveLoader = LevelController.Instance.WaveLoader;

        // Gives the UI the full starting count before any throw.
        if(throwUsed != null) throwUsed(_throwsRemaining);
    }
    protected override void Restart()
    {
        base.Restart();

        // specificMode must already be set by Setup, otherwise this dereferences null.
        _throwsRemaining = specificMode.ThrowsAvailable;
        laneXLength = specificMode.XOffset;
    }

    private void OnWeaponStateChanged(EIWeapon.EState state)
    {
        // Held marks the end of a throw. Example: with ThrowsAvailable 3 the third return to Held
        // leaves 0, and if units remain the game is lost.
        if(state == EIWeapon.EState.Held)
        {
            _throwsRemaining--;
            if(_throwsRemaining <= 0 && Game.Instance.Current == Game.EState.Running && waveLoader.GetUnitsRemaining() > 0)
            {
                Debug.Log("Failed");
                player.EnableInput(false);
                Game.Instance.EndGame(false);
            }

            if(throwUsed != null) throwUsed(_throwsRemaining);
        }
    }

    private void OnWaveStarted(int waveIndex)
    {
        // Get all controllers that are not in own list
        UnitController[] controllers = Pool.GetAllUsed<UnitController>();
        // Toggle: a used controller already listed is dropped, one not listed is added, so the
        // list mainly holds units spawned since the previous wave.
        foreach(UnitController controller in controllers)
        {
            if(currentControllers.Contains(controller))
            {
                currentControllers.Remove(controller);
                continue;
            }
            else
            {
                currentControllers.Add(controller);
            }
        }

        for(int i = 0; i < currentControllers.Count; i++)
        {
            UnitController uc = currentControllers[i];

            // Freezes the unit: time scale 0, no user or AI movement and all abilities off, while
            // it stays Alive so it can be hit.
            uc.SetTimeScale(0);
            uc.isMovementUserControlled = false;
            uc.onReturned += OnUnitControllerReturned;

            AiControls ac = uc.GetComponent<AiControls>();
            ac.SetState(AiControls.EState.Alive);
            ac.SetMovementDirection(Vector2.zero);
            for(int j = 0; j < ac.Abilities.Length; j++)
            {
                AbilityControl ability = ac.Abilities[j];
                ability.isEnabled = false;
            }

            ac.onStateChanged += OnAiControlsChangedState;
            // Example: XOffset 2 moves a unit at local x 5 to x 7.
            uc.transform.localPosition += new Vector3(laneXLength, 0);
        }

        // DoAnimateIn also blocks player input until the units stand upright.
        StartCoroutine(DoAnimateIn());
    }

    private void OnUnitControllerReturned(UnitController controller)
    {
        controller.onReturned -= OnUnitControllerReturned;

        Transform ch = controller.transform.GetChild(0);
        // Resets the child rotation so a pooled unit does not reappear lying down from the death
        // animation.
        ch.rotation = Quaternion.Euler(Vector3.zero);

        currentControllers.Remove(controller);
    }
    private void OnAiControlsChangedState(AiControls control, AiControls.EState state)
    {
        // One-shot handler: removed on the first state change, whatever the new state is.
        control.onStateChanged -= OnAiControlsChangedState;
        if(state == AiControls.EState.Dead)
        {
            StartCoroutine(DoUpdateDeath(control.transform));

            if(waveLoader != null && waveLoader.GetUnitsRemaining() <= 0)
            {
                // No enemies left to kill
                Debug.Log("Won!");
                Game.Instance.EndGame(true);
            }
        }
    }

    private IEnumerator DoAnimateIn()
    {
        float progress = 0;
        player.EnableInput(false);

        while(progress < 1)
        {
            // Vector3.Lerp clamps progress to 1, so an overshoot on the last frame still lands
            // exactly upright; rotationDuration 2 gives about two seconds of scaled time.
            progress += Time.deltaTime * GameTime.TimeScale / rotationDuration;

            for(int i = 0; i < currentControllers.Count; i++)
            {
                UnitController uc = currentControllers[i];
                Transform childTransform = uc.transform.GetChild(0);
                childTransform.rotation = Quaternion.Euler(Vector3.Lerp(new Vector3(-90, 0, 0), Vector3.zero, progress));
            }

            yield return null;
        }

        player.EnableInput(true);
    }
    private IEnumerator DoUpdateDeath(Transform unitTransform)
    {
        float progress = 0;

        while(progress < 1)
        {
            progress += Time.deltaTime * GameTime.TimeScale / rotationDuration;

            // Reverse of the entry animation, tipping the unit's child over to -90 degrees about
            // x.
            unitTransform.GetChild(0).rotation = Quaternion.Euler(Vector3.Lerp(Vector3.zero, new Vector3(-90, 0, 0), progress));

            yield return null;
        }
    }
}
