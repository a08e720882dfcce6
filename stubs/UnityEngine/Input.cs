// Stand-in for UnityEngine.Input, Touch, TouchPhase and KeyCode, fed by the Host (the Player's commands and tests).
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	/// <summary>
	/// Holds only four keys, where Unity's KeyCode lists every keyboard key plus mouse and joystick
	/// buttons.
	/// </summary>
	public enum KeyCode { None = 0, Escape = 27, C = 99, E = 101 }

	public struct Touch
	{
		public int fingerId { get; set; }
		public TouchPhase phase { get; set; }
		public Vector2 position { get; set; }
		public Vector2 rawPosition { get; set; }
		public float deltaTime { get; set; }
		public int tapCount { get; set; }
	}

	public static class Input
	{
		static readonly List<Touch> s_Touches = new List<Touch>(), s_Queue = new List<Touch>();
		static readonly Dictionary<int, Vector2> s_Held = new Dictionary<int, Vector2>();
		static readonly List<KeyCode> s_KeyQueue = new List<KeyCode>();
		static readonly HashSet<KeyCode> s_Down = new HashSet<KeyCode>(), s_Up = new HashSet<KeyCode>();

		public static int touchCount { get { return s_Touches.Count; } }
		public static Touch GetTouch(int index) { return s_Touches[index]; }
		public static Vector3 mousePosition { get { return Host.MousePosition; } }
		public static bool GetKeyDown(KeyCode key) { return s_Down.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return s_Up.Contains(key); }

		internal static void Queue(int fingerId, TouchPhase phase, Vector2 position) { s_Queue.Add(new Touch { fingerId = fingerId, phase = phase, position = position }); }
		internal static void QueueKey(KeyCode key) { s_KeyQueue.Add(key); }

		internal static void Reset() { s_Touches.Clear(); s_Queue.Clear(); s_Held.Clear(); s_KeyQueue.Clear(); s_Down.Clear(); s_Up.Clear(); }

		// A queued key is down for the next frame and up the frame after; each finger takes one queued event a frame,
		// and a finger held without a new event is Stationary.
		internal static void NextFrame()
		{
			s_Up.Clear(); s_Up.UnionWith(s_Down);
			s_Down.Clear(); s_Down.UnionWith(s_KeyQueue);
			s_KeyQueue.Clear();
			s_Touches.Clear();
			var seen = new HashSet<int>();
			for (int i = 0; i < s_Queue.Count;)
			{
				var t = s_Queue[i];
				if (!seen.Add(t.fingerId)) { i++; continue; }
				s_Queue.RemoveAt(i);
				s_Touches.Add(Make(t.fingerId, t.phase, t.position));
				if (t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled) s_Held.Remove(t.fingerId);
				else s_Held[t.fingerId] = t.position;
			}
			foreach (var h in s_Held) if (!seen.Contains(h.Key)) s_Touches.Add(Make(h.Key, TouchPhase.Stationary, h.Value));
		}

		static Touch Make(int id, TouchPhase phase, Vector2 position)
		{
			// tapCount is always 1 here, while Unity counts quick successive taps of the same
			// finger; a held finger's Stationary touch is rebuilt from its last position each
			// frame.
			return new Touch { fingerId = id, phase = phase, position = position, rawPosition = position, deltaTime = Time.unscaledDeltaTime, tapCount = 1 };
		}
	}
}
