/*
 * Runs a power-rune tutorial as a state-driven sequence. Prepare decides whether it should run at
 * all, and Play turns off normal input and moves the target orb under the tutorial form. The
 * PreWaiting, Playing and PostWaiting updates then drop a rune, slow the pooled units, point the
 * tap at the rune and then at the orb, and drop a second rune once the power has been used.
 * OnRuneClicked is the orb's link back into the flow: it sets the flags that the Playing update
 * waits on. EndTutorial undoes the input, unit speed and orb parenting changes and records the
 * tutorial as seen.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

public class TutorialRunes : Tutorial
{
    [Header("Rune to drop")]
    [SerializeField]
	private EDropType runeType = EDropType.DeathRune;
	
    [SerializeField]
    private int orbIdToPointTo = 8;

    [Header("Rune delay")]
    [SerializeField]
    protected float runeSpawnDelay;

    [SerializeField]
    protected float secondRuneDelay = 5f;

    [SerializeField]
    [FormerlySerializedAs("afterRuneSpawning")]
    protected float tapShowDelay;

    [SerializeField]
    protected float timeAfterRunePickUp;

    [SerializeField]
    protected float stopTimeCompletelyDelay = 20f;

    [Header("Settings")]
    [SerializeField]
    protected bool isInteractive = true;

    [SerializeField]
    protected bool showTap = true;

    [Header("Units")]
    [SerializeField]
    protected float slowTimeDelay;

	[Header("Rune drop positions")]
    [SerializeField]
    protected Vector3 originPosition = Vector3.zero;
    
    [SerializeField]
    protected Vector3 targetPosition = Vector3.zero;

    [Header("Tap offsets")]
    [SerializeField]
    private Vector3 firstRunePickupOffset;

    [SerializeField]
    private Vector3 runeActivationOffset;

    /// <summary>
    /// Progress flags, all cleared in Play; they make the first rune spawn and the unit slow-down
    /// happen once per run.
    /// </summary>
    protected bool hasSpawnedFirstRune;
    protected bool hasSpawnedSecondRune;

    protected bool hasPickedUpFirstRune;
    protected bool hasStoppedTime;

    protected bool runeUsed;

    protected float runePickUpTime;
    protected float runeUseTime;

    protected DropItemCurrency firstRune;
    protected DropItemCurrency secondRune;

    /// <summary>
    /// Set by SetRune and used by ResetRune; both runes share it, so the second SetRune overwrites
    /// the first rune's value.
    /// </summary>
    protected Transform runeDeafaultParent;
    protected Transform orbDefaultParent;

    protected UIOrb orb;
    protected UIFormTutorial uiTutorial;

    /// <summary>
    /// Outside the editor, refuses to run once the player is past the orb power's unlock point or
    /// has already seen its tutorial. For example, a power unlocked at world 2 level 5 is skipped
    /// when the last unlocked level is world 3, or world 2 level 6.
    /// </summary>
    public override bool Prepare(WaveLoaded wave)
    {
        // Always show in editor
        if (!LevelController.Instance.IsEditor)
        {
            UIFormGame game = UIManager.Instance.GetForm<UIFormGame>();
            UIOrb orb = game.GetOrb(orbIdToPointTo);

            Data.LevelInfo lastUnlocked = DataStorage.Worlds.GetLastUnlocked();

            // Checks that the current world is higher than the one the power unlocks
            if (lastUnlocked.WorldId > orb.Consumable.UnlockedAtWorldId)
            {
                return false;
            }

            // Checks that the current level is higher than the one the power unlocks
            if (lastUnlocked.WorldId == orb.Consumable.UnlockedAtWorldId && lastUnlocked.Id > orb.Consumable.UnlockedAtLevelId)
            {
                return false;
            }

            // Checks if player already use the power
            if (Prefs.GetHasSeenPowerTutorial(orb.Consumable.Id))
            {
                return false;
            }
        }
        
        // Stops coroutines left from an earlier run, such as a DoLerpTime still waiting to freeze
        // units.
        StopAllCoroutines();
        
        return base.Prepare(wave);
    }

    public override void Play()
    {
        base.Play();

		if (isInteractive)
		{
			// TutorialRunesDeath adds handDelay to handStartDelay and waits until time exceeds the
			// sum; at float.MaxValue that sum stays float.MaxValue, so its scripted hand never
			// starts.
			preDelay = float.MaxValue;
			handStartDelay = float.MaxValue;
			handDuration = float.MaxValue;
		}

        hasSpawnedFirstRune = false;
        hasSpawnedSecondRune = false;

        hasPickedUpFirstRune = false;
        hasStoppedTime = false;

        runeUsed = false;

        firstRune = null;
        secondRune = null;
        
        runeDeafaultParent = null;

        // Player and game-form input stay off for the whole tutorial; only CInput follows
        // isInteractive, and EndTutorial sets CInput back on.
        player.EnableInput(false);
        CInput.SetEnabled(isInteractive);

        UIFormGame game = UIManager.Instance.GetForm<UIFormGame>();
        game.SetInputEnabled(false, false);

        uiTutorial = UIManager.Instance.GetForm<UIFormTutorial>();
        orb = game.GetOrb(orbIdToPointTo);

        orb.onClicked += OnRuneClicked;

        orbDefaultParent = orb.transform.parent;
        orb.transform.SetParent(uiTutorial.transform);

        uiTutorial.SetInputEnabled(false, false);
        uiTutorial.SetButtonShow(false);
    }

    protected override void DoUpdatePreWaiting(float dt)
    {
        base.DoUpdatePreWaiting(dt);

        // Spawn our first rune
        if (!hasSpawnedFirstRune)
        {
            firstRune = (DropItemCurrency)Drops.Instance.Get(runeType);
            firstRune.Setup(transform.position + originPosition, transform.position + targetPosition, 1, runeSpawnDelay, float.MaxValue);

            SetRune(firstRune);

            hasSpawnedFirstRune = true;
        }

        // Stop all units
        if (!hasStoppedTime && time > slowTimeDelay)
        {
            UnitController[] units = Pool.GetAllUsed<UnitController>();

            foreach (UnitController unit in units)
            {
                LerpTime(unit, 1f);
            }

            CInput.SetEnabled(isInteractive);
            hasStoppedTime = true;
        }

        // Without a tap, Playing starts once the spawn delay passes; with one, it waits
        // tapShowDelay more, e.g. 1 and 0.5 switch after time 1.5.
        if (!showTap)
        {
            if (hasStoppedTime && hasSpawnedFirstRune && time > runeSpawnDelay)
            {
                SetState(EState.Playing);
            }

            return;
        }

        // Should we show tap to player?
        if (hasStoppedTime && hasSpawnedFirstRune && time > runeSpawnDelay + tapShowDelay && time > slowTimeDelay)
        {
            tap.Show();
            tap.SetPosition(firstRune.transform.position + firstRunePickupOffset, true);

            SetState(EState.Playing);
        }
    }

    protected override void DoUpdatePlaying(float dt)
    {
        base.DoUpdatePlaying(dt);

        // Have we picked up our first rune?
        if (!hasPickedUpFirstRune && firstRune.IsCollected)
        {
            hasPickedUpFirstRune = true;

            tap.Hide(false);

            runePickUpTime = time;
        }

        // Have we pick up our first rune for a specific time?
        if (hasPickedUpFirstRune && time > runePickUpTime + timeAfterRunePickUp && !runeUsed && !tap.gameObject.activeSelf && isInteractive)
        {
            // Orb should be now clickable
            orb.enabled = isInteractive;

            // Show tap to our player 
			if (showTap)
			{
                tap.SetPosition(orb.transform.position + runeActivationOffset, false);
				tap.Show();
			}

            // Interactable
            uiTutorial.SetInputEnabled(isInteractive, true);
        }

        // We have used our power for a specific time, drop another rune
        if (time > runeUseTime + timeAfterRunePickUp + secondRuneDelay && runeUsed && isInteractive)
        {
            SpawnSecondRune();
        }

        // The spawn and the switch to PostWaiting happen in the same frame, so the spawn block
        // above runs only once.
        if (hasSpawnedSecondRune && isInteractive)
        {
            SetState(EState.PostWaiting);
        }
    }

    protected override void DoUpdatePostWaiting(float dt)
    {
        base.DoUpdatePostWaiting(dt);

        if (secondRune != null && secondRune.IsCollected)
        {
            EndTutorial();
        }
    }

    public override void Clear()
    {
        // The orb field is assigned only in Play, because Prepare uses its own local, so it is
        // null if Play never ran.
        if (orb != null)
        {
            orb.onClicked -= OnRuneClicked;
        }

        base.Clear();
    }

    protected void LerpTime(UnitController unit, float duration, bool lerpDown = true)
    {
        StartCoroutine(DoLerpTime(unit, duration, lerpDown));
    }

    protected IEnumerator DoLerpTime(UnitController unit, float duration, bool lerpDown = true)
    {
        float progress = 0;
        float from = lerpDown ? 1f : 0.1f;
        float to = lerpDown ? 0.1f : 1f;

        while (progress < 1f)
        {
            // Progress can overshoot 1, and Mathf.Lerp clamps it. With duration 1 at 60 fps, a
            // slow-down reaches 0.1 after about 60 frames.
            progress += Time.deltaTime / duration;
            float timeScale = Mathf.Lerp(from, to, progress);

            unit.SetTimeScale(timeScale);

            yield return null;
        }

        // After the wait, the unit is frozen unless both runes are collected; this check also runs
        // after the speed-up lerps started by EndTutorial.
        yield return StartCoroutine(WaitForSecondsGameTime.Go(stopTimeCompletelyDelay));

        if (!firstRune.IsCollected || secondRune == null ||!secondRune.IsCollected)
        {
            unit.SetTimeScale(0);
        }
    }

    protected void SpawnSecondRune()
    {
        secondRune = (DropItemCurrency)Drops.Instance.Get(runeType);
        // The second rune uses a fixed spawn delay of 2 rather than runeSpawnDelay.
        secondRune.Setup(transform.position + originPosition, transform.position + targetPosition, 1, 2f, float.MaxValue);

        SetRune(secondRune);

        hasSpawnedSecondRune = true;
    }

    protected void EndTutorial()
    {
        CInput.SetEnabled(true);
        
        if (showTap)
        {
            tap.Hide(false);
        }

        // Lerps back to scale 1 only the units in use now, each over one second.
        UnitController[] units = Pool.GetAllUsed<UnitController>();
        foreach (UnitController unit in units)
        {
            LerpTime(unit, 1f, false);
        }

        orb.onClicked -= OnRuneClicked;
        orb.transform.SetParent(orbDefaultParent);
        orb.enabled = true;

        Prefs.SetHasSeenPowerTutorial(true, orb.ConsumableId);

        TutorialController.Instance.Hide();
    }

    /// <summary>
    /// Records the rune's parent without reparenting it, and moves only its direct children to the
    /// "Tutorial" layer; deeper children keep their layer.
    /// </summary>
    protected void SetRune(DropItem item)
    {
        // Set rune default parent transform
        runeDeafaultParent = item.transform.parent;

        // Set le layer to tutorial
        for (int i = 0; i < item.transform.childCount; i++)
        {
            GameObject child = item.transform.GetChild(i).gameObject;

            child.layer = LayerMask.NameToLayer("Tutorial");
        }
    }

    /// <summary>
    /// Reparents only when SetRune recorded a parent, then puts the direct children back on
    /// "InteractiveDrop".
    /// </summary>
    protected void ResetRune(DropItem item)
    {
        if (runeDeafaultParent != null)
        {
            item.transform.SetParent(runeDeafaultParent);
        }

        // Set back le layer to interactive drop
        for (int i = 0; i < item.transform.childCount; i++)
        {
            GameObject child = item.transform.GetChild(i).gameObject;

            child.layer = LayerMask.NameToLayer("InteractiveDrop");
        }
    }

    /// <summary>
    /// Subscribed in Play. runeUseTime is the base from which DoUpdatePlaying times the second
    /// rune.
    /// </summary>
    protected void OnRuneClicked()
    {
        runeUsed = true;
        runeUseTime = time;
        
        ResetRune(firstRune);

        tap.Hide(false);
        uiTutorial.SetInputEnabled(false, false);
    }
}
