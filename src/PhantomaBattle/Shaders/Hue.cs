/*
 * Full-screen image effect that blits the camera image through a material built from the assigned
 * shader, passing the hue angle to _VSU and _VSW as cosine and sine remapped to 0..1.
 */
using UnityEngine;

public class Hue : MonoBehaviour {
	[SerializeField, Header("Hue")]
	private Shader shader;
	[SerializeField, Range(0f, 360f)]
	private float value;

	private Material material;
	private int propertyVsuId;
	private int propertyVswId;

	private void Awake() {
		// The IDs are cached in Awake so that Start's SetValue can use them.
		propertyVsuId = Shader.PropertyToID("_VSU");
		propertyVswId = Shader.PropertyToID("_VSW");
	}

	private void Start() {
		material = new Material(shader);
		material.hideFlags = HideFlags.HideAndDontSave;

		SetValue(value);

		// Disabling the component stops OnRenderImage when effects or the shader are unsupported.
		if(!SystemInfo.supportsImageEffects) {
			enabled = false;
			return;
		}

		if(shader == null || !shader.isSupported) {
			enabled = false;
		}
	}

	private void OnDestroy() {
		if(material != null) {
			Destroy(material);
		}
	}

	private void OnRenderImage(RenderTexture source, RenderTexture destination) {
		if(material != null) {
			Graphics.Blit(source, destination, material);
		}
	}

	public void SetValue(float value) {
		// The angle wraps by remainder: 450 becomes 90, giving _VSU 0.5 and _VSW 1. A negative
		// angle keeps its sign: -90 gives _VSW 0.
		this.value = value % 360f;
		if(material != null) {
			float f = this.value * Mathf.Deg2Rad;
			material.SetFloat(propertyVsuId, Mathf.Cos(f) * 0.5f + 0.5f);
			material.SetFloat(propertyVswId, Mathf.Sin(f) * 0.5f + 0.5f);
		}
	}
}
