// Stand-in for Unity's UnityEngine.EventSystems: UIBehaviour, EventSystem, event data and the pointer/drag handler interfaces.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
	public abstract class UIBehaviour : MonoBehaviour
	{
		protected virtual void Awake() { }
		protected virtual void OnEnable() { }
		protected virtual void Start() { }
		protected virtual void OnDisable() { }
		protected virtual void OnDestroy() { }
		protected virtual void OnRectTransformDimensionsChange() { }

		public virtual bool IsActive() { return isActiveAndEnabled; }
	}

	public class EventSystem : UIBehaviour
	{
		static readonly List<EventSystem> systems = new List<EventSystem>();
		readonly Dictionary<int, GameObject> pointerOver = new Dictionary<int, GameObject>();

		public static EventSystem current
		{
			get { return systems.Count > 0 ? systems[0] : null; }
			// A system that is not in the list still becomes current, where Unity's setter only
			// reorders systems that are already enabled.
			set { if (value == null) return; systems.Remove(value); systems.Insert(0, value); }
		}

		protected override void OnEnable() { base.OnEnable(); if (!systems.Contains(this)) systems.Add(this); }
		protected override void OnDisable() { systems.Remove(this); base.OnDisable(); }

		public bool IsPointerOverGameObject(int pointerId)
		{
			GameObject go;
			// True only between SetPointerOver with an object and SetPointerOver with null for
			// that id, where Unity asks its input module.
			return pointerOver.TryGetValue(pointerId, out go) && go != null;
		}

		internal void SetPointerOver(int pointerId, GameObject go)
		{
			if (go == null) pointerOver.Remove(pointerId);
			else pointerOver[pointerId] = go;
		}
	}

	public abstract class AbstractEventData
	{
		public virtual void Use() { }
	}

	public class BaseEventData : AbstractEventData
	{
		public BaseEventData(EventSystem eventSystem) { }
	}

	public class PointerEventData : BaseEventData
	{
		public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

		public Vector2 position { get; set; }
		public Vector2 delta { get; set; }
		public Vector2 pressPosition { get; set; }
		public bool eligibleForClick { get; set; }
		public bool dragging { get; set; }
		public GameObject pointerPress { get; set; }
		public GameObject pointerDrag { get; set; }
	}

	public interface IEventSystemHandler { }
	public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
	public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
	public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
	public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
	public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
	public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
	public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
	public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
}
