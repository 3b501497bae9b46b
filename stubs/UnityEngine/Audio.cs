// Part of the plain stand-in for the Unity engine, not Unity itself.

namespace UnityEngine
{
	// Only a name: no sound is made.
	public class AudioClip : Object
	{
		public AudioClip(string name)
		{
			this.name = name;
		}
	}

	// Keeps the playing state only; no sound is made and a played clip never ends by itself.
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public bool loop;

		// Stand-in only, for the host and the tests.
		public int playCount;
		public bool isPaused;

		bool playing;

		public bool isPlaying { get { return playing && !isPaused; } }

		public void Play()
		{
			playing = true;
			isPaused = false;
			playCount++;
		}

		public void Pause()
		{
			if (playing)
				isPaused = true;
		}

		public void UnPause()
		{
			isPaused = false;
		}

		public void Stop()
		{
			playing = false;
			isPaused = false;
		}

		public void PlayOneShot(AudioClip clip)
		{
			playCount++;
		}
	}
}
