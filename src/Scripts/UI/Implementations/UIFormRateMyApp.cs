/*
 * Review prompt that shows itself after a level unlock, once progress and a waiting time allow it.
 * SetupEvent must be called while a MapRoot exists in order to hook the unlock event, and
 * OnDestroy unhooks it if the MapRoot is still there. On the rate page, yes opens the platform
 * review prompt, and ask later or closing puts the prompt off. No disables future prompts and, if
 * email is available, animates over to a page that offers to send an email. Each button ignores
 * clicks while the modifiers animate, and every opening starts on the rate page.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

public class UIFormRateMyApp : UIForm
{
	// Rate
	[SerializeField][Header("Rate")]
	private GameObject contentRateObj = null;

	[SerializeField]
	private UIButtonBehaviour buttonRateYes = null;

	[SerializeField]
	private UIButtonBehaviour buttonRateNo = null;

	[SerializeField]
	private UIButtonBehaviour buttonRateAskLater = null;

	// Email
	[SerializeField][Header("Why")]
	private GameObject contentWhyObj = null;

	[SerializeField]
	private UIButtonBehaviour buttonWhyEmail = null;

	[SerializeField]
	private UIButton buttonWhyClose = null;

	[SerializeField]
	private UIModifier buttonWhyAnimation = null;

	// Animation
	[SerializeField][Header("Animation")]
	UIModifier[] modifiers = new UIModifier[0];

	// Texts
	[SerializeField][Header("Texts - Review")][PALocalization]
	string reviewTitleKey = string.Empty;

	[SerializeField]
	string reviewDefaultTitle = string.Empty;

	[SerializeField][PALocalization]
	string reviewMessageKey = string.Empty;

	[SerializeField]
	string reviewDefaultMessage = string.Empty;

	[SerializeField][Header("Texts - Email")]
	string emailToAddress = string.Empty;

	[SerializeField][PALocalization]
	string emailSubjectKey = string.Empty;

	[SerializeField]
	string emailDefaultSubject = string.Empty;

	[SerializeField][PALocalization]
	string emailTextKey = string.Empty;

	[SerializeField]
	string emailDefaultText = string.Empty;

	protected override void Awake()
	{
		base.Awake();

		// Review
		buttonRateYes.onClicked += OnButtonRateYesClicked;
		buttonRateNo.onClicked += OnButtonRateNoClicked;
		buttonRateAskLater.onClicked += OnButtonRateAskLaterClicked;

		// Why
		buttonWhyEmail.onClicked += OnButtonWhyEmailClicked;
		buttonWhyClose.onClicked += OnButtonWhyClosedClicked;
	}

	public void SetupEvent()
	{
		var mapRoot = FindObjectOfType<MapRoot>();
		mapRoot.Animator.onUnlockedLevelCompleted += OnUnlockedLevelCompleted;
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();

		var mapRoot = FindObjectOfType<MapRoot>();
		if(mapRoot != null && mapRoot.Animator != null)
		{
			mapRoot.Animator.onUnlockedLevelCompleted -= OnUnlockedLevelCompleted;
		}
	}

	/// <summary>
	/// Closing is refused while the modifiers animate and otherwise counts as ask later.
	/// </summary>
	public override void Close()
	{
		// Already closing or animating using modifiers?
		if(IsModifiersAnimating())
		{
			return;
		}
		EtceteraHelper.AskLater();

		base.Close();
	}

	void OnUnlockedLevelCompleted()
	{
		// Ask for review not supported?
		if(!DataStorage.Configuration.UseRateMyApp ||
		   !EtceteraHelper.AskForReviewAllowed)
		{
			return;
		}

		var last = DataStorage.Worlds.GetLastUnlocked();

		// Progress check: with RateMyAppAfterWorldId 2 and RateMyAppAfterLevelId 5, world 1 or
		// world 2 level 3 returns early, while world 2 level 5 or any level of world 3 passes.
		int worldId = DataStorage.Configuration.RateMyAppAfterWorldId;
		int levelId = DataStorage.Configuration.RateMyAppAfterLevelId;

		if(last == null || last.WorldId < worldId)
		{
			return;
		}

		if(last.WorldId == worldId && last.Id < levelId)
		{
			return;
		}

		// Wait!
		var diff = DateTime.UtcNow - EtceteraHelper.AskForReviewLastTime;
		// The prompt also waits until RateMyAppAskTimeInMinutes have passed since the last ask.
		double minutes = diff.TotalMinutes;
		if(minutes < DataStorage.Configuration.RateMyAppAskTimeInMinutes)
		{
			return;
		}

		// Open form
		SetVisibility(true);
	}

	void OnButtonRateYesClicked(params object[] objs)
	{
		if(IsModifiersAnimating())
		{
			return;
		}

		string title;
		string message;

		// Localized texts fall back to the inspector defaults when the key is missing.
		if(!Localization.TryGet(reviewTitleKey, out title))
		{
			title = reviewDefaultTitle;
		}

		if(!Localization.TryGet(reviewMessageKey, out message))
		{
			message = reviewDefaultMessage;
		}

		// The response handler only unsubscribes itself, so it stays registered until one response
		// arrives.
		EtceteraHelper.onAskForReviewRespond += OnAskForReviewRespond;
		EtceteraHelper.ShowRateMyApp(title, message);

		// Close
		SetVisibility(false);
	}

	void OnButtonRateNoClicked(params object[] objs)
	{
		if(IsModifiersAnimating())
		{
			return;
		}

		EtceteraHelper.DisableRateMyApp();

		if(EtceteraHelper.IsEmailAvailable())
		{
			// Stopping first keeps two page changes from overlapping.
			StopAllCoroutines();
			StartCoroutine(DoSubpageChange());
		}
		else
		{
			// Close
			SetVisibility(false);
		}
	}

	void OnButtonRateAskLaterClicked(params object[] objs)
	{
		if(IsModifiersAnimating())
		{
			return;
		}

		EtceteraHelper.AskLater();

		// Close
		SetVisibility(false);
	}

	void OnButtonWhyEmailClicked(params object[] objs)
	{
		if(IsModifiersAnimating())
		{
			return;
		}

		// Texts
		string subject;
		string text;

		if(!Localization.TryGet(emailSubjectKey, out subject))
		{
			subject = emailDefaultSubject;
		}

		if(!Localization.TryGet(emailTextKey, out text))
		{
			text = emailDefaultText;
		}

		// Send email
		EtceteraHelper.SendEmail(emailToAddress, subject, text);

		// Close
		SetVisibility(false);
	}

	void OnButtonWhyClosedClicked(params object[] objs)
	{
		// The close button also waits for its own pop-in animation to finish.
		if(IsModifiersAnimating() || buttonWhyAnimation.IsAnimating)
		{
			return;
		}

		// Close
		SetVisibility(false);
	}

	/// <summary>
	/// Plays the modifiers out, waits, swaps the rate page for the why page, waits one frame, then
	/// plays them back in and waits again. Only after that is the close button shown and animated,
	/// so clicks on it are blocked until the sequence ends.
	/// </summary>
	IEnumerator DoSubpageChange()
	{
		// Play out animation
		for(int i = 0; i < modifiers.Length; i++)
		{
			modifiers[i].Go(true);
		}

		while(IsModifiersAnimating())
		{
			yield return null;
		}

		// Hide rate content and show email content
		contentRateObj.gameObject.SetActive(false);
		contentWhyObj.gameObject.SetActive(true);

		yield return null;

		// Play in animation
		for(int i = 0; i < modifiers.Length; i++)
		{
			modifiers[i].Go(false);
		}

		while(IsModifiersAnimating())
		{
			yield return null;
		}

		// Finish (re-)activating
		buttonWhyClose.gameObject.SetActive(true);
		buttonWhyAnimation.Go(false);
	}

	/// <summary>
	/// True while any modifier animates; false for an empty array.
	/// </summary>
	bool IsModifiersAnimating()
	{
		for(int i = 0; i < modifiers.Length; i++)
		{
			if(modifiers[i].IsAnimating)
			{
				return true;
			}
		}

		return false;
	}

	void OnAskForReviewRespond(EtceteraHelper.EReviewRespons respons)
	{
		EtceteraHelper.onAskForReviewRespond -= OnAskForReviewRespond;
	}

	public override void SetVisibility(bool visible, bool immediately = false)
	{
		base.SetVisibility(visible, immediately);

		// Each opening resets to the rate page, with the why close button hidden and its animation
		// reset.
		if(visible)
		{
			// Activate initial
			contentRateObj.gameObject.SetActive(true);
			contentWhyObj.gameObject.SetActive(false);
			buttonWhyClose.gameObject.SetActive(false);
			buttonWhyAnimation.Reset(false);
		}
	}
}
