// Stand-in for Unity's Canvas, CanvasGroup, CanvasRenderer, ICanvasRaycastFilter and RectTransformUtility (UnityEngine namespace).
namespace UnityEngine
{
	public interface ICanvasRaycastFilter
	{
		bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera);
	}

	public sealed class Canvas : Behaviour
	{
		float _scaleFactor = 1f;
		float _referencePixelsPerUnit = 100f;
		string _sortingLayerName = "Default";

		public Camera worldCamera { get; set; }
		public float scaleFactor { get { return _scaleFactor; } set { _scaleFactor = value; } }
		public float referencePixelsPerUnit { get { return _referencePixelsPerUnit; } set { _referencePixelsPerUnit = value; } }
		public bool overrideSorting { get; set; }
		public string sortingLayerName { get { return _sortingLayerName; } set { _sortingLayerName = value; } }
		public int sortingOrder { get; set; }
	}

	public sealed class CanvasGroup : Behaviour, ICanvasRaycastFilter
	{
		float _alpha = 1f;
		bool _interactable = true;
		bool _blocksRaycasts = true;

		public float alpha { get { return _alpha; } set { _alpha = value < 0f ? 0f : value > 1f ? 1f : value; } }
		public bool interactable { get { return _interactable; } set { _interactable = value; } }
		public bool blocksRaycasts { get { return _blocksRaycasts; } set { _blocksRaycasts = value; } }
		public bool ignoreParentGroups { get; set; }

		public bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera) { return blocksRaycasts; }

		// What the enabled groups on t and its parents allow (up to and including a group that ignores its parents).
		internal static bool Allow(Transform t, bool interaction)
		{
			for (; t != null; t = t.parent)
			{
				bool stop = false;
				foreach (var g in t.gameObject.GetComponents<CanvasGroup>())
				{
					if (!g.enabled) continue;
					if (!(interaction ? g.interactable : g.blocksRaycasts)) return false;
					stop |= g.ignoreParentGroups;
				}
				if (stop) break;
			}
			return true;
		}
	}

	/// <summary>
	/// This class has no members here. Unity's CanvasRenderer holds the colour, alpha and mesh
	/// drawn for a UI element.
	/// </summary>
	public sealed class CanvasRenderer : Component
	{
	}

	public static class RectTransformUtility
	{
		public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint)
		{
			if (cam == null) return new Vector2(worldPoint.x, worldPoint.y);
			return cam.WorldToScreenPoint(worldPoint);
		}
	}
}
