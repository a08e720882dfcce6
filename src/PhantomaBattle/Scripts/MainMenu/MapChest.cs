/*
 * Map treasure chest. Each frame it ticks its animation and hide modifiers and sets its sound
 * volume from the vertical distance to the map camera. Hide plays particles and starts the hide
 * modifier; when that completes the object deactivates. Show resets the hide modifier and
 * reactivates the object.
 */
using UnityEngine;
using UnityEngine.Serialization;

public class MapChest : InteractiveMapElement {

	[SerializeField, Header("Hide")]
	private MapModifier hideModifier;
	[SerializeField, Header("Particles")]
	private ParticleSystem ps;

	[SerializeField, Header("Animation"), FormerlySerializedAs("closedModifiers")]
	private MapModifier[] modifiers = new MapModifier[0];

	[SerializeField, Header("Audio controller")]
	private AudioController audioController;
	[SerializeField, Header("Camera")]
	private Camera mapCamera;
	[SerializeField]
	private float audioDistanceVolume = 5f;
	[SerializeField]
	private float audioFadeDistance = 3f;

	// Use this for initialization
	private void Awake() {
		
		// Deactivation on hide completion depends on this subscription.
		hideModifier.onCompleted += OnHideCompleted;
	}

	private void Update() {
		for(int i = 0; i < modifiers.Length; i++) {
			modifiers[i].DoUpdate(Time.deltaTime);
		}

		hideModifier.DoUpdate(Time.deltaTime);

		if(audioController != null && mapCamera != null) {
			float distance = Mathf.Abs(transform.position.y - mapCamera.transform.position.y);

			float volume = 1f;
			if(distance > audioDistanceVolume) {
				// Full volume up to audioDistanceVolume, then a linear fade over
				// audioFadeDistance: with 5 and 3, distance 6.5 gives 1 - 1.5/3 = 0.5, and from 8
				// on it is silent.
				volume = Mathf.Clamp01(1 - ((distance - audioDistanceVolume) / audioFadeDistance));
			}

			audioController.SetGlobalVolume(MonoCreateSingleton<AudioPlayer>.Instance.SfxVolume * volume);
		}
	}

	public void Show() {
		Reset();

		gameObject.SetActive(true);

		if(audioController != null) {
			audioController.Play(EAudioClip.MAP_CHEST_SHOW_01);
		}
	}

	public void Hide() {
		ps.Play();
		hideModifier.Go();
	}

	private void OnHideCompleted(MapModifier modifier) {
		gameObject.SetActive(false);
	}

	public void Reset() {
		hideModifier.Reset();
	}
}
