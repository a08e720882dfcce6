// Stand-in for Unity 4.6 UI graphics: Graphic, Text, Image, RawImage, GraphicRaycaster, BaseVertexEffect, Shadow, Outline.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[RequireComponent(typeof(CanvasRenderer))]
	public abstract class Graphic : UIBehaviour
	{
		static Material s_DefaultGraphicMaterial;
		Material _material;
		Color _color = Color.white;

		public static Material defaultGraphicMaterial
		{
			get
			{
				if (s_DefaultGraphicMaterial == null)
				{
					// The material is made with no shader here, while Unity's default UI material
					// uses its built-in UI/Default shader.
					s_DefaultGraphicMaterial = new Material((Shader)null);
					s_DefaultGraphicMaterial.name = "Default UI Material";
				}
				return s_DefaultGraphicMaterial;
			}
		}

		public virtual Color color { get { return _color; } set { _color = value; SetVerticesDirty(); } }
		public virtual Material material { get { return _material != null ? _material : defaultGraphicMaterial; } set { _material = value; } }
		public Canvas canvas { get { return GetComponentInParent<Canvas>(); } }
		public RectTransform rectTransform { get { return GetComponent<RectTransform>(); } }

		protected override void Awake()
		{
			base.Awake();
			if (GetComponent<CanvasRenderer>() == null) gameObject.AddComponent<CanvasRenderer>();
		}

		/// <summary>
		/// The body is empty in this stub, so changes to color, sprite, text or an effect mark
		/// nothing for redraw. Unity queues the graphic for a vertex rebuild at the next canvas
		/// update.
		/// </summary>
		public virtual void SetVerticesDirty() { }

		protected virtual void OnFillVBO(List<UIVertex> vbo)
		{
			RectTransform rt = rectTransform;
			Rect r = rt != null ? rt.rect : new Rect(0f, 0f, 0f, 0f);
			AddVertex(vbo, r.xMin, r.yMin, 0f, 0f);
			AddVertex(vbo, r.xMin, r.yMax, 0f, 1f);
			AddVertex(vbo, r.xMax, r.yMax, 1f, 1f);
			AddVertex(vbo, r.xMax, r.yMin, 1f, 0f);
		}

		void AddVertex(List<UIVertex> vbo, float x, float y, float u, float v)
		{
			UIVertex vert = new UIVertex();
			vert.position = new Vector3(x, y, 0f);
			vert.normal = new Vector3(0f, 0f, -1f);
			vert.color = color;
			vert.uv0 = new Vector2(u, v);
			vbo.Add(vert);
		}
	}

	public class Text : Graphic
	{
		string _text = "";
		Font _font;
		int _fontSize = 14;

		public virtual string text
		{
			get { return _text; }
			set { value = value ?? ""; if (_text == value) return; _text = value; SetVerticesDirty(); }
		}
		public Font font { get { return _font; } set { _font = value; SetVerticesDirty(); } }
		public int fontSize { get { return _fontSize; } set { _fontSize = value; SetVerticesDirty(); } }
	}

	public class Image : Graphic
	{
		public enum Type { Simple, Sliced }

		Sprite _sprite;
		Type _type;
		float _fillAmount = 1f;
		bool _preserveAspect;

		public Sprite sprite { get { return _sprite; } set { _sprite = value; SetVerticesDirty(); } }
		public Type type { get { return _type; } set { _type = value; SetVerticesDirty(); } }
		public float fillAmount { get { return _fillAmount; } set { _fillAmount = Mathf.Clamp01(value); SetVerticesDirty(); } }
		public bool preserveAspect { get { return _preserveAspect; } set { _preserveAspect = value; SetVerticesDirty(); } }
	}

	public class RawImage : Graphic
	{
		Texture _texture;
		Rect _uvRect = new Rect(0f, 0f, 1f, 1f);

		public Texture texture { get { return _texture; } set { _texture = value; SetVerticesDirty(); } }
		public Rect uvRect { get { return _uvRect; } set { _uvRect = value; SetVerticesDirty(); } }
	}

	// Raycasting into its canvas; PointerInput does not reach objects whose nearest raycaster is disabled.
	public class GraphicRaycaster : UIBehaviour
	{
	}

	public abstract class BaseVertexEffect : UIBehaviour
	{
		Graphic _graphic;

		protected Graphic graphic
		{
			get { if (_graphic == null) _graphic = GetComponent<Graphic>(); return _graphic; }
		}

		protected override void OnEnable() { base.OnEnable(); if (graphic != null) graphic.SetVerticesDirty(); }
		protected override void OnDisable() { if (graphic != null) graphic.SetVerticesDirty(); base.OnDisable(); }

		public abstract void ModifyVertices(List<UIVertex> verts);
	}

	public class Shadow : BaseVertexEffect
	{
		Color _effectColor = new Color(0f, 0f, 0f, 0.5f);
		Vector2 _effectDistance = new Vector2(1f, -1f);
		bool _useGraphicAlpha = true;

		public Color effectColor { get { return _effectColor; } set { _effectColor = value; Dirty(); } }
		public Vector2 effectDistance { get { return _effectDistance; } set { _effectDistance = value; Dirty(); } }
		public bool useGraphicAlpha { get { return _useGraphicAlpha; } set { _useGraphicAlpha = value; Dirty(); } }

		void Dirty() { if (graphic != null) graphic.SetVerticesDirty(); }

		public override void ModifyVertices(List<UIVertex> verts)
		{
			if (!IsActive()) return;
			AddCopies(verts, effectDistance);
		}

		// Copies of the vertices moved by each offset and tinted, drawn behind the originals.
		protected void AddCopies(List<UIVertex> verts, params Vector2[] offsets)
		{
			var copies = new List<UIVertex>();
			foreach (Vector2 o in offsets)
			{
				for (int i = 0; i < verts.Count; i++)
				{
					UIVertex v = verts[i];
					Color c = effectColor;
					if (useGraphicAlpha) c.a *= ((Color)v.color).a;
					v.position = v.position + new Vector3(o.x, o.y, 0f);
					v.color = c;
					copies.Add(v);
				}
			}
			verts.InsertRange(0, copies);
		}
	}

	public class Outline : Shadow
	{
		public override void ModifyVertices(List<UIVertex> verts)
		{
			if (!IsActive()) return;
			Vector2 d = effectDistance;
			AddCopies(verts, new Vector2(d.x, d.y), new Vector2(d.x, -d.y), new Vector2(-d.x, d.y), new Vector2(-d.x, -d.y));
		}
	}
}
