/*
 * A cutscene control that spawns an asset, attaches it to a bone of one player's skeleton, then
 * plays a list of clips on it in order. Enable loads and instantiates the asset, sets its sorting
 * and attaches a follower. DoUpdate waits for startTime, runs each clip for its duration, then
 * deactivates the object endDelay after the last one. Stop unloads and destroys the object and
 * rewinds all counters so the sequence can run again.
 */
using UnityEngine;
using Spine;

// Cutscene clip that instantiates an asset and follows a player's skeleton bone.
public class CCBoneFollower : CutsceneControls {

	[System.Serializable]
	public class Clip {

		[Header("Animation")]
		[SerializeField] private string _clipName = string.Empty;
		[SerializeField] private float _duration = 1f;

		private bool isStarted;
		private float time;


		public string ClipName { get { return _clipName; } }
		public float Duration { get { return _duration; } }

		/// <summary>
		/// True from Start until the accumulated time reaches the duration.
		/// </summary>
		public bool IsPlaying {
			get {
				return (isStarted && time < _duration);
			}
		}

		public void Start(AnimationController animationController) {

			animationController.Play(_clipName);

			time = 0f;
			isStarted = true;
		}

		/// <summary>
		/// Example: a duration of 1 with steps of 0.4 reports true at 0.4 and 0.8 and false at 1.2;
		/// a zero duration ends on its first update.
		/// </summary>
		public bool DoUpdate(AnimationController animationController, float dt) {

			time += dt;
			return IsPlaying;
		}

		public void Reset() {

			isStarted = false;
			time = 0f;
		}
	}


	[SerializeField][Header("Player id")] private int playerId;
	[SerializeField][Header("Asset id")][PAAsset] private int assetId;

	[Header("Follow")]
	[SpineBone][SerializeField] private string boneName = string.Empty;

	[Header("Sorting")]
	[SerializeField] private string sortingLayerName = string.Empty;
	[SerializeField] private int orderInLayer;

	[SerializeField] private Clip[] clips = new Clip[0];
	[Header("Clips")]
	[SerializeField] private float startTime;
	[SerializeField] private float endDelay;

	[SerializeField] private bool followRotation;
	[SerializeField] private float customRotation;
	[SerializeField] private bool flippedRotation;

	private AnimationController controller;
	private CBoneFollower follower;

	private UnitController unitController;

	/// <summary>
	/// Index of the clip now playing; it equals clips.Length once all clips are done.
	/// </summary>
	private int currentIndex;

	private float progress;
	private float timeSinceEnd;

	private Object loadedObject;
	private GameObject instantiatedObject;


	public bool IsPlaying {
		get {
			return (currentIndex < clips.Length);
		}
	}

	public override void Enable() {

		base.Enable();

		unitController = MonoSingleton<Game>.Instance.GetPlayer(playerId);

		Data.Asset assetData = DataStorage.Assets.Get(assetId);
		loadedObject = AssetLoader.Get(assetData);

		instantiatedObject = GameObject.Instantiate(loadedObject as GameObject);
		controller = instantiatedObject.GetComponent<AnimationController>();

		MeshRenderer renderer = controller.GetComponent<MeshRenderer>();
		renderer.sortingLayerName = sortingLayerName;
		renderer.sortingOrder = orderInLayer;

		follower = instantiatedObject.AddComponent<CBoneFollower>();
		follower.followBoneRotation = followRotation;
		follower.flippedRotation = flippedRotation;

		follower.skeletonRenderer = unitController.GetComponentInChildren<SkeletonRenderer>();
		follower.boneName = boneName;
		follower.Reset();

		// Without bone rotation, the object keeps a fixed rotation of customRotation degrees about
		// Z.
		if (!followRotation) {
			instantiatedObject.transform.rotation = Quaternion.AngleAxis(customRotation, Vector3.forward);
		}
	}

	public override void DoUpdate(float dt) {

		progress += dt;

		// With an empty clip array the end delay starts counting at once, regardless of startTime.
		if (progress < startTime || currentIndex >= clips.Length) {

			if (currentIndex >= clips.Length) {

				timeSinceEnd += dt;

				if (timeSinceEnd >= endDelay) {
					follower.gameObject.SetActive(false);
				}
			}

			return;
		}

		Clip currentClip = clips[currentIndex];

		if (!currentClip.IsPlaying) {
			currentClip.Start(controller);
		}

		// The next clip starts on the following update, not this one.
		if (!currentClip.DoUpdate(controller, dt)) {
			currentIndex++;
		}
	}

	public override void Stop() {

		base.Stop();

		AssetLoader.Unload(loadedObject);
		GameObject.Destroy(instantiatedObject);

		loadedObject = null;
		instantiatedObject = null;

		unitController = null;
		controller = null;
		follower = null;

		currentIndex = 0;
		progress = 0f;
		timeSinceEnd = 0f;

		// Clip timers are rewound too, so a later Enable replays from the first clip.
		for (int i = 0; i < clips.Length; ++i) {
			clips[i].Reset();
		}
	}
}
