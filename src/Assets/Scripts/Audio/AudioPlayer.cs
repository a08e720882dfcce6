using System.Collections.Generic;
using UnityEngine;

// Music and sfx volumes (kept in Prefs) and the AudioClip of each EAudioClip.
public class AudioPlayer : MonoCreateSingleton<AudioPlayer>
{
    #region Variables
    private const string CLIP_PATH = "Audio/";

    [SerializeField]
    private float _musicVolume = 1f;

    [SerializeField]
    private float _sfxVolume = 1f;

    private Dictionary<EAudioClip, AudioClip> clips = new Dictionary<EAudioClip, AudioClip>();
    #endregion

    #region Properties
    public float MusicVolume { get { return _musicVolume; } }
    public float SfxVolume { get { return _sfxVolume; } }
    #endregion

    #region Methods
    protected override void Awake()
    {
        base.Awake();

        _musicVolume = Prefs.GetVolume(EAudioType.Music);
        _sfxVolume = Prefs.GetVolume(EAudioType.SFX);
    }

    public void SetMusicVolume(float v)
    {
        _musicVolume = v;
        Prefs.SetVolume(EAudioType.Music, v);
    }

    public void SetSfxVolume(float v)
    {
        _sfxVolume = v;
        Prefs.SetVolume(EAudioType.SFX, v);
    }

    public AudioClip GetClip(EAudioClip clip)
    {
        if (clip == EAudioClip.None)
            return null;

        AudioClip audioClip;
        if (!clips.TryGetValue(clip, out audioClip))
        {
            audioClip = Resources.Load<AudioClip>(CLIP_PATH + clip);
            clips.Add(clip, audioClip);
        }
        return audioClip;
    }
    #endregion
}
