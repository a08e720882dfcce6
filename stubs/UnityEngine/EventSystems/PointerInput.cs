// Stand-in for Unity's input module (ExecuteEvents + touch input module): the host's clicks and drags on a UI object.
using System;
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
	public static class PointerInput
	{
		// Touches on the game's target (Android) use their finger id; the host's pointer is the first finger.
		public const int PointerId = 0;

		// Press and release on the target: enter, down, up, click (when pressed and released on the same handler), exit.
		public static bool Click(GameObject target)
		{
			if (!Reaches(target, true)) return false;
			var data = Begin(target, ScreenPoint(target));
			// Handled: a press/click handler took it (a Selectable one only when interactable when pressed), or a drag handler.
			bool handled = data.pointerPress == null ? data.pointerDrag != null : Interactable(data.pointerPress);
			End(target, data);
			return handled;
		}

		static bool Interactable(GameObject pressed)
		{
			var selectables = pressed.GetComponents<Selectable>();
			foreach (var s in selectables) if (s.IsInteractable()) return true;
			return selectables.Length == 0;
		}

		// Press at from, move in steps to to (begin drag, drag each step), release. moved, if given, is called with the
		// pointer position before each event so the host can keep its own pointer (Input) in step or run frames.
		public static bool Drag(GameObject target, Vector2 from, Vector2 to, int steps, Action<Vector2> moved = null)
		{
			if (!Reaches(target, false)) return false;
			if (moved != null) moved(from);
			var data = Begin(target, from);
			bool handled = data.pointerPress != null || data.pointerDrag != null;
			if (steps < 1) steps = 1;
			for (int i = 1; i <= steps; i++)
			{
				Vector2 p = Vector2.Lerp(from, to, (float)i / steps);
				if (moved != null) moved(p);
				data.delta = p - data.position;
				data.position = p;
				if (data.pointerDrag == null) continue;
				if (!data.dragging)
				{
					Execute<IBeginDragHandler>(data.pointerDrag, h => h.OnBeginDrag(data));
					data.dragging = true;
					if (data.pointerPress != data.pointerDrag)
					{
						if (data.pointerPress != null) Execute<IPointerUpHandler>(data.pointerPress, h => h.OnPointerUp(data));
						data.eligibleForClick = false;
						data.pointerPress = null;
					}
				}
				Execute<IDragHandler>(data.pointerDrag, h => h.OnDrag(data));
			}
			data.delta = Vector2.zero;
			End(target, data);
			return handled;
		}

		static PointerEventData Begin(GameObject target, Vector2 position)
		{
			EventSystem system = EventSystem.current;
			var data = new PointerEventData(system);
			data.position = position;
			data.pressPosition = position;
			data.eligibleForClick = true;
			if (system != null) system.SetPointerOver(PointerId, target);
			for (Transform t = target.transform; t != null; t = t.parent)
				Execute<IPointerEnterHandler>(t.gameObject, h => h.OnPointerEnter(data));
			data.pointerPress = ExecuteHierarchy<IPointerDownHandler>(target, h => h.OnPointerDown(data)) ?? Handler<IPointerClickHandler>(target);
			data.pointerDrag = Handler<IDragHandler>(target);
			return data;
		}

		static void End(GameObject target, PointerEventData data)
		{
			if (data.pointerPress != null)
			{
				Execute<IPointerUpHandler>(data.pointerPress, h => h.OnPointerUp(data));
				if (data.eligibleForClick && data.pointerPress == Handler<IPointerClickHandler>(target))
					Execute<IPointerClickHandler>(data.pointerPress, h => h.OnPointerClick(data));
			}
			if (data.pointerDrag != null && data.dragging)
				Execute<IEndDragHandler>(data.pointerDrag, h => h.OnEndDrag(data));
			data.dragging = false;
			for (Transform t = target.transform; t != null; t = t.parent)
				Execute<IPointerExitHandler>(t.gameObject, h => h.OnPointerExit(data));
			EventSystem system = EventSystem.current;
			if (system != null) system.SetPointerOver(PointerId, null);
		}

		// Whether a raycast reaches the target: active, its nearest raycaster enabled, no raycast filter or canvas group
		// above it refusing (and for clicks no canvas group making it non-interactable).
		static bool Reaches(GameObject target, bool click)
		{
			if (target == null || !target.activeInHierarchy) return false;
			if (!CanvasGroup.Allow(target.transform, false) || (click && !CanvasGroup.Allow(target.transform, true))) return false;
			Canvas canvas = target.transform.GetComponentInParent<Canvas>();
			Camera cam = canvas != null ? canvas.worldCamera : null;
			Vector2 sp = ScreenPoint(target);
			bool raycasterSeen = false;
			for (Transform t = target.transform; t != null; t = t.parent)
			{
				foreach (var c in t.gameObject.GetComponents<Component>())
				{
					Behaviour b = c as Behaviour;
					if (c is GraphicRaycaster && !raycasterSeen)
					{
						raycasterSeen = true;
						if (!b.enabled) return false;
					}
					var filter = c as ICanvasRaycastFilter;
					if (filter != null && !(c is CanvasGroup) && (b == null || b.enabled) && !filter.IsRaycastLocationValid(sp, cam))
						return false;
				}
			}
			return true;
		}

		static Vector2 ScreenPoint(GameObject target)
		{
			Canvas canvas = target.transform.GetComponentInParent<Canvas>();
			return RectTransformUtility.WorldToScreenPoint(canvas != null ? canvas.worldCamera : null, target.transform.position);
		}

		static bool ShouldSend(Component c)
		{
			Behaviour b = c as Behaviour;
			return b != null ? b.isActiveAndEnabled : c.gameObject.activeInHierarchy;
		}

		// Calls every live handler of type T on the object; whether there was one.
		static bool Execute<T>(GameObject go, Action<T> call) where T : class
		{
			if (go == null) return false;
			var handlers = new List<T>();
			foreach (var c in go.GetComponents<Component>())
				if (c is T && ShouldSend(c)) handlers.Add(c as T);
			foreach (var h in handlers) call(h);
			return handlers.Count > 0;
		}

		// The first object from go up through its parents with a live handler of type T.
		static GameObject Handler<T>(GameObject go) where T : class
		{
			for (Transform t = go != null ? go.transform : null; t != null; t = t.parent)
				foreach (var c in t.gameObject.GetComponents<Component>())
					if (c is T && ShouldSend(c)) return t.gameObject;
			return null;
		}

		static GameObject ExecuteHierarchy<T>(GameObject go, Action<T> call) where T : class
		{
			GameObject handler = Handler<T>(go);
			if (handler != null) Execute(handler, call);
			return handler;
		}
	}
}
