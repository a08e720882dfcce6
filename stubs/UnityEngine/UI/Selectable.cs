// Stand-in for Unity 4.6 UI controls: ColorBlock, Selectable, Button, Toggle, Slider, InputField.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public struct ColorBlock
	{
		Color _normalColor, _highlightedColor, _pressedColor, _disabledColor;
		float _colorMultiplier, _fadeDuration;

		public Color normalColor { get { return _normalColor; } set { _normalColor = value; } }
		public Color highlightedColor { get { return _highlightedColor; } set { _highlightedColor = value; } }
		public Color pressedColor { get { return _pressedColor; } set { _pressedColor = value; } }
		public Color disabledColor { get { return _disabledColor; } set { _disabledColor = value; } }
		public float colorMultiplier { get { return _colorMultiplier; } set { _colorMultiplier = value; } }
		public float fadeDuration { get { return _fadeDuration; } set { _fadeDuration = value; } }

		public static ColorBlock defaultColorBlock
		{
			get
			{
				var c = new ColorBlock();
				c._normalColor = new Color(1f, 1f, 1f, 1f);
				c._highlightedColor = new Color(245f / 255f, 245f / 255f, 245f / 255f, 1f);
				c._pressedColor = new Color(200f / 255f, 200f / 255f, 200f / 255f, 1f);
				c._disabledColor = new Color(200f / 255f, 200f / 255f, 200f / 255f, 128f / 255f);
				c._colorMultiplier = 1f;
				c._fadeDuration = 0.1f;
				return c;
			}
		}
	}

	public class Selectable : UIBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler
	{
		public enum SelectionState { Normal, Highlighted, Pressed, Disabled }

		bool _interactable = true;
		ColorBlock _colors = ColorBlock.defaultColorBlock;
		bool isPointerInside, isPointerDown;

		protected Selectable() { }

		public ColorBlock colors { get { return _colors; } set { _colors = value; EvaluateAndTransition(false); } }

		public bool interactable
		{
			get { return _interactable; }
			set { if (_interactable == value) return; _interactable = value; EvaluateAndTransition(false); }
		}

		// Interactable itself and allowed by the canvas groups above it.
		public virtual bool IsInteractable() { return _interactable && CanvasGroup.Allow(transform, true); }

		protected SelectionState currentSelectionState
		{
			get
			{
				if (IsActive() && !IsInteractable()) return SelectionState.Disabled;
				if (isPointerInside && isPointerDown) return SelectionState.Pressed;
				// Selection by the event system plays no part in the state here, while in Unity a
				// selected control also shows as highlighted.
				if (isPointerInside) return SelectionState.Highlighted;
				return SelectionState.Normal;
			}
		}

		void EvaluateAndTransition(bool instant) { DoStateTransition(currentSelectionState, instant); }

		protected override void OnEnable() { base.OnEnable(); EvaluateAndTransition(true); }
		protected override void OnDisable() { isPointerInside = false; isPointerDown = false; base.OnDisable(); }

		// Unity tints/swaps the target graphic here; the stand-in draws nothing, subclasses add their own effects.
		protected virtual void DoStateTransition(SelectionState state, bool instant) { }

		/// <summary>
		/// Any pointer button counts here, while Unity's Selectable reacts to presses of the left
		/// button only.
		/// </summary>
		public virtual void OnPointerDown(PointerEventData eventData) { isPointerDown = true; EvaluateAndTransition(false); }
		public virtual void OnPointerUp(PointerEventData eventData) { isPointerDown = false; EvaluateAndTransition(false); }
		public virtual void OnPointerEnter(PointerEventData eventData) { isPointerInside = true; EvaluateAndTransition(false); }
		public virtual void OnPointerExit(PointerEventData eventData) { isPointerInside = false; EvaluateAndTransition(false); }
	}

	public class Button : Selectable, IPointerClickHandler
	{
		[Serializable] public class ButtonClickedEvent : UnityEvent { }

		ButtonClickedEvent _onClick = new ButtonClickedEvent();

		protected Button() { }

		public ButtonClickedEvent onClick { get { return _onClick; } set { _onClick = value; } }

		public virtual void OnPointerClick(PointerEventData eventData)
		{
			// Any pointer button clicks here, while Unity's Button acts only on the left button.
			if (!IsActive() || !IsInteractable()) return;
			_onClick.Invoke();
		}
	}

	public class Toggle : Selectable, IPointerClickHandler
	{
		[Serializable] public class ToggleEvent : UnityEvent<bool> { }

		public ToggleEvent onValueChanged = new ToggleEvent();
		bool _isOn;

		protected Toggle() { }

		public bool isOn
		{
			get { return _isOn; }
			set { if (_isOn == value) return; _isOn = value; onValueChanged.Invoke(value); }
		}

		public virtual void OnPointerClick(PointerEventData eventData)
		{
			// Any pointer button flips the toggle here, while Unity's Toggle acts only on the left
			// button.
			if (!IsActive() || !IsInteractable()) return;
			isOn = !isOn;
		}
	}

	public class Slider : Selectable, IDragHandler
	{
		[Serializable] public class SliderEvent : UnityEvent<float> { }

		float _minValue, _maxValue = 1f, _value;
		SliderEvent _onValueChanged = new SliderEvent();

		protected Slider() { }

		public SliderEvent onValueChanged { get { return _onValueChanged; } set { _onValueChanged = value; } }

		public float normalizedValue
		{
			get { return Mathf.Approximately(_minValue, _maxValue) ? 0f : Mathf.Clamp01((_value - _minValue) / (_maxValue - _minValue)); }
			set { Set(Mathf.Lerp(_minValue, _maxValue, value)); }
		}

		void Set(float input)
		{
			float v = Mathf.Clamp(input, _minValue, _maxValue);
			if (_value == v) return;
			_value = v;
			_onValueChanged.Invoke(v);
		}

		// Horizontal, left to right: the pointer's movement over the slider's width (in screen pixels) moves the value.
		public virtual void OnDrag(PointerEventData eventData)
		{
			if (!IsActive() || !IsInteractable()) return;
			RectTransform rt = GetComponent<RectTransform>();
			Canvas c = GetComponentInParent<Canvas>();
			float width = (rt != null ? rt.rect.width : 0f) * (c != null ? c.scaleFactor : 1f);
			if (width > 0f) normalizedValue = normalizedValue + eventData.delta.x / width;
		}
	}

	public class InputField : Selectable
	{
		string _text = "";

		protected InputField() { }

		public string text { get { return _text; } set { _text = value ?? ""; } }
	}
}
