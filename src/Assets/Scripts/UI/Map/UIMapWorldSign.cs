/*
 * Shows the title of the world currently in view on the map. When the viewed world changes, it
 * hides the sign, swaps the text and shows it again, and it also refreshes the text when the
 * language changes. Setup must run before Update, which reads root directly.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class UIMapWorldSign : MonoBehaviour
{
	[SerializeField]
	[Header("Offset")]
	private float yMapOffset;
	[SerializeField]
	[Header("Animation")]
	private UITranslateModifier modifier;
	[SerializeField]
	[Header("Text")]
	private Text label;

	private MapRoot root;
	private MapWorld current;

	private void Awake()
	{
		// Paired with the removal in OnDestroy so the callback does not outlive this object.
		Localization.AddListener(OnLanguageUpdated);
	}

	private void OnDestroy()
	{
		Localization.RemoveListener(OnLanguageUpdated);
	}

	#region Setup

	public void Setup(MapRoot root)
	{
		this.root = root;

		current = root.GetViewableWorld(yMapOffset);

		var world = DataStorage.Worlds.Get(current.WorldId);

		label.text = world.Title;
	}

	#endregion Setup

	private void Update()
	{
		// Paused while the map camera is disabled. A world change during that time is picked up on
		// the next enabled frame.
		if (!root.MapCamera.enabled)
		{ return; }

		var world = root.GetViewableWorld(yMapOffset);

		if (current.WorldId != world.WorldId)
		{
			current = world;
			var dataWorld = DataStorage.Worlds.Get(current.WorldId);
			if (dataWorld != null)
			{
				// Cancels any pending change so only the latest world's title is shown.
				StopAllCoroutines();
				StartCoroutine(DoChange(dataWorld.Id, dataWorld.Title));
			}
		}
	}

	public void Show()
	{
		modifier.Go(false, false);
	}

	public void Hide(bool isImmediate = false)
	{
		modifier.Go(true, isImmediate);

		// An immediate hide also cancels a pending DoChange, which would otherwise show the sign
		// again.
		if (isImmediate)
		{ StopAllCoroutines(); }
	}

	/// <summary>
	/// Waits until the hide animation finishes before swapping the text, so the change is not
	/// visible.
	/// </summary>
	IEnumerator DoChange(int worldId, string nameTo)
	{
		Hide(false);

		while (modifier.IsAnimating)
		{ yield return null; }

		label.text = nameTo;
		Show();
	}

	void OnLanguageUpdated()
	{
		// current is null until Setup runs.
		if (current != null)
		{
			var dataWorld = DataStorage.Worlds.Get(current.WorldId);
			label.text = dataWorld.Title;
		}
	}
}
