/*
 * Confirmation dialog with a settable label and an extra No button wired to the same handler as
 * close; yes runs the base callbacks and then quits the application.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIFormQuitConfirmation : UIFormConfirmation
{
	// Text
	[SerializeField][Header("Text")]
	Text label = null;

	// Button
	[SerializeField][Header("Button")]
	UIButtonBehaviour buttonNo = null;

	protected override void Awake()
	{
		base.Awake();

		buttonNo.onClicked += OnButtonNoClicked;
	}

	public void SetText(string text)
	{
		this.label.text = text;
	}

	protected override void OnButtonYesClicked(params object[] objs)
	{
		base.OnButtonYesClicked(objs);

		Application.Quit();
	}

	protected override void OnButtonNoClicked(params object[] objs)
	{
		base.OnButtonNoClicked(objs);

		SetVisibility(false);
	}
}
