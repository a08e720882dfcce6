/// <summary>
/// UI start world - manages the logo components on the home screen.
/// </summary>
using UnityEngine;

public class UIStartWorld : MonoBehaviour
{
    [Header("Logo")]
    [SerializeField]
    private SpineAnimationController logoAnimation = null;
    [SerializeField]
    private SpineAnimationController redbeardAnimation = null;
    [SerializeField]
    private SpriteAttacher redbeardAttacher = null;
    [SerializeField]
    private float redbeardStartTime = 0f;
    [Header("Audio")]
    [SerializeField]
    private AudioController audioController = null;

    private bool hasPlayedRedbeard = false;
    private bool hasStartedLogo = false;
    private float redbeardTime = 0;


    [Header("Modifiers")]
    [SerializeField]
    private UIModifier[] hideModifiers = new UIModifier[0];

    [SerializeField]
    private string logoAnimationStartName = "animation";

    [SerializeField]
    private string[] redbeardClips = new string[0];

    // Audio
    [SerializeField]
    private EAudioClip audioClipLogo = EAudioClip.UILogoStart;
    [SerializeField]
    private EAudioClip audioClipRedBeard = EAudioClip.RedBeardLogo;

    public bool HasIntroPlayed { get; private set; }

    /// <summary>
    /// Replaces the serialized red beard references with those found under the scene's UICharacter,
    /// and stops the logo so that Update can start it.
    /// </summary>
    private void Awake()
    {
        UICharacter character = FindObjectOfType<UICharacter>();
        redbeardAnimation = character.GetComponentInChildren<SpineAnimationController>();
        redbeardAttacher = character.GetComponentInChildren<SpriteAttacher>();
        logoAnimation.Stop();

        logoAnimation.onAnimationCompleted += OnLogoAnimationCompleted;
    }

    private void Update()
    {
        if(logoAnimation.IsPlaying)
        {
            // play the red beards animation at a given time
            redbeardTime += Time.deltaTime;
            if(!hasPlayedRedbeard && redbeardTime > redbeardStartTime)
            {
                hasPlayedRedbeard = true;

                //play a random red beard animation
                redbeardAnimation.Play(redbeardClips[Random.Range(0, redbeardClips.Length)]);

                // attach the red beard armour and weapons
                redbeardAttacher.Attach();

                audioController.Play(audioClipRedBeard);
            }
        }
        else if (!hasStartedLogo && (LoadingScreenStart.Instance == null || !LoadingScreenStart.Instance.gameObject.activeSelf))
        {
            // play anim for first time
            hasStartedLogo = true;
            logoAnimation.Play();
            audioController.Play(audioClipLogo);
        }
    }
    /// <summary>
    /// Replays the logo without resetting any flags, so the red beard sequence does not repeat.
    /// </summary>
    public void Play()
    {
        logoAnimation.Play();
    }
    public void Hide()
    {
        for(int i = 0; i < hideModifiers.Length; i++)
        {
            // Plays each hide modifier forward.
            hideModifiers[i].Go(false);
        }
    }
    private void OnLogoAnimationCompleted(string clipName)
    {
        // Only the completion of the clip named logoAnimationStartName marks the intro as played.
        if (clipName.Equals(logoAnimationStartName))
        {
            HasIntroPlayed = true;
        }
    }
}
