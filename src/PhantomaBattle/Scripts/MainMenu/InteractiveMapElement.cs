/*
 * Map element with a required 2D collider; it raises onClick with itself only while interactable,
 * and OnPressed is an empty hook for subclasses.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(Collider2D))]
public class InteractiveMapElement : MapElement {

	public event Action<InteractiveMapElement> onClick;

	public bool interactable = true;

	public virtual void OnClick() {
		if(interactable && onClick != null) {
			onClick(this);
		}
	}

	public virtual void OnPressed(bool isPressed) {
		
	}
}
