/*
 * Renders a ParticleSystem inside a UI canvas by mirroring each live particle onto a pooled
 * RawImage. Awake creates one hidden image object per maxParticles slot under this RectTransform,
 * named P000, P001 and so on. Each LateUpdate copies the particles, then places, rotates, sizes
 * and tints image i to match particle i. Images left over from a higher particle count in the
 * previous frame are deactivated.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(ParticleSystem))]
[RequireComponent(typeof(RectTransform))]
public class UIParticleSystem : MonoBehaviour {
	[SerializeField]
	[Header("Sprite")]
	private Sprite sprite;

	/// <summary>
	/// These starting arrays of 64 are replaced in Awake by arrays sized to maxParticles.
	/// </summary>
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
		RectTransform parent = GetComponent<RectTransform>();
		for (int i = 0; i < transforms.Length; i++) {
			GameObject gameObject = new GameObject("P" + i.ToString("000"), typeof(RectTransform));
			gameObject.layer = LayerMask.NameToLayer("UI");
			RectTransform particleTransform = gameObject.GetComponent<RectTransform>();
			particleTransform.SetParent(parent);
			particleTransform.localScale = Vector3.one;
			RawImage rawImage = gameObject.AddComponent<RawImage>();
			rawImage.texture = sprite.texture;
			transforms[i] = particleTransform;
			images[i] = rawImage;
			gameObject.SetActive(false);
		}
	}

	private void LateUpdate() {
		int particleCount = ps.GetParticles(this.particles);
		Vector3 axis = new Vector3(0f, 0f, 1f);
		for (int i = 0; i < particleCount; i++) {
			ParticleSystem.Particle particle = this.particles[i];
			RectTransform rectTransform = transforms[i];
			rectTransform.anchoredPosition = particle.position;
			rectTransform.localRotation = Quaternion.AngleAxis(particle.rotation, axis);
			float size = particle.size;
			if (useSizeOverLifetime) {
				// particle.lifetime is the remaining time, so the curve input runs from 1 at birth
				// down to 0 at death.
				size *= sizeOverLifetimeCurve.Evaluate(particle.lifetime / particle.startLifetime);
			}
			// The particle size scales the sprite's pixel rect, so size 0.5 on a 64x32 sprite
			// gives 32x16.
			rectTransform.sizeDelta = new Vector2(size * sprite.rect.width, size * sprite.rect.height);
			images[i].color = particle.color;
			if (!rectTransform.gameObject.activeSelf) {
				rectTransform.gameObject.SetActive(true);
			}
		}
		// Only the slots between the new count and last frame's count are deactivated, which
		// avoids SetActive calls on images that are already hidden.
		for (int j = particleCount; j < lastUsedParticleCount; j++) {
			transforms[j].gameObject.SetActive(false);
		}
		lastUsedParticleCount = particleCount;
	}

	public void Play() {
	}

	public void Stop() {
	}
}
