// Stand-in for PreviewLabs.PlayerPrefs: a typed key/value store kept in one text file in Application.persistentDataPath.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace PreviewLabs
{
	public static class PlayerPrefs
	{
		public const string FileName = "PlayerPrefs.txt";

		static readonly Dictionary<string, object> values = new Dictionary<string, object>();
		static string loadedFrom;

		public static bool HasKey(string key) { return Store().ContainsKey(key); }
		public static void DeleteKey(string key) { Store().Remove(key); }
		public static void DeleteAll() { Store().Clear(); }

		public static int GetInt(string key, int defaultValue) { return Store().TryGetValue(key, out object v) && v is int i ? i : defaultValue; }
		public static float GetFloat(string key, float defaultValue) { return Store().TryGetValue(key, out object v) && v is float f ? f : defaultValue; }
		public static string GetString(string key, string defaultValue) { return Store().TryGetValue(key, out object v) && v is string s ? s : defaultValue; }
		public static bool GetBool(string key, bool defaultValue) { return Store().TryGetValue(key, out object v) && v is bool b ? b : defaultValue; }

		public static void SetInt(string key, int value) { Store()[key] = value; }
		public static void SetFloat(string key, float value) { Store()[key] = value; }
		public static void SetString(string key, string value) { Store()[key] = value ?? string.Empty; }
		public static void SetBool(string key, bool value) { Store()[key] = value; }

		// Writes the whole store to a temporary file and moves it over the old one.
		public static void Flush()
		{
			Dictionary<string, object> store = Store();
			var text = new StringBuilder();
			foreach (KeyValuePair<string, object> pair in store) {
				object v = pair.Value;
				string type = v is int ? "int" : v is float ? "float" : v is bool ? "bool" : "string";
				string value = v is float f ? f.ToString("R", CultureInfo.InvariantCulture) : Convert.ToString(v, CultureInfo.InvariantCulture);
				text.Append(type).Append('\t').Append(Escape(pair.Key)).Append('\t').Append(Escape(value)).Append('\n');
			}
			Directory.CreateDirectory(loadedFrom);
			string path = Path.Combine(loadedFrom, FileName);
			string temp = path + ".tmp";
			File.WriteAllText(temp, text.ToString(), Encoding.UTF8);
			File.Move(temp, path, true);
		}

		// Loaded on first use, and again whenever Application.persistentDataPath points somewhere else.
		static Dictionary<string, object> Store()
		{
			string folder = UnityEngine.Application.persistentDataPath;
			if (loadedFrom == folder) return values;
			values.Clear();
			loadedFrom = folder;
			string path = Path.Combine(folder, FileName);
			if (!File.Exists(path)) return values;
			foreach (string line in File.ReadAllLines(path, Encoding.UTF8)) {
				string[] parts = line.Split('\t');
				if (parts.Length != 3) continue;
				string key = Unescape(parts[1]), value = Unescape(parts[2]);
				switch (parts[0]) {
					case "int": values[key] = int.Parse(value, CultureInfo.InvariantCulture); break;
					case "float": values[key] = float.Parse(value, CultureInfo.InvariantCulture); break;
					case "bool": values[key] = bool.Parse(value); break;
					default: values[key] = value; break;
				}
			}
			return values;
		}

		static string Escape(string s)
		{
			return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n").Replace("\r", "\\r");
		}

		static string Unescape(string s)
		{
			var sb = new StringBuilder(s.Length);
			for (int i = 0; i < s.Length; i++) {
				char c = s[i];
				if (c == '\\' && i + 1 < s.Length) {
					char n = s[++i];
					sb.Append(n == 't' ? '\t' : n == 'n' ? '\n' : n == 'r' ? '\r' : n);
				} else {
					sb.Append(c);
				}
			}
			return sb.ToString();
		}
	}
}
