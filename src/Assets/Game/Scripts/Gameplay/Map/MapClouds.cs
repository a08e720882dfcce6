/*
 * Runs the camera image through the assigned material each frame, and keeps itself off on devices
 * without image effect support.
 */
using UnityEngine;

public class MapClouds : MonoBehaviour
{
	public Material material;

	private void Awake()
	{
		if (!SystemInfo.supportsImageEffects)
		{
			SetEnabled(enable: false);
		}
	}

	private void OnRenderImage(RenderTexture source, RenderTexture destination)
	{
		Graphics.Blit(source, destination, material);
	}

	public void SetEnabled(bool enable)
	{
		base.enabled = (enable && SystemInfo.supportsImageEffects);
	}
}
