/*
 * Fills a world card with point and star totals, routes the world id to its button, and sets the
 * lock from the world's unlocked state.
 */
using UnityEngine;
using UnityEngine.UI;

public class UILockableWorld : UILockable
{
	[Header("Information")]
	[SerializeField]
	private Text pointText;
	[SerializeField]
	private Text starsText;
	[Header("Button")]
	[SerializeField]
	private UIButton _button;
	public UIButton Button { get { return _button; } }

	public override void Set(params int[] ids)
	{
		base.Set(ids);

		// Only a single id is handled. Stars read as earned over Count × MaxStars, for example "/
		// 60" for 20 levels with 3 stars each.
		if (ids.Length != 1)
		{ return; }

		_button.SetParameters(ids[0]);

		var w = DataStorage.Worlds.Get(ids[0]);
		var maxStars = DataStorage.Configuration.MaxStars;

		pointText.text = w.GetPoints().ToString("#,##0");
		starsText.text = w.GetStars() + " / " + (w.Count * maxStars);

		SetLock(!w.IsUnlocked);
	}
}
