// Stand-in for UnityEngine (Unity 4): AudioSource, ParticleSystem and TextMesh, as state only (no sound, no drawing).
namespace UnityEngine {
	public class AudioSource : Behaviour {
		bool playing;

		public bool isPlaying { get { return playing; } }

		public void Play () {
			playing = true;
		}

		public void PlayDelayed (float delay) {
			playing = true;
		}

		public void Stop () {
			playing = false;
		}
	}

	public class ParticleSystem : Component {
		bool playing;

		public bool isPlaying { get { return playing; } }

		public void Play () {
			playing = true;
		}
	}

	public class TextMesh : Component {
		public string text;
	}
}
