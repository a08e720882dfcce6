/*
 * Fires one sound once its own timer, advanced by DoUpdate, reaches delay; Reset rewinds the
 * timer.
 */
using System;
using UnityEngine;

[Serializable]
public class CutsceneAudioClip
{
	[Header("Clip")]
	[SerializeField]
	private EAudioClip _soundClip;

	[SerializeField]
	public float delay;

	private float time;

	public EAudioClip SoundClip => _soundClip;

	public bool DoUpdate(float dt)
	{
		time += dt;
		return time >= delay;
	}

	public void Reset()
	{
		time = 0f;
	}
}
