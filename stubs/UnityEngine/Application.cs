// Stand-in for UnityEngine.Application, Time, Screen, Debug and the platform enums, as a release Android player without Pro.
using System;
using System.Buffers.Binary;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		OSXPlayer = 1, WindowsPlayer = 2, OSXWebPlayer = 3, OSXDashboardPlayer = 4, WindowsWebPlayer = 5, WindowsEditor = 7,
		IPhonePlayer = 8, Android = 11, WSAPlayerX86 = 18, WSAPlayerX64 = 19, WSAPlayerARM = 20, WP8Player = 21, BlackBerryPlayer = 22
	}

	public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

	public enum SystemLanguage
	{
		Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese, Finnish,
		French, German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian, Norwegian, Polish,
		Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese,
		ChineseSimplified, ChineseTraditional, Unknown
	}

	public static class Application
	{
		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
		public static bool isEditor { get { return false; } }
		public static bool isPlaying { get { return true; } }
		public static bool HasProLicense() { return false; }
		public static string version { get { return "1.0"; } }
		public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }
		public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }
		public static string persistentDataPath { get { return Host.PersistentDataPath; } }
		public static string dataPath { get { return Path.GetDirectoryName(Host.DataPath.TrimEnd('/', '\\')); } }
		public static string streamingAssetsPath { get { return Host.StreamingAssetsPath; } }
		public static string loadedLevelName { get { return Host.s_Level; } }

		public static void LoadLevel(string name) { Host.RequestLoad(name, false, true); }
		public static AsyncOperation LoadLevelAsync(string name) { return Host.RequestLoad(name, false, false); }
		public static AsyncOperation LoadLevelAdditiveAsync(string n) { return Host.RequestLoad(n, true, false); }

		public static void Quit()
		{
			// Only flags the quit and broadcasts OnApplicationQuit once; unlike Unity's player,
			// nothing is closed here.
			if (Host.QuitRequested) return;
			Host.QuitRequested = true;
			Host.Broadcast("OnApplicationQuit", null, false);
		}

		// No renderer: writes a blank PNG of the screen size times superSize; on mobile a relative name goes to persistentDataPath.
		public static void CaptureScreenshot(string f, int superSize)
		{
			int s = Math.Max(1, superSize), w = Screen.width * s, h = Screen.height * s;
			var pixels = new MemoryStream();
			using (var z = new ZLibStream(pixels, CompressionLevel.Fastest, true))
			{
				var row = new byte[1 + w * 3];
				for (int y = 0; y < h; y++) z.Write(row, 0, row.Length);
			}
			var header = new byte[13];
			BinaryPrimitives.WriteInt32BigEndian(header, w);
			BinaryPrimitives.WriteInt32BigEndian(header.AsSpan(4), h);
			header[8] = 8; header[9] = 2;
			using (var file = File.Create(Path.Combine(persistentDataPath, f)))
			{
				file.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
				Chunk(file, "IHDR", header);
				Chunk(file, "IDAT", pixels.ToArray());
				Chunk(file, "IEND", new byte[0]);
			}
		}

		static void Chunk(Stream s, string type, byte[] data)
		{
			var buf = new byte[12 + data.Length];
			BinaryPrimitives.WriteInt32BigEndian(buf, data.Length);
			Encoding.ASCII.GetBytes(type, 0, 4, buf, 4);
			data.CopyTo(buf, 8);
			uint crc = 0xFFFFFFFF;
			for (int i = 4; i < 8 + data.Length; i++)
			{
				crc ^= buf[i];
				for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
			}
			BinaryPrimitives.WriteUInt32BigEndian(buf.AsSpan(8 + data.Length), ~crc);
			s.Write(buf, 0, buf.Length);
		}
	}

	// Game time from the Host's frame loop: a frame is 1/60 s; realtimeSinceStartup counts frames too (unscaled).
	public static class Time
	{
		internal static int s_Frame;
		internal static double s_Time, s_Unscaled, s_FixedTime;
		internal static bool s_InFixed;

		public static float timeScale { get; set; } = 1f;
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float unscaledDeltaTime { get { return 1f / 60f; } }
		public static float deltaTime { get { return s_InFixed ? fixedDeltaTime : unscaledDeltaTime * timeScale; } }
		public static float time { get { return (float)(s_InFixed ? s_FixedTime : s_Time); } }
		public static float realtimeSinceStartup { get { return (float)s_Unscaled; } }
		public static int frameCount { get { return s_Frame; } }
	}

	public static class Screen
	{
		/// <summary>
		/// Starts at 1280 by 720 and changes at once on SetResolution, where Unity reports the
		/// device's screen and applies a new resolution only when the current frame ends.
		/// </summary>
		static int s_Width = 1280, s_Height = 720;
		public static int width { get { return s_Width; } }
		public static int height { get { return s_Height; } }
		public static void SetResolution(int w, int h, bool fullscreen) { s_Width = w; s_Height = h; }
	}

	// Log lines go to standard error, one line each.
	public static class Debug
	{
		public static bool isDebugBuild { get { return false; } }
		public static void Log(object message) { Write("Log", message); }
		public static void LogWarning(object message) { Write("Warning", message); }
		public static void LogWarning(object message, Object context) { Write("Warning", message); }
		public static void LogError(object message) { Write("Error", message); }
		public static void LogException(Exception exception)
		{
			// Keeps just the first stack-trace line, so the log shows where the exception was
			// thrown but not the full trace Unity writes.
			var at = exception.StackTrace?.Split('\n')[0].Trim();
			Write("Exception", exception.GetType().Name + ": " + exception.Message + (at != null ? " (" + at + ")" : ""));
		}
		public static void DrawLine(Vector3 s, Vector3 e, Color c) { }
		public static void DrawRay(Vector3 s, Vector3 d, Color c, float t) { }
		static void Write(string kind, object message) { Console.Error.WriteLine(kind + ": " + (message?.ToString() ?? "Null").Replace("\r", "").Replace('\n', ' ')); }
	}
}
