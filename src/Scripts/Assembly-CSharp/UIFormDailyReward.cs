using Data;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Handles the daily reward but pops up after the splash screen finished, but before the main menu.
/// </summary>
public class UIFormDailyReward : UIForm	
{
	#region Unity fields
	/// <summary>
	/// Reference to the daily reward manager.
	/// </summary>
    [Header("Reference"), SerializeField]
    private DailyReward reward = null;

	/// <summary>
	/// The close button.
	/// </summary>
    [Header("Close"), SerializeField]
    private UIButton closeButton = null;
    
	/// <summary>
	/// The claim button.
	/// </summary>
	[SerializeField]
    private UIButtonBehaviour claimButton = null;

	/// <summary>
	/// Text of the claim button. Hidden while the timer is shown.
	/// </summary>
	[SerializeField]
    private Text claimButtonText = null;

    /// <summary>
    /// Shown in place of the claim button text once today's reward has been collected.
    /// </summary>
    [Header("Claim - Timer"), SerializeField]
    private GameObject claimTimeObj = null;

    [SerializeField]
    private Text claimTimeHourText = null;

    [SerializeField]
    private Text claimTimeMinuteText = null;

    [SerializeField]
    private Text claimTimeSecondText = null;

	/// <summary>
	/// Daily rewards as they appear in this form. They are labled by number and
	/// would look something like "One Day of Play," "Two Days of Play," and so on.
	/// </summary>
    [Header("Elements"), SerializeField]
    private UIDailyElement[] elements = new UIDailyElement[0];
    
	/// <summary>
	/// Positions of the moving claim button.
	/// </summary>
	[Header("Claim"), SerializeField]
    private RectTransform[] claimButtonPositions = new RectTransform[0];

	/// <summary>
	/// Speed of move
	/// </summary>
    [SerializeField]
    private float claimButtonMoveDuration = 1f;
	#endregion

	#region Initialization
	/// <summary>
	/// Setup the form and add delegates.
	/// </summary>
    protected override void Awake()
    {
        base.Awake();

		//1. Get daily data
        DailyProduct[] productArray = DataStorage.Configuration.DailyContent;
		
		//2. Set Daily rewards UI
        for (int i = 0; i < elements.Length; ++i)
        {
            UIDailyElement e = elements[i];
            // Element i shows day i + 1. DailyContent must hold at least as many products as there
            // are elements, or indexing throws.
            e.Setup(i + 1, productArray[i]);
        }
        
		//3. Setup claim button
        claimButton.onClicked += OnClaimButtonClicked;
        closeButton.onClicked += OnCloseButtonClicked;

		//4. Delegates
        DailyReward.onDayChanged += OnDayChanged;
        // These are static events, so OnDestroy must remove both handlers or a destroyed form
        // would still be called.
        DailyReward.onCollected += OnCollected;
    }

    /// <summary>
    /// Mirrors Awake: both static handlers are removed here.
    /// </summary>
    protected override void OnDestroy()
    {
        base.OnDestroy();

        //Daily reward delegates
        DailyReward.onDayChanged -= OnDayChanged;
        DailyReward.onCollected -= OnCollected;
    }
	#endregion

	#region Unity
	/// <summary>
	/// Update time remaining until visible daily reward is available again.
	/// </summary>
    void Update()
    {
        //After you have already collected, the claim button turns into a timer.
		if (DailyReward.Collected)
        {
			//Get the time til next unlock
            TimeSpan span = DailyReward.GetTimeTillNext();
			
			//Leading zeros via formatting.
            claimTimeHourText.text = ((int)span.TotalHours).ToString("#00");
            // Hours come from TotalHours, so spans over a day keep counting, e.g. 1 day 2 h 3 min
            // 4 s shows "26", "03", "04".
            claimTimeMinuteText.text = span.Minutes.ToString("00");
            claimTimeSecondText.text = span.Seconds.ToString("00");
        }
    }
	#endregion

	#region Delegates
	/// <summary>
	/// Toggle claim button interactability, open the active day and move the claim button on.
	/// </summary>
    void OnCollected()
    {
        // Autosave and input stay off until DoMoveClaimButton finishes or OnDayChanged runs. Both
        // of those paths turn both back on.
        CPlayerPrefsSave.SetAutoSave(false);
		//Make the reward form not closable while the button moves.
        SetInputEnabled(false);

		//1. Toggle claim buttons. Re-click is not possible.
        claimButton.interactable = false;
        claimButtonText.gameObject.SetActive(false);
        claimTimeObj.SetActive(true);
        
		//2. Update and show visible rewards
        for (int i = 0; i < elements.Length; ++i)
        {
            UIDailyElement e = elements[i];
            if (e.State == UIDailyElement.EState.Active)
                e.SetState(UIDailyElement.EState.ActiveOpen);
        }
        
		//3. Move button to next button position
        Vector2 pbefore = claimButtonPositions[DailyReward.Day - 1].anchoredPosition;
        // Day is 1-based. The start index is not clamped, so Day must lie within 1..positions. The
        // target is clamped, so with 7 positions on day 7 the button moves from index 6 to index
        // 6.
        Vector2 pafter = claimButtonPositions[Mathf.Clamp(DailyReward.Day, 0, claimButtonPositions.Length - 1)].anchoredPosition;
        StartCoroutine(DoMoveClaimButton(pbefore, pafter));
    }

	/// <summary>
	/// When a new day starts again, this method
	/// show the rewards up to the day in which the player is at in the cycle.
	/// </summary>
    void OnDayChanged(int currentDay, bool collected)
    {
		//First stop all coroutines so nothing weird happens
        StopAllCoroutines();

		//Re-enable player input. Visibility does not matter, only input.
        SetInputEnabled(true);
        CPlayerPrefsSave.SetAutoSave(true);

		//Toggle between claim button and timer.
        claimButton.interactable = !collected;
        
		//Move button related to next day
        RectTransform rt = claimButton.GetComponent<RectTransform>();
        // Before collecting, the button sits on today (index currentDay - 1). After collecting, it
        // sits on the next day, clamped to the last position.
        RectTransform newPos = claimButtonPositions[Mathf.Clamp(currentDay - 1, 0, claimButtonPositions.Length - 1)];
        if (collected)
            newPos = claimButtonPositions[Mathf.Clamp(currentDay, 0, claimButtonPositions.Length - 1)];

        rt.anchoredPosition = newPos.anchoredPosition;
        
        claimButtonText.gameObject.SetActive(!collected);
        claimTimeObj.SetActive(collected);

		//Show rewards for the day. If you already collected, the reward for the actual day is shown opened.
        for (int i = 0; i < elements.Length; ++i)
        {
			// The element state describes how it should look.
            UIDailyElement.EState elementState = UIDailyElement.EState.Normal;
            UIDailyElement e = elements[i];
            // Earlier days are past, later days untouched, and today depends on whether it was
            // collected.
            if (e.Day < currentDay)
            {
                elementState = UIDailyElement.EState.Inactive;
            }
            else if (e.Day == currentDay)
            {
                elementState = collected ? UIDailyElement.EState.InactiveOpen : UIDailyElement.EState.Active;
            }
            else
            {
                elementState = UIDailyElement.EState.Normal;
            }

            elements[i].SetState(elementState);
        }
    }
	#endregion

	#region Listeners

	/// <summary>
	/// Open the current day and perform collect logic.
	/// </summary>
    void OnClaimButtonClicked(object[] objs)
    {
        // Day is 1-based and is used directly as an element index, so it must not exceed
        // elements.Length.
        UIDailyElement elem = elements[DailyReward.Day - 1];
        elem.SetState(UIDailyElement.EState.ActiveOpen);
        reward.Collect(elem.SoftCurrency, elem.EnergyValue, elem.Consumable, elem.ConsumableAmount);
		// The button is disabled here as well as in OnCollected, so a repeated tap cannot collect
		// again.
		claimButton.interactable = false;
    }

	/// <summary>
	/// Close form.
	/// </summary>
    void OnCloseButtonClicked(object[] objs)
    {
        SetVisibility(false);
    }
	#endregion

	#region Coroutines
	/// <summary>
	/// Smoothly moves the claim button from a previous day to the next.
    /// </summary>
    IEnumerator DoMoveClaimButton(Vector2 from, Vector2 to)
    {
        float time = 0f;
        // Turns the duration into normalized progress per second, e.g. a duration of 2 adds 0.5
        // per second.
        float mult = 1f / claimButtonMoveDuration;
        RectTransform rt = claimButton.GetComponent<RectTransform>();
		
		//Lerp over time
        while (time < 1.0f)
        {
            time += Time.deltaTime * mult;
			//Since this is a ui element, we're modifying its anchored position
            rt.anchoredPosition = Vector2.Lerp(from, to, Mathf.SmoothStep(0f, 1f, time));

            yield return null;
        }
        rt.anchoredPosition = to;

        // Input and autosave come back only after this 1.5 s pause.
        yield return new WaitForSeconds(1.5f);
        
		//Re-enable closing and input
        SetInputEnabled(true);
        CPlayerPrefsSave.SetAutoSave(true);

        yield return null;
    }
	#endregion

	public override void SetVisibility(bool visible, bool immediately = false)
	{
		base.SetVisibility(visible, immediately);

		//If we are hiding this form, stop all coroutines in case player colleted
		if (!visible) {
			// This also skips the end of DoMoveClaimButton. Within this form, OnDayChanged is then
			// what turns input and autosave back on.
			StopAllCoroutines ();
		}
	}
}
