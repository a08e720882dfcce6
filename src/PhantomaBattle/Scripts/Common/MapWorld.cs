/*
 * One world region of the map. Setup prepares the child islands and may start particles; DoUpdate
 * records visibility against the given bounds and updates islands only while visible.
 */
using UnityEngine;

public class MapWorld : MapCameraElement {

	[SerializeField, Header("Ocean")]
	private Color _oceanColor = Color.white;
	[SerializeField, Header("Identifier")]
	private int _worldId;
	[SerializeField, Header("Boat")]
	private MapBoat _boat;
	[SerializeField, Header("Padding")]
	private RectOffset boundsPadding = new RectOffset();
	[SerializeField, Header("Particles")]
	private GameObject particlesParent;

	private MapIsland[] islands = new MapIsland[0];

	public int WorldId {
		get { return _worldId; }
	}

	public MapBoat Boat {
		get { return _boat; }
	}

	public Color OceanColor {
		get { return _oceanColor; }
	}
	
	public bool IsVisible { get; private set; }

	public override void Setup() {
		islands = GetComponentsInChildren<MapIsland>();
		for(int i = 0; i < islands.Length; i++) {
			islands[i].Setup();
		}

		Data.LevelInfo li = DataStorage.Worlds.GetLastUnlocked();
		// Particles play only when this world is at most one past the last unlocked level's world:
		// with last world 1, worlds 0 through 2 play.
		if(li.WorldId + 1 < _worldId || particlesParent == null) {
			return;
		}

		ParticleSystem[] particles = particlesParent.GetComponentsInChildren<ParticleSystem>();
		for(int i = 0; i < particles.Length; i++) {
			particles[i].Play();
		}
	}

	public override void DoUpdate(Bounds bounds, float dt) {
		base.DoUpdate(bounds, dt);

		IsVisible = HasCollision(bounds);

		if(!IsVisible) {
			return;
		}

		for(int i = 0; i < islands.Length; i++) {
			islands[i].DoUpdate(bounds, dt);
		}
	}

	/// <summary>
	/// Fraction of the bounds' height that the world's vertical span covers. With bounds y 0..10,
	/// YMin 4 and YMax 20, the result is (10-4)/10 = 0.6.
	/// </summary>
	public float GetCameraPercentage(Bounds bounds) {
		if(!HasCollision(bounds)) {
			return 0f;
		}

		float boundsHeight = bounds.size.y;
		float cameraY = Mathf.Max(bounds.min.y, YMin);
		float cameraMax = Mathf.Min(bounds.max.y, YMax);
		cameraY -= bounds.min.y;
		cameraMax -= bounds.min.y;
		return (cameraMax - cameraY) / boundsHeight;
	}

}
