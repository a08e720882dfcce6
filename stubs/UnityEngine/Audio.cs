// Stand-in for Unity's audio (AudioSource, AudioClip): play state and timing only, no sound output.
namespace UnityEngine
{
	public sealed class AudioClip : Object
	{
		public float length { get; set; }
	}

	public sealed class AudioSource : Behaviour
	{
		private float _startTime = -1f;
		private bool _paused;
		private float _pausedAt;

		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public float pitch { get; set; } = 1f;
		public bool loop { get; set; }
		public bool mute { get; set; }
		public bool playOnAwake { get; set; } = true;
		public float time { get { return _startTime < 0f ? 0f : (_paused ? _pausedAt : Time.time - _startTime); } }
		public bool isPlaying
		{
			get
			{
				if (_startTime < 0f || _paused || clip == null) return false;
				return loop || Time.time - _startTime < clip.length;
			}
		}

		public void Play() { _startTime = Time.time; _paused = false; }
		public void Stop() { _startTime = -1f; _paused = false; }
		public void Pause() { if (isPlaying) { _pausedAt = time; _paused = true; } }
		public void UnPause() { if (_paused) { _startTime = Time.time - _pausedAt; _paused = false; } }
		public void PlayOneShot(AudioClip oneShot) { PlayOneShot(oneShot, 1f); }
		public void PlayOneShot(AudioClip oneShot, float volumeScale) { }
	}
}
