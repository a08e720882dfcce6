/*
 * Keeps the map's ambience sound matched to the world the map camera shows. While the camera is
 * enabled, each frame it asks MapRoot for the viewable world and restarts ambience when that world
 * changes or playback has stopped; otherwise it stops ambience.
 */
using UnityEngine;

public class MapAmbience : MonoBehaviour
{
	private MapRoot root;

	private MapWorld current;

	private UIAudioController controller;

	[Header("Ambience")]
	[SerializeField]
	private EAudioClip[] clips = new EAudioClip[0];

	[Header("Map settings")]
	[SerializeField]
	private float yMapOffset = -3f;

	private void Start()
	{
		controller = UnityEngine.Object.FindObjectOfType<UIAudioController>();
		root = GetComponent<MapRoot>();
		if (controller == null)
		{
			// Turning the component off keeps Update from using a missing controller.
			base.enabled = false;
		}
	}

	private void Update()
	{
		if (root.MapCamera.IsCameraEnabled)
		{
			MapWorld viewableWorld = root.GetViewableWorld(yMapOffset);
			if (current == null || current.WorldId != viewableWorld.WorldId || !controller.IsAmbiencePlaying())
			{
				current = viewableWorld;
				Play();
			}
		}
		else if (controller.IsAmbiencePlaying())
		{
			Stop();
		}
	}

	public void Play()
	{
		// The world id indexes the clip array. With three clips, world 3 gets None.
		EAudioClip clip = (current.WorldId >= clips.Length) ? EAudioClip.None : clips[current.WorldId];
		controller.PlayAmbience(clip);
	}

	public void Stop()
	{
		controller.StopAmbience();
	}
}
