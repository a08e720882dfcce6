/*
 * Gives each button its own copy of its Image's material and sets the shader's _Scale to 1 while
 * interactable and to 0 when not. The value is kept in step on every interactable change, and the
 * copy is destroyed with the object.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class UIButtonGrayscale : UIButton {
	private Material material;

	public override bool interactable {
		get {
			return base.interactable;
		}
		set {
			base.interactable = value;
			if (material != null) {
				material.SetFloat("_Scale", (!value) ? 0f : 1f);
			}
		}
	}

	protected override void Awake() {
		base.Awake();
		Image component = GetComponent<Image>();
		if (component != null) {
			material = new Material(component.material);
			component.material = material;
			material.SetFloat("_Scale", (!interactable) ? 0f : 1f);
		}
	}

	private void OnDestroy() {
		if (material != null) {
			UnityEngine.Object.Destroy(material);
		}
	}
}
