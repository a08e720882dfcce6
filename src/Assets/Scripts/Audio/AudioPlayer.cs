/*
 * Reads and writes the two volumes through Prefs, and loads clips from Resources by enum name,
 * keeping each result in a dictionary.
 */
using System.Collections.Generic;
using UnityEngine;

// Music and sfx volumes (kept in Prefs) and the AudioClip of each EAudioClip.
public class AudioPlayer : MonoCreateSingleton<AudioPlayer>
{
    #region Variables
    private const string CLIP_PATH = "Audio/";

    private Dictionary<EAudioClip, AudioClip> clips = new Dictionary<EAudioClip, AudioClip>();
    #endregion

    #region Properties
    public float MusicVolume { get { return Prefs.GetVolume(EAudioType.Music); } }
    public float SfxVolume { get { return Prefs.GetVolume(EAudioType.SFX); } }
    #endregion

    #region Methods
    public void SetMusicVolume(float v)
    {
        Prefs.SetVolume(EAudioType.Music, v);
    }

    public void SetSfxVolume(float v)
    {
        Prefs.SetVolume(EAudioType.SFX, v);
    }

    public AudioClip GetClip(EAudioClip clip)
    {
        // None never reaches Resources.
        if (clip == EAudioClip.None)
            return null;

        AudioClip audioClip;
        if (!clips.TryGetValue(clip, out audioClip))
        {
            // The path is "Audio/" plus the enum member's name. A missing resource yields null,
            // which is cached as well, so it is never loaded again.
            audioClip = Resources.Load<AudioClip>(CLIP_PATH + clip);
            clips.Add(clip, audioClip);
        }
        return audioClip;
    }
    #endregion
}
