/*
 * Yes/close confirmation dialog: Set stores a callback, with or without a parameter object, and
 * opens the form. Either button calls every stored callback, with true for yes or false for close,
 * then clears the callbacks and closes the form.
 */
using UnityEngine;

public class UIFormConfirmation : UIForm
{
	public delegate void OnConfirmationEvent(bool success);
	public delegate void OnConfirmationParamEvent(bool success, object obj);

	// Buttons
	[SerializeField][Header("Buttons")]
	UIButtonBehaviour buttonYes = null;

	[SerializeField]
	UIButton buttonClose = null;

	/// <summary>
	/// The two Set overloads fill separate fields, so if each was used before a click, both
	/// callbacks are called on that click.
	/// </summary>
	OnConfirmationEvent confirmationEvent;
	OnConfirmationParamEvent confirmationParamEvent;
	object paramObj;

	protected override void Awake()
	{
		base.Awake();

		buttonYes.onClicked += OnButtonYesClicked;
		buttonClose.onClicked += OnButtonNoClicked;
	}

	public void Set(OnConfirmationEvent confirmationEvent)
	{
		this.confirmationEvent = confirmationEvent;

		// Open form
		SetVisibility(true);
	}

	public void Set(OnConfirmationParamEvent confirmationParamEvent, object paramObj)
	{
		this.confirmationParamEvent = confirmationParamEvent;
		this.paramObj = paramObj;

		// Open form
		SetVisibility(true);
	}

	/// <summary>
	/// Callbacks run before the fields are cleared, so each stored callback runs at most once per
	/// Set.
	/// </summary>
	protected virtual void OnButtonYesClicked(params object[] objs)
	{
		if(confirmationEvent != null)
		{
			confirmationEvent(true);
		}

		if(confirmationParamEvent != null)
		{
			confirmationParamEvent(true, paramObj);
		}

		// Reset
		confirmationEvent = null;
		confirmationParamEvent = null;
		paramObj = null;

		// Close
		SetVisibility(false);
	}

	protected virtual void OnButtonNoClicked(params object[] objs)
	{
		if(confirmationEvent != null)
		{
			confirmationEvent(false);
		}

		if(confirmationParamEvent != null)
		{
			confirmationParamEvent(false, paramObj);
		}

		// Reset
		confirmationEvent = null;
		confirmationParamEvent = null;
		paramObj = null;

		// Close
		SetVisibility(false);
	}
}
