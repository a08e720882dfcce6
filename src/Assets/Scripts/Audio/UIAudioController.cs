/*
 * Holds three players under one singleton: music, one sfx AudioController and a looping ambience
 * AudioController. Awake creates any that the inspector left unassigned as a child object.
 */
using UnityEngine;

// The game's global sounds: UI sfx, music (through the MultiStageMusicController) and map ambience.
public class UIAudioController : MonoSingleton<UIAudioController>
{
    #region Variables
    [SerializeField]
    private MultiStageMusicController _multiStageMusicController;

    [SerializeField]
    private AudioController _sfx;

    [SerializeField]
    private AudioController _ambience;
    #endregion

    #region Properties
    public MultiStageMusicController MultiStageMusicController { get { return _multiStageMusicController; } }
    #endregion

    #region Methods
    protected override void Awake()
    {
        base.Awake();

        if (_multiStageMusicController == null)
            _multiStageMusicController = Create<MultiStageMusicController>("Music");
        if (_sfx == null)
            _sfx = Create<AudioController>("Sfx");
        if (_ambience == null)
            _ambience = Create<AudioController>("Ambience");
        // This is set after creation so that an inspector-assigned ambience loops too. Play copies
        // the flag onto the source.
        _ambience.loop = true;
    }

    private T Create<T>(string name) where T : Component
    {
        GameObject obj = new GameObject(name);
        // Parenting ties each created player's lifetime to this object.
        obj.transform.parent = transform;
        return obj.AddComponent<T>();
    }

    public void PlaySfx(EAudioClip clip)
    {
        // All sfx share one player, so a new clip replaces one that is still playing.
        _sfx.Play(clip);
    }

    public void StopSfx()
    {
        // Stopping also cancels a fade running on the sfx player.
        _sfx.Stop();
    }

    public void PlayMusic(EAudioClip clip)
    {
        _multiStageMusicController.Play(clip);
    }

    public void PlayAmbience(EAudioClip clip)
    {
        _ambience.Play(clip);
    }

    public void StopAmbience()
    {
        _ambience.Stop();
    }

    public bool IsAmbiencePlaying()
    {
        return _ambience.IsPlaying;
    }
    #endregion
}
