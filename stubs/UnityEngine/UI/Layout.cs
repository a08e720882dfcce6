// Stand-in for Unity 4.6 UI layout components: LayoutElement, layout groups, ContentSizeFitter (their settings; no layout pass).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class LayoutElement : UIBehaviour
	{
		float _minWidth = -1f, _minHeight = -1f, _preferredWidth = -1f, _preferredHeight = -1f;

		public virtual float minWidth { get { return _minWidth; } set { _minWidth = value; } }
		public virtual float minHeight { get { return _minHeight; } set { _minHeight = value; } }
		public virtual float preferredWidth { get { return _preferredWidth; } set { _preferredWidth = value; } }
		public virtual float preferredHeight { get { return _preferredHeight; } set { _preferredHeight = value; } }
	}

	public abstract class LayoutGroup : UIBehaviour
	{
		RectOffset _padding = new RectOffset();

		public RectOffset padding { get { return _padding; } set { _padding = value; } }
	}

	public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
	{
		public float spacing { get; set; }
	}

	public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup { }

	public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup { }

	public class GridLayoutGroup : LayoutGroup
	{
		Vector2 _cellSize = new Vector2(100f, 100f);
		int _constraintCount = 2;

		public Vector2 cellSize { get { return _cellSize; } set { _cellSize = value; } }
		public Vector2 spacing { get; set; }
		public int constraintCount { get { return _constraintCount; } set { _constraintCount = value < 1 ? 1 : value; } }
	}

	/// <summary>
	/// This class is empty here. Unity's ContentSizeFitter has horizontalFit and verticalFit and
	/// resizes its RectTransform.
	/// </summary>
	public class ContentSizeFitter : UIBehaviour { }
}
