/*
 * Map spot tied to a world index; it counts as usable only when that world exists and is unlocked.
 */
using UnityEngine;

public class MapChestPosition : MonoBehaviour {
	[SerializeField]
	private int _world;

	public int World {
		get { return _world; }
	}

	public bool IsUsable() {
		Data.World world = DataStorage.Worlds.Get(_world);
		return (world != null && world.IsUnlocked);
	}
}
