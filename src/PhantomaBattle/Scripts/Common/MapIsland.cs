/*
 * Sets up every child MapElement, then ticks them each frame only while the island overlaps the
 * bounds its parent passes in.
 */
using UnityEngine;

public class MapIsland : MapCameraElement {
	private MapElement[] elements = new MapElement[0];

	public override void Setup() {
		base.Setup();
		elements = GetComponentsInChildren<MapElement>();
		for(int i = 0; i < elements.Length; i++) {
			elements[i].Setup();
		}
	}

	public override void DoUpdate(Bounds bounds, float deltaTime) {
		base.DoUpdate(bounds, deltaTime);

		if(!HasCollision(bounds)) {
			return;
		}

		for(int i = 0; i < elements.Length; i++) {
			elements[i].DoUpdate(deltaTime);
		}
	}
}
