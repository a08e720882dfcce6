/*
 * Follows the world in view the same way the map sign does, and moves a set of ground pieces to
 * match that world's layout index, snapping on Setup and animating on each later change.
 */
using UnityEngine;

/// <summary>
/// This class manages ground image on shop screen.
/// </summary>
public class UIShopGround : MonoBehaviour
{
	[SerializeField]
	[Header("Offset")]
	private float yMapOffset;

	private MapRoot root;
	private MapWorld current;

	[SerializeField]
	[Header("World layout")]
	private int[] worldLayouts = new int[0];
	[SerializeField]
	[Header("Animation")]
	private UITranslateModifier[] worlds = new UITranslateModifier[0];

	#region Setup

	public void Setup(MapRoot root)
	{
		this.root = root;

		current = root.GetViewableWorld(yMapOffset);

		Animate(current.WorldId, true);
	}

	#endregion Setup

	private void Update()
	{
		if (!root.MapCamera.enabled)
		{ return; }

		var world = root.GetViewableWorld(yMapOffset);

		if (current.WorldId != world.WorldId)
		{
			current = world;
			Animate(current.WorldId, false);
		}
	}

	/// <summary>
	/// The layout index comes from worldLayouts, or 0 when the world id is out of range. Modifier i
	/// receives Go(id &gt; i) when animated but Reset(id &lt;= i) when immediate, so the flag is
	/// inverted between the two calls. For example, id 2 with four modifiers gives Go true for 0
	/// and 1 and false for 2 and 3.
	/// </summary>
	void Animate(int worldId, bool immediate)
	{
		// Find layout
		int id = worldId < worldLayouts.Length ? worldLayouts[worldId] : 0;
		// Animate modifiers
		for (int i = 0; i < worlds.Length; i++)
		{
			var modifier = worlds[i];
			if (immediate)
			{
				modifier.Reset(id <= i);
			}
			else
			{
				modifier.Go(id > i, false);
			}
		}
	}
}
