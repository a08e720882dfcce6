using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(ParticleSystem))]
[RequireComponent(typeof(RectTransform))]
public class UIParticleSystem : MonoBehaviour {
	[SerializeField]
	[Header("Sprite")]
	private Sprite sprite;

	private RectTransform[] transforms = new RectTransform[64];

	private RawImage[] images = new RawImage[64];

	private ParticleSystem ps;

	[Header("Size")]
	[SerializeField]
	private bool useSizeOverLifetime;

	[SerializeField]
	private AnimationCurve sizeOverLifetimeCurve = new AnimationCurve();

	private int lastUsedParticleCount;

	private ParticleSystem.Particle[] particles = new ParticleSystem.Particle[0];

	private void Awake() {
		ps = GetComponent<ParticleSystem>();
		transforms = new RectTransform[ps.maxParticles];
		images = new RawImage[ps.maxParticles];
		particles = new ParticleSystem.Particle[ps.maxParticles];
		RectTransform component = GetComponent<RectTransform>();
		for (int i = 0; i < transforms.Length; i++) {
			GameObject gameObject = new GameObject("P" + i.ToString("000"), typeof(RectTransform));
			gameObject.layer = LayerMask.NameToLayer("UI");
			RectTransform component2 = gameObject.GetComponent<RectTransform>();
			component2.SetParent(component);
			component2.localScale = Vector3.one;
			RawImage rawImage = gameObject.AddComponent<RawImage>();
			rawImage.texture = sprite.texture;
			transforms[i] = component2;
			images[i] = rawImage;
			gameObject.SetActive(false);
		}
	}

	private void LateUpdate() {
		int particles = ps.GetParticles(this.particles);
		Vector3 axis = new Vector3(0f, 0f, 1f);
		for (int i = 0; i < particles; i++) {
			ParticleSystem.Particle particle = this.particles[i];
			RectTransform rectTransform = transforms[i];
			rectTransform.anchoredPosition = particle.position;
			rectTransform.localRotation = Quaternion.AngleAxis(particle.rotation, axis);
			float num = particle.size;
			if (useSizeOverLifetime) {
				num *= sizeOverLifetimeCurve.Evaluate(particle.lifetime / particle.startLifetime);
			}
			rectTransform.sizeDelta = new Vector2(num * sprite.rect.width, num * sprite.rect.height);
			RawImage rawImage = images[i];
			rawImage.color = particle.color;
			if (!rectTransform.gameObject.activeSelf) {
				rectTransform.gameObject.SetActive(true);
			}
		}
		for (int j = particles; j < lastUsedParticleCount; j++) {
			transforms[j].gameObject.SetActive(false);
		}
		lastUsedParticleCount = particles;
	}

	public void Play() {
	}

	public void Stop() {
	}
}
