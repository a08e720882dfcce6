/*
 * Moves a coin from where it is to a target and destroys it when the translation finishes.
 * SetTarget must come before Go, because it captures the current world position as the start. Go
 * starts the translation and every extra modifier together, and only the translation's completion
 * ends the object.
 */
using UnityEngine;


public class UICoin : MonoBehaviour 
{
	[SerializeField] private UITranslateModifier translateModifier;
	[SerializeField] private UIModifier[] modifiers = new UIModifier[0];

	private void Awake()
	{
		translateModifier.onComplete += OnTranslateModifierCompleted;
	}

	public void SetTarget(Vector2 target)
	{
		var rt = GetComponent<RectTransform>();
		translateModifier.SetPositions(rt.position, target);
	}

	public void Go()
	{
		translateModifier.Go();

		for(int i = 0;i < modifiers.Length;i++)
			modifiers[i].Go();
	}

	private void OnTranslateModifierCompleted(UIModifier modifier)
	{
		Destroy(gameObject);
	}
}
