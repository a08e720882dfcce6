// Stand-in for UnityEngine.Resources and TextAsset: text files under Host.DataPath, prefabs the Host registered, blank art.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		byte[] m_Bytes = new byte[0];

		public TextAsset() { }
		internal TextAsset(string name, byte[] bytes) { m_Name = name; m_Bytes = bytes; }

		public string text { get { using (var r = new StreamReader(new MemoryStream(m_Bytes), Encoding.UTF8, true)) return r.ReadToEnd(); } }
		public override string ToString() { return text; }
	}

	public static class Resources
	{
		internal static readonly Dictionary<string, Object> s_Cache = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
		static readonly string[] s_TextExtensions = { ".txt", ".json", ".bytes", ".xml", ".csv", ".html", ".htm", ".yaml", ".fnt" };

		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }

		static Object Load(string path, Type type)
		{
			if (type == typeof(Object) || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
			{
				var prefab = Host.Template(path);
				if (prefab is not null) return type == typeof(Object) || type == typeof(GameObject) ? prefab : prefab.GetComponent(type);
				if (type != typeof(Object)) return null;
			}
			if (type == typeof(Object) || type == typeof(TextAsset))
			{
				foreach (var ext in s_TextExtensions)
				{
					var file = Path.Combine(Host.DataPath, path + ext);
					if (File.Exists(file)) return new TextAsset(Path.GetFileName(path), File.ReadAllBytes(file));
				}
				return null;
			}
			if (type.IsAbstract) return null;
			var key = type.FullName + ":" + path;
			// An asset type with nothing at the path gets a blank asset, cached per type and path
			// and remade once destroyed, unlike Unity, which returns null.
			if (!s_Cache.TryGetValue(key, out var asset) || asset.m_Destroyed) s_Cache[key] = asset = Object.Blank(type, Path.GetFileName(path));
			return asset;
		}

		// Every text asset (or registered prefab) under the folder.
		public static T[] LoadAll<T>(string path) where T : Object
		{
			var r = new List<T>();
			var dir = Path.Combine(Host.DataPath, path);
			if ((typeof(T) == typeof(TextAsset) || typeof(T) == typeof(Object)) && Directory.Exists(dir))
				foreach (var file in Directory.GetFiles(dir, "*", SearchOption.AllDirectories))
					if (Array.IndexOf(s_TextExtensions, Path.GetExtension(file).ToLowerInvariant()) >= 0)
						r.Add((T)(Object)new TextAsset(Path.GetFileNameWithoutExtension(file), File.ReadAllBytes(file)));
			if (typeof(T) == typeof(GameObject) || typeof(T) == typeof(Object))
				foreach (var key in new List<string>(Host.s_Prefabs.Keys))
					if (key.StartsWith(path.TrimEnd('/') + "/", StringComparison.OrdinalIgnoreCase) && Host.Template(key) is T t) r.Add(t);
			return r.ToArray();
		}

		/// <summary>
		/// The load happens at once, and the request is only marked ready one frame later.
		/// </summary>
		public static ResourceRequest LoadAsync(string path) { return new ResourceRequest { m_Asset = Load(path), m_ReadyFrame = Time.frameCount + 1 }; }

		// Nothing is held in memory beyond what the caller references.
		public static void UnloadAsset(Object o) { }

		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { m_ReadyFrame = Time.frameCount + 1 }; }
	}
}
