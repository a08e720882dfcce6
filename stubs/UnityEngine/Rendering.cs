// Stand-in for UnityEngine rendering state (renderers, meshes, materials, shaders, textures, sprites, cameras) and the
// drawing calls (Gizmos, GUI, Graphics), which draw nothing: the engine stand-in has no renderer.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public enum FilterMode { Point = 0, Bilinear = 1 }
	public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3 }
	public enum RenderTextureFormat { R8 = 16 }
	public enum RenderTextureReadWrite { Default = 0 }
	public enum TextureFormat
	{
		Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, R16 = 9, DXT1 = 10, DXT5 = 12, RGBA4444 = 13,
		BGRA32 = 14, RHalf = 15, RGHalf = 16, RGBAHalf = 17, RFloat = 18, RGFloat = 19, RGBAFloat = 20, YUY2 = 21,
		PVRTC_RGB2 = 30, PVRTC_RGBA2 = 31, PVRTC_RGB4 = 32, PVRTC_RGBA4 = 33, ETC_RGB4 = 34, ATC_RGB4 = 35, ATC_RGBA8 = 36,
		EAC_R = 41, EAC_R_SIGNED = 42, EAC_RG = 43, EAC_RG_SIGNED = 44, ETC2_RGB = 45, ETC2_RGBA1 = 46, ETC2_RGBA8 = 47,
		ASTC_RGB_4x4 = 48, ASTC_RGB_5x5 = 49, ASTC_RGB_6x6 = 50, ASTC_RGB_8x8 = 51, ASTC_RGB_10x10 = 52, ASTC_RGB_12x12 = 53,
		ASTC_RGBA_4x4 = 54, ASTC_RGBA_5x5 = 55, ASTC_RGBA_6x6 = 56, ASTC_RGBA_8x8 = 57, ASTC_RGBA_10x10 = 58, ASTC_RGBA_12x12 = 59
	}

	public struct UIVertex
	{
		public Vector3 position, normal;
		public Color32 color;
		public Vector2 uv0, uv1;
	}

	public sealed class Shader : Object
	{
		static readonly Dictionary<string, int> s_ids = new Dictionary<string, int>();
		Shader() { name = "Standard"; }
		Shader(string n) { name = n; }
		/// <summary>
		/// Any name gives a new Shader, so this stub never returns null, unlike Unity, which
		/// returns null for a shader it cannot find.
		/// </summary>
		public static Shader Find(string name) { return new Shader(name); }
		/// <summary>
		/// This is fixed at true in this stub, while Unity reports whether the shader can run on
		/// the current GPU.
		/// </summary>
		public bool isSupported { get { return true; } }
		public static int PropertyToID(string name)
		{
			// Ids run 1, 2, 3 in the order each name is first requested, kept under a lock; they
			// stay stable for the process but are not Unity's values.
			lock (s_ids) { int id; if (!s_ids.TryGetValue(name, out id)) s_ids[name] = id = s_ids.Count + 1; return id; }
		}
	}

	public class Material : Object
	{
		readonly Dictionary<int, object> _props = new Dictionary<int, object>();
		Material() { shader = Shader.Find("Standard"); name = "Material"; }
		public Material(Shader shader) { this.shader = shader; name = shader != null ? shader.name : "Material"; }
		public Material(Material source)
		{
			shader = source.shader; name = source.name;
			foreach (var kv in source._props) _props[kv.Key] = kv.Value;
		}
		public Shader shader { get; set; }
		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		T Get<T>(int id, T fallback) { object v; return _props.TryGetValue(id, out v) && v is T t ? t : fallback; }
		public void SetFloat(int nameID, float value) { _props[nameID] = value; }
		public void SetFloat(string name, float value) { SetFloat(Shader.PropertyToID(name), value); }
		public void SetColor(string name, Color value) { _props[Shader.PropertyToID(name)] = value; }
		public Color GetColor(string name) { return Get(Shader.PropertyToID(name), Color.white); }
		public void SetVector(int nameID, Vector4 value) { _props[nameID] = value; }
		// Scale in xy and offset in zw of "<name>_ST", as Unity keeps them.
		public void SetTextureOffset(string name, Vector2 offset) { Vector4 st = GetST(name); SetVector(Shader.PropertyToID(name + "_ST"), new Vector4(st.x, st.y, offset.x, offset.y)); }
		public void SetTextureScale(string name, Vector2 scale) { Vector4 st = GetST(name); SetVector(Shader.PropertyToID(name + "_ST"), new Vector4(scale.x, scale.y, st.z, st.w)); }
		Vector4 GetST(string name) { return Get(Shader.PropertyToID(name + "_ST"), new Vector4(1, 1, 0, 0)); }
	}

	public class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
		public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
	}

	public sealed class Texture2D : Texture
	{
		byte[] _data;
		Texture2D() : this(2, 2) { }
		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height, format, mipmap, false) { }
		/// <summary>
		/// Format, mipmap and linear are ignored and no pixel memory is allocated, unlike Unity's
		/// texture.
		/// </summary>
		public Texture2D(int width, int height, TextureFormat format, bool mipmap, bool linear) { this.width = width; this.height = height; name = ""; }

		// Takes the size from the PNG (IHDR) or JPEG (SOFn) header and keeps the bytes; false for anything else.
		public bool LoadImage(byte[] data)
		{
			if (data == null || data.Length < 24) return false;
			int w = 0, h = 0;
			if (data[0] == 0x89 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
			{
				w = (data[16] << 24) | (data[17] << 16) | (data[18] << 8) | data[19];
				h = (data[20] << 24) | (data[21] << 16) | (data[22] << 8) | data[23];
			}
			else if (data[0] == 0xFF && data[1] == 0xD8)
			{
				for (int i = 2; i + 8 < data.Length;)
				{
					if (data[i] != 0xFF) return false;
					byte m = data[i + 1];
					if (m == 0xFF) { i++; continue; }
					if (m == 0x01 || (m >= 0xD0 && m <= 0xD7)) { i += 2; continue; }
					if (m >= 0xC0 && m <= 0xCF && m != 0xC4 && m != 0xC8 && m != 0xCC)
					{
						h = (data[i + 5] << 8) | data[i + 6]; w = (data[i + 7] << 8) | data[i + 8];
						break;
					}
					i += 2 + ((data[i + 2] << 8) | data[i + 3]);
				}
			}
			if (w <= 0 || h <= 0) return false;
			// Only the header size is used and the pixels are never decoded, unlike Unity, which
			// decodes the image into the texture.
			width = w; height = h; _data = (byte[])data.Clone();
			return true;
		}

		// The loaded JPEG as it was; otherwise a uniform grey baseline JPEG of the texture's size.
		public byte[] EncodeToJPG()
		{
			if (_data != null && _data[0] == 0xFF && _data[1] == 0xD8) return (byte[])_data.Clone();
			int w = Math.Max(1, width), h = Math.Max(1, height), blocks = ((w + 7) / 8) * ((h + 7) / 8);
			var s = new MemoryStream();
			s.Write(new byte[] { 0xFF, 0xD8, 0xFF, 0xDB, 0, 67, 0 });
			for (int i = 0; i < 64; i++) s.WriteByte(1);
			s.Write(new byte[] { 0xFF, 0xC0, 0, 11, 8, (byte)(h >> 8), (byte)h, (byte)(w >> 8), (byte)w, 1, 1, 0x11, 0 });
			// one-code Huffman tables: DC difference category 0 and AC end-of-block, both coded "0"
			foreach (byte tc in new byte[] { 0x00, 0x10 })
			{
				s.Write(new byte[] { 0xFF, 0xC4, 0, 20, tc, 1 }); s.Write(new byte[15]); s.WriteByte(0);
			}
			s.Write(new byte[] { 0xFF, 0xDA, 0, 8, 1, 1, 0, 0, 63, 0 });
			int bits = blocks * 2, bytes = (bits + 7) / 8;
			for (int i = 0; i < bytes; i++) s.WriteByte(i == bytes - 1 && bits % 8 != 0 ? (byte)(0xFF >> (bits % 8)) : (byte)0);
			s.Write(new byte[] { 0xFF, 0xD9 });
			return s.ToArray();
		}
	}

	public class RenderTexture : Texture
	{
		public RenderTexture(int width, int height, int depth, RenderTextureFormat format, RenderTextureReadWrite readWrite)
		{
			this.width = width; this.height = height; name = "";
		}
		public bool generateMips { get; set; }
		public bool useMipMap { get; set; }
		/// <summary>
		/// This returns true without allocating anything, unlike Unity, which creates the GPU
		/// resource.
		/// </summary>
		public bool Create() { return true; }
	}

	public sealed class Sprite : Object
	{
		// A blank sprite: 100x100 pixels at 100 pixels a unit, pivot in the centre.
		Sprite() : this(new Texture2D(100, 100), new Rect(0, 0, 100, 100), new Vector2(0.5f, 0.5f), 100f) { }
		Sprite(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
		{
			this.texture = texture; this.rect = rect; this.pixelsPerUnit = pixelsPerUnit;
			this.pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height); name = texture != null ? texture.name : "";
		}
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f) { return new Sprite(texture, rect, pivot, pixelsPerUnit); }
		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }
		public Rect textureRect { get { return rect; } }
		public Vector2 pivot { get; private set; }
		/// <summary>
		/// This is fixed at zero, whatever the sprite was made from.
		/// </summary>
		public Vector4 border { get { return Vector4.zero; } }
		public float pixelsPerUnit { get; private set; }
		public Bounds bounds
		{
			get { Vector2 size = rect.size / pixelsPerUnit; return new Bounds((Vector3)(size * 0.5f - pivot / pixelsPerUnit), new Vector3(size.x, size.y, 0)); }
		}
	}

	public sealed class Mesh : Object
	{
		public Mesh() { name = ""; Clear(); }
		public Vector3[] vertices { get; set; }
		public Vector3[] normals { get; set; }
		public Vector2[] uv { get; set; }
		public Vector2[] uv2 { get; set; }
		public Color32[] colors32 { get; set; }
		public int[] triangles { get; set; }
		public Bounds bounds { get; set; }
		public void Clear()
		{
			vertices = new Vector3[0]; normals = new Vector3[0]; uv = new Vector2[0]; uv2 = new Vector2[0];
			colors32 = new Color32[0]; triangles = new int[0]; bounds = new Bounds();
		}
		public void MarkDynamic() { }
	}

	public sealed class MeshFilter : Component
	{
		Mesh _mesh;
		public Mesh sharedMesh { get { return _mesh; } set { _mesh = value; } }
	}

	public class Renderer : Component
	{
		Material _material; [NonSerialized] bool _own;
		public bool enabled { get; set; } = true;
		public Material sharedMaterial { get { return _material; } set { _material = value; _own = false; } }
		// Reading material gives this renderer its own copy, as in Unity.
		public Material material
		{
			get
			{
				if (!_own) { _material = _material != null ? new Material(_material) { name = _material.name + " (Instance)" } : new Material(Shader.Find("Standard")); _own = true; }
				return _material;
			}
			set { _material = value; _own = true; }
		}
		public string sortingLayerName { get; set; } = "Default";
		public int sortingOrder { get; set; }
		internal Vector3 LossyScale()
		{
			Vector3 s = Vector3.one;
			for (Transform t = transform; t != null; t = t.parent) s = Vector3.Scale(s, t.localScale);
			return new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z));
		}
		internal Bounds World(Bounds local)
		{
			Vector3 s = LossyScale();
			// Rotation is ignored, so the box is only scaled and moved, unlike Unity's world
			// bounds, which enclose the rotated shape.
			return new Bounds(transform.position + Vector3.Scale(local.center, s), Vector3.Scale(local.size, s));
		}
		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite { get; set; }
		public Color color { get; set; } = Color.white;
		public override Bounds bounds { get { return World(sprite != null ? sprite.bounds : new Bounds(Vector3.zero, new Vector3(1, 1, 0))); } }
	}

	/// <summary>
	/// There is no bounds override, so a mesh renderer's bounds are a zero-size box at its position
	/// rather than its mesh's bounds as in Unity.
	/// </summary>
	public class MeshRenderer : Renderer
	{
	}

	public class Camera : Behaviour
	{
		[NonSerialized] float _aspect = -1f;
		public static Camera main
		{
			get
			{
				Camera first = null;
				foreach (Camera c in FindObjectsOfType<Camera>())
				{
					if (c == null || !c.isActiveAndEnabled) continue;
					if (c.gameObject.tag == "MainCamera") return c;
					// When no camera is tagged MainCamera, this falls back to the first active and
					// enabled camera, unlike Unity, which then returns null.
					if (first == null) first = c;
				}
				return first;
			}
		}
		public bool orthographic { get; set; }
		public float orthographicSize { get; set; } = 5f;
		public float fieldOfView { get; set; } = 60f;
		public float nearClipPlane { get; set; } = 0.3f;
		public int cullingMask { get; set; } = -1;
		public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
		public Color backgroundColor { get; set; } = new Color(0.192f, 0.302f, 0.475f, 0f);
		public float aspect { get { return _aspect > 0 ? _aspect : (float)Screen.width / Math.Max(1, Screen.height); } set { _aspect = value; } }

		// Half the view's height at depth z in front of the camera.
		float HalfHeight(float z) { return orthographic ? orthographicSize : z * (float)Math.Tan(fieldOfView * Mathf.Deg2Rad * 0.5f); }
		public Vector3 ViewportToWorldPoint(Vector3 v)
		{
			float hh = HalfHeight(v.z);
			Vector3 local = new Vector3((v.x * 2f - 1f) * hh * aspect, (v.y * 2f - 1f) * hh, v.z);
			return transform.position + transform.rotation * local;
		}
		public Vector3 WorldToViewportPoint(Vector3 p)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (p - transform.position);
			float hh = HalfHeight(local.z);
			if (hh == 0f) return new Vector3(0.5f, 0.5f, local.z);
			return new Vector3(local.x / (hh * aspect) * 0.5f + 0.5f, local.y / hh * 0.5f + 0.5f, local.z);
		}
		public Vector3 ScreenToWorldPoint(Vector3 p) { return ViewportToWorldPoint(new Vector3(p.x / Screen.width, p.y / Screen.height, p.z)); }
		public Vector3 WorldToScreenPoint(Vector3 p) { Vector3 v = WorldToViewportPoint(p); return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z); }
		public Ray ScreenPointToRay(Vector3 p)
		{
			Vector3 origin = ScreenToWorldPoint(new Vector3(p.x, p.y, nearClipPlane));
			return new Ray(origin, orthographic ? transform.rotation * Vector3.forward : origin - transform.position);
		}
	}

	public static class Gizmos
	{
		public static Color color { get; set; } = Color.white;
		public static void DrawLine(Vector3 from, Vector3 to) { }
		public static void DrawCube(Vector3 center, Vector3 size) { }
		public static void DrawWireCube(Vector3 center, Vector3 size) { }
		public static void DrawSphere(Vector3 center, float radius) { }
		public static void DrawWireSphere(Vector3 center, float radius) { }
	}

	public static class GUI
	{
		public static void DrawTexture(Rect position, Texture image) { }
	}

	public static class Graphics
	{
		public static void Blit(Texture source, RenderTexture dest, Material mat, int pass = -1) { }
	}

	public static class SystemInfo
	{
		/// <summary>
		/// This is fixed at false in this stub.
		/// </summary>
		public static bool supportsImageEffects { get { return false; } }
		/// <summary>
		/// This is the machine name, not Unity's per-device identifier.
		/// </summary>
		public static string deviceUniqueIdentifier { get { return System.Environment.MachineName; } }
		// An Android GPU of the era: uncompressed formats, ETC/ETC2/EAC; not the desktop or iOS compressions.
		public static bool SupportsTextureFormat(TextureFormat format)
		{
			switch (format)
			{
				case TextureFormat.DXT1: case TextureFormat.DXT5:
				case TextureFormat.PVRTC_RGB2: case TextureFormat.PVRTC_RGBA2: case TextureFormat.PVRTC_RGB4: case TextureFormat.PVRTC_RGBA4:
				case TextureFormat.ATC_RGB4: case TextureFormat.ATC_RGBA8:
					return false;
			}
			return !(format >= TextureFormat.ASTC_RGB_4x4 && format <= TextureFormat.ASTC_RGBA_12x12);
		}
	}
}
