/*
 * Plays one clip at a time through an AudioSource that is found or added on first use. Its volume
 * is the base volume times a fade factor, and Update lowers that factor linearly once Fade is
 * called.
 */
using UnityEngine;

// Plays EAudioClip values through an AudioSource at the sfx volume (or a volume set with SetGlobalVolume), with fading.
public class AudioController : MonoBehaviour
{
    #region Variables
    [SerializeField]
    private AudioSource _source;

    [SerializeField]
    private EAudioClip _clip = EAudioClip.None;

    public bool loop;

    private bool hasGlobalVolume;
    private float globalVolume = 1f;
    /// <summary>
    /// Fade factor from 0 to 1. Only Play sets it back to 1, so after a finished fade it stays at
    /// 0.
    /// </summary>
    private float fade = 1f;
    private float fadeDuration;
    private bool stopOnFadeFinish;
    #endregion

    #region Properties
    public bool IsPlaying { get { return Source.isPlaying; } }

    private AudioSource Source
    {
        get
        {
            if (_source == null)
            {
                _source = GetComponent<AudioSource>();
                if (_source == null)
                    _source = gameObject.AddComponent<AudioSource>();
            }
            return _source;
        }
    }

    private float Volume
    {
        // The sfx volume from Prefs is read on each call, so a change to it reaches a playing clip
        // only at the next Play, SetGlobalVolume or fading frame.
        get { return (hasGlobalVolume ? globalVolume : AudioPlayer.Instance.SfxVolume) * fade; }
    }
    #endregion

    #region Methods
    public void Play()
    {
        Play(_clip);
    }

    public void Play(EAudioClip clip)
    {
        AudioClip audioClip = AudioPlayer.Instance.GetClip(clip);
        // An unknown or None clip leaves whatever is playing untouched.
        if (audioClip == null)
            return;

        // Starting a clip cancels any running fade and restores full volume.
        fade = 1f;
        fadeDuration = 0f;

        AudioSource source = Source;
        source.clip = audioClip;
        source.loop = loop;
        source.volume = Volume;
        source.Play();
    }

    public void Stop()
    {
        fadeDuration = 0f;
        // Stop ends a running fade but keeps the fade factor where it was.
        Source.Stop();
    }

    public void SetGlobalVolume(float volume)
    {
        hasGlobalVolume = true;
        globalVolume = volume;
        Source.volume = Volume;
    }

    public void Fade(float duration, bool stopOnFinish)
    {
        fadeDuration = duration;
        stopOnFadeFinish = stopOnFinish;
    }

    private void Update()
    {
        if (fadeDuration <= 0f)
            return;

        // The fade is linear: with a 2 s duration, 1 s of frames takes fade from 1 to 0.5. A new
        // Fade call goes on from the current factor.
        fade -= Time.deltaTime / fadeDuration;
        if (fade <= 0f)
        {
            fade = 0f;
            fadeDuration = 0f;
            if (stopOnFadeFinish)
                Source.Stop();
        }
        Source.volume = Volume;
    }
    #endregion
}
