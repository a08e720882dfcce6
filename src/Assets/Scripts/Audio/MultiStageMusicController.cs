/*
 * Music plays on MusicSource (intro and loop) and end clips on EndSource; each source is added to
 * the object on first use when not assigned. PlayFromIntro starts the intro unlooped, and Update
 * switches to the loop once it stops; a missing intro clip goes straight to the loop. FadeOut
 * lowers the music volume linearly over _fadeDuration and then stops it. Each successful Play
 * resets the fade, so starting a clip cancels a fade in progress.
 */
using UnityEngine;

// Music in stages: an intro that runs into a loop, a fade out, and an end sound (win/lose sting).
public class MultiStageMusicController : MonoBehaviour
{
    #region Variables
    [SerializeField]
    private AudioSource _musicSource;

    [SerializeField]
    private AudioSource _endSource;

    [SerializeField]
    private EAudioClip _introClip = EAudioClip.None;

    [SerializeField]
    private EAudioClip _loopClip = EAudioClip.None;

    [SerializeField]
    private EAudioClip _endClip = EAudioClip.None;

    [SerializeField]
    private float _fadeDuration = 1f;

    private bool isIntro;
    /// <summary>
    /// Multiplier from 1 down to 0 on the music volume; Update reapplies MusicVolume times fade
    /// every frame while the music plays.
    /// </summary>
    private float fade = 1f;
    private bool isFading;
    #endregion

    #region Properties
    private AudioSource MusicSource { get { if (_musicSource == null) _musicSource = gameObject.AddComponent<AudioSource>(); return _musicSource; } }
    private AudioSource EndSource { get { if (_endSource == null) _endSource = gameObject.AddComponent<AudioSource>(); return _endSource; } }
    #endregion

    #region Methods
    public void PlayFromIntro()
    {
        // Play returns false when the clip can't be resolved, and then nothing has changed.
        if (!Play(MusicSource, _introClip, false))
        {
            PlayFromLoop();
            return;
        }
        isIntro = true;
    }

    public void PlayFromLoop()
    {
        isIntro = false;
        Play(MusicSource, _loopClip, true);
    }

    public void Play(EAudioClip clip)
    {
        _loopClip = clip;
        PlayFromLoop();
    }

    public void FadeOut()
    {
        isFading = true;
    }

    public void PlayEndSound(bool stopMusic)
    {
        if (stopMusic)
        {
            isIntro = false;
            MusicSource.Stop();
        }
        Play(EndSource, _endClip, false);
    }

    private bool Play(AudioSource source, EAudioClip clip, bool loop)
    {
        AudioClip audioClip = AudioPlayer.Instance.GetClip(clip);
        if (audioClip == null)
            return false;

        fade = 1f;
        isFading = false;
        source.clip = audioClip;
        source.loop = loop;
        source.volume = AudioPlayer.Instance.MusicVolume;
        source.Play();
        return true;
    }

    private void Update()
    {
        AudioSource source = MusicSource;

        if (isIntro && !source.isPlaying)
            PlayFromLoop();

        if (isFading)
        {
            // With a 2 s duration at 60 frames per second, each frame removes about 0.0083, so
            // fade reaches 0 after 2 s.
            fade -= Time.deltaTime / _fadeDuration;
            if (fade <= 0f)
            {
                fade = 0f;
                isFading = false;
                // Clearing isIntro stops the intro check in the next Update from starting the loop
                // again after the fade stopped the source.
                isIntro = false;
                source.Stop();
            }
        }

        if (source.isPlaying)
            source.volume = AudioPlayer.Instance.MusicVolume * fade;
        if (EndSource.isPlaying)
            EndSource.volume = AudioPlayer.Instance.MusicVolume;
    }
    #endregion
}
