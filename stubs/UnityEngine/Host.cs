// Stand-in for the Unity player loop: frames, messages, coroutines, destroys, scene and prefab building (driven by the Player and tests).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
	public static class Host
	{
		internal static readonly List<GameObject> s_Objects = new List<GameObject>();
		internal static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
		internal static readonly List<KeyValuePair<Object, float>> s_DestroyQueue = new List<KeyValuePair<Object, float>>();
		internal static readonly Dictionary<string, GameObject> s_Templates = new Dictionary<string, GameObject>(StringComparer.OrdinalIgnoreCase);
		internal static readonly Dictionary<string, Func<GameObject>> s_Prefabs = new Dictionary<string, Func<GameObject>>(StringComparer.OrdinalIgnoreCase);
		static readonly Dictionary<string, Action> s_Scenes = new Dictionary<string, Action>(StringComparer.OrdinalIgnoreCase);
		static readonly List<(string name, bool additive, AsyncOperation op, int frame)> s_Loads = new List<(string, bool, AsyncOperation, int)>();
		static readonly Stack<List<GameObject>> s_Builds = new Stack<List<GameObject>>();
		static readonly Dictionary<(Type, string, bool), MethodInfo> s_Methods = new Dictionary<(Type, string, bool), MethodInfo>();
		internal static int s_Suspend;
		internal static string s_Level = "";
		static bool s_InFrame;
		static double s_FixedAcc;
		static string s_Persistent;

		// The current frame; between frames (Player commands, tests) it is the frame just run.
		internal static int Now { get { return s_InFrame ? Time.frameCount : Time.frameCount - 1; } }

		#region Settings and registration

		public static string DataPath { get; set; } = DefaultDataPath;
		private static string DefaultDataPath { get { return Path.Combine(AppContext.BaseDirectory, "Resources"); } }
		public static string StreamingAssetsPath { get; set; } = Path.Combine(AppContext.BaseDirectory, "StreamingAssets");

		public static string PersistentDataPath
		{
			// Unity's persistentDataPath is a per-application folder that survives restarts; here
			// it defaults to a folder in the temp directory named after the process id, created on
			// first read.
			get { return s_Persistent ?? (PersistentDataPath = Path.Combine(Path.GetTempPath(), "unity-persistent-" + Environment.ProcessId)); }
			set { s_Persistent = value; Directory.CreateDirectory(value); }
		}

		public static bool QuitRequested { get; set; }
		public static Vector2 MousePosition { get; set; }

		public static IEnumerable<GameObject> Roots { get { return s_Objects.FindAll(g => g.m_Transform.m_Parent is null && !g.m_Template && !g.m_Destroyed); } }

		public static void RegisterScene(string name, Action build) { s_Scenes[name] = build; }
		public static void RegisterPrefab(string resourcesPath, Func<GameObject> build) { s_Prefabs[resourcesPath] = build; }

		public static void LoadFirstScene(string name) { Application.LoadLevel(name); }
		public static void Touch(int fingerId, TouchPhase phase, Vector2 screenPosition) { Input.Queue(fingerId, phase, screenPosition); }
		public static void KeyPress(KeyCode key) { Input.QueueKey(key); }
		public static void Pause(bool paused) { Broadcast("OnApplicationPause", paused, false); }
		public static void Quit() { Application.Quit(); }

		// Destroys everything (DontDestroyOnLoad and prefab templates too), rewinds time and input and points Resources at
		// the default data folder; registrations stay.
		public static void Reset()
		{
			s_Loads.Clear();
			foreach (var go in s_Objects.ToArray()) if (go.m_Transform.m_Parent is null) DestroyNow(go);
			s_Objects.Clear(); s_Coroutines.Clear(); s_DestroyQueue.Clear(); s_Templates.Clear(); s_Builds.Clear();
			Resources.s_Cache.Clear();
			Input.Reset();
			DataPath = DefaultDataPath;
			s_Suspend = 0; s_FixedAcc = 0; s_Level = ""; QuitRequested = false; MousePosition = Vector2.zero;
			Time.s_Frame = 0; Time.s_Time = Time.s_Unscaled = Time.s_FixedTime = 0; Time.timeScale = 1f; Time.fixedDeltaTime = 0.02f; Time.s_InFixed = false;
			Screen.SetResolution(1280, 720, true);
		}

		#endregion

		#region Frame loop

		public static void Run(int frames) { for (int i = 0; i < frames; i++) Frame(); }
		/// <summary>
		/// Assumes exactly 60 frames per second instead of measuring time: 0.5 seconds gives
		/// ceil(30 - 0.001) = 30 frames, and the 0.001 slack stops a product a hair above a whole
		/// number from adding one extra frame.
		/// </summary>
		public static void RunSeconds(float seconds) { Run((int)Math.Ceiling(seconds * 60f - 0.001f)); }

		// One frame: input, fixed steps, Start, Update, coroutines, LateUpdate, end of frame, destroys, pending loads, time.
		public static void Frame()
		{
			s_InFrame = true;
			try
			{
				Input.NextFrame();
				s_FixedAcc += Time.deltaTime;
				RunStarts();
				// Every whole fixed step owed is run, with no upper bound, where Unity limits the
				// catch-up through Time.maximumDeltaTime; with deltaTime 0.05 and fixedDeltaTime
				// 0.02 this frame runs two steps and carries 0.01.
				while (Time.fixedDeltaTime > 0 && s_FixedAcc >= Time.fixedDeltaTime - 1e-6)
				{
					s_FixedAcc -= Time.fixedDeltaTime;
					Time.s_FixedTime += Time.fixedDeltaTime;
					Time.s_InFixed = true;
					try
					{
						Broadcast("FixedUpdate", null, true);
						try { Physics2D.Simulate(Time.fixedDeltaTime); } catch (Exception e) { Debug.LogException(e); }
						Resume(0);
					}
					finally { Time.s_InFixed = false; }
				}
				RunStarts();
				Broadcast("Update", null, true);
				Resume(1);
				Broadcast("LateUpdate", null, true);
				Resume(2);
				ProcessDestroys();
				ProcessLoads();
			}
			finally { s_InFrame = false; }
			Time.s_Frame++;
			Time.s_Time += Time.unscaledDeltaTime * Time.timeScale;
			Time.s_Unscaled += Time.unscaledDeltaTime;
		}

		static void RunStarts()
		{
			foreach (var go in s_Objects.ToArray())
				foreach (var c in go.m_Components.ToArray())
					if (c is MonoBehaviour mb && mb.m_Live && !mb.m_Started && !mb.m_Destroyed) { mb.m_Started = true; Send(mb, "Start"); }
		}

		// Update-type messages go to started, enabled behaviours of active objects; application messages to every awake one.
		internal static void Broadcast(string name, object arg, bool update)
		{
			foreach (var go in s_Objects.ToArray())
			{
				if (go.m_Destroyed || !go.activeInHierarchy) continue;
				foreach (var c in go.m_Components.ToArray())
					if (c is MonoBehaviour mb && !mb.m_Destroyed && (update ? mb.m_Live && mb.m_Started : mb.m_Awoken)) Send(mb, name, arg);
			}
		}

		#endregion

		#region Messages and life cycle

		// The message method by name, private or public, declared on the class or a base class (most-derived wins).
		internal static MethodInfo Method(Type type, string name, bool withArg)
		{
			if (s_Methods.TryGetValue((type, name, withArg), out var found)) return found;
			foreach (int count in withArg ? new[] { 1, 0 } : new[] { 0, 1 })
			{
				for (var t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
					foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if (m.Name == name && !m.IsGenericMethodDefinition && m.GetParameters().Length == count) { found = m; break; }
				if (found != null) break;
			}
			return s_Methods[(type, name, withArg)] = found;
		}

		// Calls a message; an exception thrown by it is logged and the frame goes on, as in Unity.
		internal static object Invoke(MonoBehaviour mb, string name, object arg)
		{
			var m = Method(mb.GetType(), name, arg != null);
			if (m == null) return null;
			var ps = m.GetParameters();
			try
			{
				return m.Invoke(mb, ps.Length == 0 ? null : new[] { arg ?? (ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null) });
			}
			catch (Exception e) { Debug.LogException(e is TargetInvocationException && e.InnerException != null ? e.InnerException : e); return null; }
		}

		internal static void Send(MonoBehaviour mb, string name, object arg = null)
		{
			if (Invoke(mb, name, arg) is IEnumerator routine) StartCoroutine(mb, routine, null);
		}

		// Brings a behaviour's state in line with its object: Awake on first activation, then OnEnable/OnDisable.
		internal static void Refresh(MonoBehaviour b)
		{
			if (b.m_Destroyed) return;
			var go = b.m_GameObject;
			if (!b.m_Awoken)
			{
				// Inside a scene or prefab builder (s_Suspend above zero) both Awake and OnEnable
				// wait until the build ends, unlike Unity, where AddComponent on an active object
				// runs Awake at once; Load then refreshes what was built, and templates stay
				// unawakened.
				if (s_Suspend > 0 || !go.activeInHierarchy) return;
				b.m_Awoken = true;
				Send(b, "Awake");
			}
			bool active = go.activeInHierarchy, on = active && b.m_Enabled && !b.m_Destroyed;
			if (on && !b.m_Live) { b.m_Live = true; Send(b, "OnEnable"); }
			else if (!on && b.m_Live) { b.m_Live = false; Send(b, "OnDisable"); }
			if (!active) StopCoroutines(b);
		}

		internal static void RefreshTree(GameObject go)
		{
			foreach (var c in go.m_Components.ToArray()) if (c is MonoBehaviour mb) Refresh(mb);
			foreach (var t in go.m_Transform.m_Children.ToArray()) RefreshTree(t.m_GameObject);
		}

		internal static void Register(GameObject go)
		{
			s_Objects.Add(go);
			if (s_Builds.Count > 0) s_Builds.Peek().Add(go);
		}

		// Live components (and objects) of a type on active objects of the loaded scenes.
		internal static List<Object> Live(Type type)
		{
			var r = new List<Object>();
			foreach (var go in s_Objects.ToArray())
			{
				if (go.m_Destroyed || !go.activeInHierarchy) continue;
				if (type.IsInstanceOfType(go)) r.Add(go);
				foreach (var c in go.m_Components) if (type.IsInstanceOfType(c)) r.Add(c);
			}
			return r;
		}

		#endregion

		#region Coroutines

		internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine, string method)
		{
			if (routine == null) return null;
			if (!mb.m_GameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + mb.name + "' is inactive!");
				return null;
			}
			var co = new Coroutine { m_Owner = mb, m_Method = method };
			co.m_Stack.Push(routine);
			s_Coroutines.Add(co);
			Step(co);
			return co;
		}

		internal static void StopCoroutines(MonoBehaviour mb)
		{
			foreach (var c in s_Coroutines) if (ReferenceEquals(c.m_Owner, mb)) c.m_Done = true;
		}

		// Runs the coroutine to its next wait; a yielded IEnumerator runs nested.
		static void Step(Coroutine co)
		{
			while (true)
			{
				var top = co.m_Stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e) { Debug.LogException(e); co.m_Done = true; return; }
				if (co.m_Done) return;
				if (!more)
				{
					co.m_Stack.Pop();
					if (co.m_Stack.Count > 0) continue;
					co.m_Done = true;
					foreach (var parent in s_Coroutines.ToArray()) if (!parent.m_Done && parent.m_Wait == co) { parent.m_Wait = null; Step(parent); }
					return;
				}
				var y = top.Current;
				if (y is IEnumerator nested) { co.m_Stack.Push(nested); continue; }
				co.m_Wait = y;
				co.m_WaitFrame = Now;
				if (y is WaitForSeconds w) co.m_ResumeAt = Time.time + w.m_Seconds;
				return;
			}
		}

		// phase 0: after a fixed step, 1: after Update, 2: end of frame.
		static void Resume(int phase)
		{
			foreach (var co in s_Coroutines.ToArray())
			{
				if (co.m_Done) continue;
				if (co.m_Owner.m_Destroyed || !co.m_Owner.m_GameObject.activeInHierarchy) { co.m_Done = true; continue; }
				if (Ready(co, phase)) { co.m_Wait = null; Step(co); }
			}
			s_Coroutines.RemoveAll(c => c.m_Done);
		}

		static bool Ready(Coroutine co, int phase)
		{
			var w = co.m_Wait;
			if (w is WaitForFixedUpdate) return phase == 0;
			if (w is WaitForEndOfFrame) return phase == 2;
			if (phase != 1 || co.m_WaitFrame >= Time.frameCount) return false;
			if (w is WaitForSeconds) return Time.time >= co.m_ResumeAt - 1e-4f;
			if (w is Coroutine c) return c.m_Done;
			if (w is AsyncOperation op) return op.isDone;
			if (w is WWW www) return www.isDone;
			return true;
		}

		#endregion

		#region Destroy

		static void ProcessDestroys()
		{
			for (int i = 0; i < s_DestroyQueue.Count;)
			{
				var d = s_DestroyQueue[i];
				if (d.Value > Time.time + 1e-4f) { i++; continue; }
				s_DestroyQueue.RemoveAt(i);
				DestroyNow(d.Key);
			}
		}

		internal static void DestroyNow(Object o)
		{
			if (o is null || o.m_Destroyed || o.m_Dying) return;
			o.m_Dying = true;
			if (o is GameObject go)
			{
				foreach (var c in go.m_Components.ToArray())
					if (c is MonoBehaviour mb && mb.m_Live) { mb.m_Live = false; Send(mb, "OnDisable"); }
				foreach (var t in go.m_Transform.m_Children.ToArray()) DestroyNow(t.m_GameObject);
				foreach (var c in go.m_Components.ToArray())
					if (c is MonoBehaviour mb) { StopCoroutines(mb); if (mb.m_Awoken) Send(mb, "OnDestroy"); }
				var p = go.m_Transform.m_Parent;
				if (p is not null) p.m_Children.RemoveAll(t => ReferenceEquals(t, go.m_Transform));
				foreach (var c in go.m_Components) c.m_Destroyed = true;
				s_Objects.RemoveAll(g => ReferenceEquals(g, go));
			}
			else if (o is Component c)
			{
				if (c is Transform) { o.m_Dying = false; Debug.LogError("Can't destroy Transform component of '" + c.name + "'."); return; }
				if (c is MonoBehaviour mb)
				{
					if (mb.m_Live) { mb.m_Live = false; Send(mb, "OnDisable"); }
					StopCoroutines(mb);
					if (mb.m_Awoken) Send(mb, "OnDestroy");
				}
				c.m_GameObject.m_Components.RemoveAll(x => ReferenceEquals(x, c));
			}
			o.m_Destroyed = true;
		}

		#endregion

		#region Scenes and prefabs

		// A load asked for during a frame happens at its end (async: the end of the next frame); outside a frame LoadLevel is immediate.
		internal static AsyncOperation RequestLoad(string name, bool additive, bool sync)
		{
			var op = new AsyncOperation();
			if (sync && !s_InFrame) { Load(name, additive); op.m_Done = true; }
			else s_Loads.Add((name, additive, op, sync ? Now - 1 : Now));
			return op;
		}

		static void ProcessLoads()
		{
			for (int i = 0; i < s_Loads.Count;)
			{
				var l = s_Loads[i];
				if (l.frame >= Time.frameCount) { i++; continue; }
				s_Loads.RemoveAt(i);
				Load(l.name, l.additive);
				l.op.m_Done = true;
			}
		}

		// Single load: every root not marked DontDestroyOnLoad goes, then the registered scene is built.
		static void Load(string name, bool additive)
		{
			if (!additive)
			{
				foreach (var root in Roots) if (!root.m_DontDestroy) DestroyNow(root);
				s_Level = name;
			}
			if (!s_Scenes.TryGetValue(name, out var build))
			{
				Debug.LogError("Level '" + name + "' (-1) couldn't be loaded because it has not been added to the build settings.");
				return;
			}
			var made = Build(build, out _);
			if (s_Builds.Count > 0) { s_Builds.Peek().AddRange(made); return; }
			foreach (var go in made)
				if (!go.m_Destroyed) foreach (var c in go.m_Components.ToArray()) if (c is MonoBehaviour mb) Refresh(mb);
		}

		// The prefab template: built once, kept outside every scene (never awake, never found).
		internal static GameObject Template(string path)
		{
			if (s_Templates.TryGetValue(path, out var t) && !t.m_Destroyed) return t;
			if (!s_Prefabs.TryGetValue(path, out var build)) return null;
			var made = Build(build, out t);
			foreach (var go in made) go.m_Template = true;
			if (t is null) { Debug.LogError("Prefab builder for '" + path + "' returned no object."); return null; }
			return s_Templates[path] = t;
		}

		// Runs a builder with Awake/OnEnable deferred, then fills its unset serialized references with placeholders.
		static List<GameObject> Build(Delegate build, out GameObject result)
		{
			var made = new List<GameObject>();
			result = null;
			s_Builds.Push(made);
			s_Suspend++;
			try
			{
				if (build is Func<GameObject> f) result = f(); else ((Action)build)();
				int n = made.Count;
				for (int i = 0; i < n; i++)
					if (!made[i].m_Destroyed) foreach (var c in made[i].m_Components.ToArray()) Serial.Fill(c, c, 0);
			}
			catch (Exception e) { Debug.LogException(e); }
			finally { s_Suspend--; s_Builds.Pop(); }
			return made;
		}

		#endregion
	}
}
