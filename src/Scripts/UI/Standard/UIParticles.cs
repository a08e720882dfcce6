/*
 * Gives access to two particle effects, Bubbles and Flame. Each is an Element that wraps a root
 * object, a RenderTexture and a ParticleSystem, and the singleton instance is kept across scene
 * loads.
 */
using UnityEngine;

public class UIParticles : MonoSingleton<UIParticles>
{
    [Header("Elements")]
    [SerializeField]
    private Element _elementBubbles;
    [SerializeField]
    private Element _elementFlame;

    public Element Bubbles { get { return _elementBubbles; } }
    public Element Flame { get { return _elementFlame; } }

    protected override void Awake()
    {
        base.Awake();

        // Only the object that is the Instance is kept across scene loads.
        if(Instance != null && Equals(Instance))
            DontDestroyOnLoad(gameObject);
    }

    [System.Serializable]
    public class Element
    {
        [Header("Root")]
        [SerializeField]
        private GameObject rootObj;

        [Header("Texture")]
        [SerializeField]
        private RenderTexture _renderTexture;

        [Header("Particles")]
        [SerializeField]
        private ParticleSystem particleSystem;

        public RenderTexture Texture { get { return _renderTexture; } }
        public bool IsVisible { get { return rootObj.activeSelf; } }
        public bool IsPlaying { get { return particleSystem.isPlaying; } }

        public void Show(bool prewarm)
        {
            particleSystem.enableEmission = true;
            // Prewarming simulates one full duration first, so particles are already spread out
            // when it appears.
            if(prewarm)
                particleSystem.Simulate(particleSystem.duration);
            particleSystem.Play();
        }

        public void Hide()
        {
            // The system keeps playing with emission off, so particles already alive remain until
            // they expire.
            particleSystem.enableEmission = false;
        }

        public void Stop()
        {
            particleSystem.Stop();
        }

        public void SetColor(Color color)
        {
            particleSystem.startColor = color;
        }

        public void SetVisibility(bool visible)
        {
            // Visibility is the root's active state, separate from emission and playback.
            rootObj.SetActive(visible);
        }
    }
}
