/*
 * Shows the objective reward panel, one slot per objective up to the slot count. Setup fills the
 * slots and counts the claimable ones, and each slot's onClaimed event, hooked in Awake, grants
 * that objective's rewards. Consumables are added at once; currencies are added after
 * currencyDelay in a coroutine, which invokes onCompleted when no slot is still Unlocked.
 * SetVisibility either fades the panel out or unpauses the slots one by one. IsAnimating keeps
 * those show and hide animations from overlapping.
 */
using System;

using System.Collections;

using UnityEngine;

public class UISubClaimReward : MonoBehaviour
{
	[SerializeField]
	[Header("References")]
	private CanvasGroup group;

    [Header("Audio controller")]
    [SerializeField]
    private AudioController audioController;

    [Header("Tap me")]
    [SerializeField]
    private UITap tap;

    [SerializeField]
    private bool showTap;

	[Header("Animation")]
	[SerializeField]
	private float duration = 1f;

	[SerializeField]
	private float timeBetweenObjectives = 0.5f;

    [SerializeField]
    private float currencyDelay = 1f;

	[Header("Objectives")]
	[SerializeField]
	private UIObjectiveClaim[] objectives = new UIObjectiveClaim[4];

	public Action onCompleted;

	public UIObjectiveClaim[] Objectives
	{
		get
		{
			return objectives;
		}
	}

	/// <summary>
	/// Objectives claimable at Setup, reduced by one per handled claim.
	/// </summary>
	public int CollectCount { get; private set; }

	public bool IsVisible
	{
		get
		{
			return gameObject.activeSelf;
		}
	}

	public bool IsAnimating { get; private set; }

	private void Awake()
	{
		for (int i = 0; i < objectives.Length; ++i)
		{
			objectives[i].onClaimed += OnObjectiveClaimed;
		}
	}

	public void Setup(Data.Objective[] objectives, int points, bool success)
	{
        CollectCount = 0;

		// This also cancels any DelayedAddCurrency still waiting, so those currency rewards are
		// not added.
		StopAllCoroutines();

		// When success is false, only the count reset and the coroutine stop happen.
		if (success)
		{
            // Default
            group.alpha = 1f;

            SetPaused(true);

            UIObjectiveClaim fullfiledObjective = null;

            int count = Mathf.Min(objectives.Length, this.objectives.Length);

            for (int i = 0; i < count; i++)
            {
                UIObjectiveClaim ui = this.objectives[i];
                Data.Objective data = objectives[i];

                ui.SetVisibility(true);
                ui.Setup(data);

                // Claimable means fulfilled, unlocked and not collected; the tap is pointed at the
                // last such slot.
                if (data.IsFulfilled() && !data.IsCollected && data.IsUnlocked)
                {
                    fullfiledObjective = this.objectives[i];

                    CollectCount++;
                }
            }

            if (tap != null && fullfiledObjective != null && showTap)
            {
                tap.SetObjective(this, fullfiledObjective);
            }
            else if (tap != null)
            {
                tap.gameObject.SetActive(false);
            }

            // Are the rest of them empty ?
            for (int i = objectives.Length; i < this.objectives.Length; i++)
            {
                this.objectives[i].SetVisibility(false);
            }
        }
	}

	private void OnObjectiveClaimed(UIObjectiveClaim ui, Data.Objective objective)
	{
        // Check if item is animating
        if (ui.IsAnimating)
            return;

        ui.SetState(UIObjectiveClaim.EState.Collected, false);

        // Add consumable (if needed)
        Data.Consumable consumable = DataStorage.Consumables.Get(objective.ConsumableId);
        if (consumable != null && objective.ConsumableReward != 0)
        {
            consumable.AddItems(objective.ConsumableReward);
        }

        // Add currency with delay
        StartCoroutine(DelayedAddCurrency(currencyDelay, objective.SoftReward, objective.HardReward, objective.EnergyReward));

		objective.SetAsCollected();

        CollectCount--;

        if (audioController != null)
        {
            audioController.Play(EAudioClip.sfx_levelobjective_success_coinsslam);
        }
    }

    private IEnumerator DelayedAddCurrency(float delay, int softCurrency, int hardCurrency, int energy)
	{
        yield return new WaitForSeconds(delay);

		if (softCurrency != 0)
		{
			Prefs.AddSoftCurrency(softCurrency);
		}

		if (hardCurrency != 0)
		{
			Prefs.AddHardCurrency(hardCurrency);
		}

		if (energy != 0 && Energy.Instance != null)
		{
			Energy.Instance.AddEnergy(energy, true);
		}

		// Every pending claim makes this check, so several claims ending after the last Unlocked
		// slot is gone each invoke onCompleted.
		if (onCompleted != null && GetUnlockedCount() == 0)
		{
			onCompleted.Invoke();
		}
	}

	public void ClaimAll()
	{
		for (int i = 0; i < objectives.Length; ++i)
		{
			UIObjectiveClaim objective = objectives[i];

			if (objective.CurrentState == UIObjectiveClaim.EState.Unlocked)
			{
				objective.Claim();
			}
		}
	}

	public int GetUnlockedCount()
	{
		int count = 0;

		for (int i = 0; i < objectives.Length; ++i)
		{
			if (objectives[i].CurrentState == UIObjectiveClaim.EState.Unlocked)
			{
				++count;
			}
		}

		return count;
	}

	public void SetPaused(bool isPaused)
	{
		for (int i = 0; i < objectives.Length; ++i)
		{
			objectives[i].SetPaused(isPaused);
		}
	}

	public void SetVisibility(float delay, bool visible, bool isForced = false)
	{
		// Activated first because Unity cannot start a coroutine on an inactive object.
		gameObject.SetActive(true);

		if (isForced)
		{
            gameObject.SetActive(visible);
            group.alpha = visible ? 1f : 0f;

            IsAnimating = false;

			StopAllCoroutines();
		}
		else
		{
            StartCoroutine(DoAnimation(visible, delay));
		}
	}

	private IEnumerator DoAnimation(bool isVisible, float delay)
	{
		yield return new WaitForSeconds(delay);

		// IsAnimating is set only after the delay, so a second call waits here until the running
		// animation finishes.
		while (IsAnimating)
		{
			yield return null;
		}

		IsAnimating = true;

		if (!isVisible)
		{
			float time = 0f;
			// Fades from the current alpha to 0; with duration 1, alpha goes from 1 to 0.5 after
			// half a second, and then the panel is deactivated.
			float speed = 1f / duration;

			float from = group.alpha;
			float target = isVisible ? 1f : 0f;

			while (time < 1f)
			{
				time = Mathf.Clamp01(time + Time.deltaTime * speed);
				group.alpha = Mathf.Lerp(from, target, time);

				yield return null;
			}

			gameObject.SetActive(false);
		}
		else
		{
			// Showing leaves alpha as it is. Each slot is unpaused in order, with a wait of
			// timeBetweenObjectives after each Unlocked one: two Unlocked slots at 0.5 add 1 s.
			// The tap appears just before the last slot.
			for (int i = 0; i < objectives.Length; ++i)
			{
                if (i + 1 == objectives.Length && tap != null)
                {
                    tap.Show();
                }

                UIObjectiveClaim ui = objectives[i];
				
				ui.SetPaused(false);

				if (ui.CurrentState == UIObjectiveClaim.EState.Unlocked)
				{
					yield return new WaitForSeconds(timeBetweenObjectives);
				}
			}
		}

		IsAnimating = false;
	}
}
