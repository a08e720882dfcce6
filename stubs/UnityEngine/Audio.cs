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

		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public bool loop { get; set; }
		public bool isPlaying
		{
			get
			{
				if (_startTime < 0f || clip == null) return false;
				return loop || Time.time - _startTime < clip.length;
			}
		}

		public void Play() { _startTime = Time.time; }
		public void Stop() { _startTime = -1f; }
	}
}
