// Stand-in for Unity 4.6 UI ScrollRect: a normalized scroll position moved by drags and inertia, with its change event.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
	{
		[Serializable] public class ScrollRectEvent : UnityEvent<Vector2> { }

		bool _horizontal = true, _vertical = true, _inertia = true, _dragging;
		float _decelerationRate = 0.135f;
		Vector2 _normalizedPosition, _velocity;
		ScrollRectEvent _onValueChanged = new ScrollRectEvent();

		protected ScrollRect() { }

		public RectTransform content { get; set; }
		public ScrollRectEvent onValueChanged { get { return _onValueChanged; } set { _onValueChanged = value; } }
		public Vector2 velocity { get { return _velocity; } set { _velocity = value; } }

		public Vector2 normalizedPosition { get { return _normalizedPosition; } set { SetPosition(value); } }
		public float horizontalNormalizedPosition
		{
			get { return _normalizedPosition.x; }
			set { SetPosition(new Vector2(value, _normalizedPosition.y)); }
		}

		void SetPosition(Vector2 position)
		{
			if (position == _normalizedPosition) return;
			// Only the stored value changes here. Unity's ScrollRect moves the content to match
			// the value and reads the value back from the content's position.
			_normalizedPosition = position;
			_onValueChanged.Invoke(position);
		}

		// How far (in screen pixels) the content can move along an axis: content size minus view size.
		float Range(bool x)
		{
			RectTransform view = GetComponent<RectTransform>();
			if (content == null || view == null) return 0f;
			Canvas c = GetComponentInParent<Canvas>();
			float range = x ? content.rect.width - view.rect.width : content.rect.height - view.rect.height;
			return range * (c != null ? c.scaleFactor : 1f);
		}

		// Moves the content with the pointer by the given screen pixels, kept inside its bounds.
		void Move(Vector2 pixels)
		{
			Vector2 p = _normalizedPosition;
			float rx = _horizontal ? Range(true) : 0f, ry = _vertical ? Range(false) : 0f;
			if (rx > 0f) p.x = Mathf.Clamp01(p.x - pixels.x / rx);
			if (ry > 0f) p.y = Mathf.Clamp01(p.y - pixels.y / ry);
			SetPosition(p);
		}

		public virtual void OnBeginDrag(PointerEventData eventData)
		{
			if (!IsActive()) return;
			_velocity = Vector2.zero;
			_dragging = true;
		}

		public virtual void OnDrag(PointerEventData eventData)
		{
			if (!_dragging || !IsActive()) return;
			Move(eventData.delta);
			float dt = Time.deltaTime;
			if (dt > 0f) _velocity = eventData.delta / dt;
		}

		public virtual void OnEndDrag(PointerEventData eventData)
		{
			_dragging = false;
			if (!_inertia) _velocity = Vector2.zero;
		}

		protected virtual void LateUpdate()
		{
			float dt = Time.deltaTime;
			if (_dragging || dt <= 0f || _velocity == Vector2.zero) return;
			_velocity = _velocity * (float)Math.Pow(_decelerationRate, dt);
			if (_velocity.magnitude < 1f) _velocity = Vector2.zero;
			Move(_velocity * dt);
		}

		public virtual void StopMovement() { _velocity = Vector2.zero; }
	}
}
