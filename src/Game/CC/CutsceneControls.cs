/*
 * Base for the parts a Cutscene drives; subclasses override Enable, DoUpdate and Stop, and raise
 * sounds through PlayAudio.
 */
using System;
using UnityEngine;

public class CutsceneControls : MonoBehaviour
{
	public Action<EAudioClip> onSoundPlayed;

	public virtual void Enable()
	{
		base.gameObject.SetActive(value: true);
	}

	public virtual void DoUpdate(float dt)
	{
	}

	public virtual void Stop()
	{
	}

	protected void PlayAudio(EAudioClip clip)
	{
		if (onSoundPlayed != null)
		{
			onSoundPlayed(clip);
		}
	}
}
