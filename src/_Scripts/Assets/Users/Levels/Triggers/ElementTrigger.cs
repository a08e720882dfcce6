/*
 * A 2D trigger that gives its element to any weapon that enters it. It plays a sound only when the
 * weapon did not already have that element. Post-load setup runs only when usePostLoad is set, and
 * it preloads the configured effect while the object is active in the hierarchy.
 */
using System.Collections;
using UnityEngine;
public class ElementTrigger : PostLoadObject
{
	[SerializeField]
	[Header("Post Load")] private bool usePostLoad;
	[SerializeField]
	private EEffectType deathElement;
	[SerializeField]
	[Header("Audio")] private AudioController audioController;
	[Header("Element")]
	[SerializeField]
	private EElementType element = EElementType.Fire;
	[SerializeField]
	private bool isTemporary = true;
	protected override void Start()
	{
		if (usePostLoad)
		{
			base.Start();
		}
	}
	public override IEnumerator Setup()
	{
		_isLoading = true;
		if (base.gameObject != null && base.gameObject.activeInHierarchy)
		{
			yield return StartCoroutine(MonoSingleton<Effects>.Instance.Preload(deathElement));
		}
		_isLoading = false;
	}
	private void OnTriggerEnter2D(Collider2D other)
	{
		EIThrowableWeapon weapon = null;
		if (TryGetWeapon(other, out weapon))
		{
			bool hadElement = EElementTypeUtility.HasElement(weapon.Elements, element);
			weapon.AddElement(element, isTemporary);
			if (audioController != null && !hadElement)
			{
				audioController.Play();
			}
		}
	}
	private bool TryGetWeapon(Collider2D other, out EIThrowableWeapon weapon)
	{
		weapon = null;
		// Only colliders tagged Weapon count, and the weapon component is looked up on the
		// collider's parent, not on the collider itself.
		if (!other.tag.Equals("Weapon"))
		{
			return false;
		}
		weapon = other.transform.parent.GetComponent<EIThrowableWeapon>();
		return weapon != null;
	}
}
