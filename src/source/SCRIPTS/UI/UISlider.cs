/*
 * Extends the UI Slider with an onDragEnded callback, raised after the base pointer-up handling
 * when a press on the slider is released.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UISlider : Slider {
	public Action onDragEnded;

	public override void OnPointerUp(PointerEventData eventData) {
		base.OnPointerUp(eventData);
		if (onDragEnded != null) {
			this.onDragEnded();
		}
	}
}
