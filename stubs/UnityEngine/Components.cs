// Stand-in for UnityEngine ParticleSystem, Animator, Font/CharacterInfo, TextMesh, the text enums, Space and the
// inspector/component attributes: state holders doing what the game reads back from them.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public enum Space { World = 0, Self = 1 }
	public enum TextAlignment { Left = 0, Center = 1, Right = 2 }
	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

	// Particles live in the system's local space and advance with the game time (Time.time) whenever the system is used.
	public sealed class ParticleSystem : Component
	{
		public struct Particle
		{
			public Vector3 position { get; set; }
			public Vector3 velocity { get; set; }
			public float lifetime { get; set; }
			public float startLifetime { get; set; }
			public float size { get; set; }
			public float rotation { get; set; }
			public Color32 color { get; set; }
		}

		// Runtime state (not copied by Instantiate, as Unity does not serialize it).
		[NonSerialized] readonly List<Particle> _particles = new List<Particle>();
		[NonSerialized] bool _playing = true, _paused;
		[NonSerialized] float _time, _lastTime = float.NaN, _toEmit;

		public float duration { get; set; } = 5f;
		public bool loop { get; set; } = true;
		public bool enableEmission { get; set; } = true;
		public float emissionRate { get; set; } = 10f;
		public int maxParticles { get; set; } = 1000;
		public float playbackSpeed { get; set; } = 1f;
		public float startLifetime { get; set; } = 5f;
		public float startSpeed { get; set; } = 5f;
		public float startSize { get; set; } = 1f;
		public Color startColor { get; set; } = Color.white;

		void Advance()
		{
			float now = Time.time, dt = float.IsNaN(_lastTime) ? 0f : now - _lastTime;
			_lastTime = now;
			if (!_paused && dt > 0f) Step(dt * playbackSpeed);
		}

		void Step(float dt)
		{
			for (int i = _particles.Count - 1; i >= 0; i--)
			{
				Particle p = _particles[i];
				p.lifetime -= dt; p.position += p.velocity * dt;
				if (p.lifetime <= 0f) _particles.RemoveAt(i); else _particles[i] = p;
			}
			if (!_playing) return;
			float active = loop ? dt : Math.Max(0f, Math.Min(dt, duration - _time));
			_time += dt;
			if (!loop && _time >= duration) _playing = false;
			if (!enableEmission) return;
			for (_toEmit += emissionRate * active; _toEmit >= 1f; _toEmit -= 1f)
			{
				// Particles start at the origin and fly in a random XY direction at startSpeed,
				// with no rotation, where Unity's default emitter shape is a cone.
				Vector2 dir = Random.insideUnitCircle.normalized;
				Emit(Vector3.zero, (Vector3)dir * startSpeed, startSize, startLifetime, startColor);
			}
		}

		public bool isPlaying { get { Advance(); return _playing && !_paused; } }
		public bool isPaused { get { Advance(); return _paused; } }
		public int particleCount { get { Advance(); return _particles.Count; } }
		public bool IsAlive() { Advance(); return _playing || _particles.Count > 0; }

		public void Play()
		{
			Advance();
			if (!_playing) { _time = 0f; _toEmit = 0f; }
			_playing = true; _paused = false;
		}
		public void Stop() { Advance(); _playing = false; _paused = false; }
		public void Pause() { Advance(); _paused = true; }
		public void Clear() { Advance(); _particles.Clear(); }
		// Restarts and fast-forwards by t seconds, leaving the system paused, as Unity does.
		public void Simulate(float t)
		{
			_particles.Clear(); _time = 0f; _toEmit = 0f; _playing = true;
			Step(t);
			_paused = true; _lastTime = Time.time;
		}
		public void Emit(Vector3 position, Vector3 velocity, float size, float lifetime, Color32 color)
		{
			if (_particles.Count >= maxParticles) return;
			_particles.Add(new Particle { position = position, velocity = velocity, size = size, lifetime = lifetime, startLifetime = lifetime, color = color });
		}
		public int GetParticles(Particle[] particles)
		{
			Advance();
			int n = Math.Min(particles.Length, _particles.Count);
			_particles.CopyTo(0, particles, 0, n);
			return n;
		}
		public void SetParticles(Particle[] particles, int size)
		{
			Advance();
			_particles.Clear();
			for (int i = 0; i < Math.Min(size, particles.Length) && _particles.Count < maxParticles; i++) if (particles[i].lifetime > 0f) _particles.Add(particles[i]);
		}
	}

	public struct AnimatorStateInfo
	{
		internal string m_Name;
		public float length { get; internal set; }
		public bool IsName(string name) { return m_Name == name; }
	}

	// No controller asset exists: layers are known by the names asked for (index 0 is the base layer), and the current
	// state is named after the last trigger set, one second long.
	public class Animator : Behaviour
	{
		[NonSerialized] readonly List<string> _layers = new List<string> { "Base Layer" };
		[NonSerialized] string _state = "Entry";
		public void SetTrigger(string name) { _state = name; }
		public int GetLayerIndex(string layerName)
		{
			int i = _layers.IndexOf(layerName);
			if (i < 0) { _layers.Add(layerName); i = _layers.Count - 1; }
			return i;
		}
		/// <summary>
		/// The weight is discarded, where Unity blends the layer by it.
		/// </summary>
		public void SetLayerWeight(int layerIndex, float weight) { }
		/// <summary>
		/// The layer index is ignored, so every layer reports the same state, where Unity keeps one
		/// state per layer.
		/// </summary>
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo { length = 1f, m_Name = _state }; }
		public void StopPlayback() { }
	}

	public struct CharacterInfo
	{
		public int index;
		public int advance { get; set; }
		public int minX { get; set; }
		public int maxX { get; set; }
		public int minY { get; set; }
		public int maxY { get; set; }
		public Vector2 uvBottomLeft { get; set; }
		public Vector2 uvBottomRight { get; set; }
		public Vector2 uvTopLeft { get; set; }
		public Vector2 uvTopRight { get; set; }
	}

	// Simple metrics for any printable character: half the size wide, from -0.2 to 0.8 of the size high.
	public sealed class Font : Object
	{
		public Font() { name = ""; }
		public bool dynamic { get; set; } = true;
		public int fontSize { get; set; } = 16;
		public Material material { get; set; }
		public bool GetCharacterInfo(char ch, out CharacterInfo info) { return GetCharacterInfo(ch, out info, 0); }
		public bool GetCharacterInfo(char ch, out CharacterInfo info, int size)
		{
			info = new CharacterInfo();
			// Every non-control character succeeds at once, where a dynamic Unity font gives false
			// until RequestCharactersInTexture has added that character.
			if (char.IsControl(ch)) return false;
			int s = size > 0 ? size : fontSize, w = Math.Max(1, (s + 1) / 2);
			info.index = ch; info.advance = w; info.minX = 0; info.maxX = w; info.minY = -(s / 5); info.maxY = s - s / 5;
			info.uvBottomLeft = Vector2.zero; info.uvBottomRight = Vector2.right; info.uvTopLeft = Vector2.up; info.uvTopRight = Vector2.one;
			return true;
		}
		public void RequestCharactersInTexture(string characters) { }
		public static Font CreateDynamicFontFromOSFont(string fontname, int size) { return new Font { name = fontname, fontSize = size }; }
		public static string[] GetOSInstalledFontNames()
		{
			// Names are font file names under /usr/share/fonts, sorted and without duplicates, not
			// names asked of the OS as in Unity; a missing or unreadable folder gives an empty
			// array.
			var names = new SortedSet<string>();
			try
			{
				if (Directory.Exists("/usr/share/fonts"))
					foreach (string f in Directory.GetFiles("/usr/share/fonts", "*", SearchOption.AllDirectories))
					{
						string ext = Path.GetExtension(f).ToLowerInvariant();
						if (ext == ".ttf" || ext == ".otf" || ext == ".ttc") names.Add(Path.GetFileNameWithoutExtension(f));
					}
			}
			catch (IOException) { }
			catch (UnauthorizedAccessException) { }
			return new List<string>(names).ToArray();
		}
	}

	public sealed class TextMesh : Component
	{
		public string text { get; set; } = "";
	}

	[AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
	public abstract class PropertyAttribute : Attribute { }

	/// <summary>
	/// The argument is dropped here, as in the Range and Space attributes below, while Unity's
	/// versions keep it in public fields (header, min and max, height).
	/// </summary>
	[AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = true)]
	public class HeaderAttribute : PropertyAttribute { public HeaderAttribute(string header) { } }

	[AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
	public sealed class RangeAttribute : PropertyAttribute { public RangeAttribute(float min, float max) { } }

	[AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = true)]
	public class SpaceAttribute : PropertyAttribute { public SpaceAttribute(float height) { } }

	[AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
	public sealed class SerializeField : Attribute { }

	[AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
	public sealed class HideInInspector : Attribute { }

	// AddComponent adds the required types first (engine-core reads m_Type0..1).
	[AttributeUsage(AttributeTargets.Class, Inherited = true, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		public Type m_Type0, m_Type1;
		public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
		public RequireComponent(Type requiredComponent, Type requiredComponent2) { m_Type0 = requiredComponent; m_Type1 = requiredComponent2; }
	}

	[AttributeUsage(AttributeTargets.Class, Inherited = true, AllowMultiple = false)]
	public sealed class ExecuteInEditMode : Attribute { }
}
