using UnityEngine;

/// <summary>
/// Plays the music on its AudioSource, quieter while the game is paused.
/// </summary>
public class AmbientMusicPlayer : Singleton<AmbientMusicPlayer>
{
	// Fraction of the normal volume kept while paused.
	public float quietVolume = 0.3f;

	float normalVolume;
	bool isQuiet;

	// The clip already playing goes on without a restart.
	public void SetMusic (AudioClip clip)
	{
		AudioSource source = GetComponent<AudioSource> ();
		if (source.clip == clip && source.isPlaying)
			return;
		source.clip = clip;
		source.loop = true;
		source.Play ();
	}

	public void Quieter ()
	{
		AudioSource source = GetComponent<AudioSource> ();
		normalVolume = source.volume;
		source.volume = normalVolume * quietVolume;
		isQuiet = true;
	}

	void Update ()
	{
		if (isQuiet && !MainMenu.Instance.isPaused) {
			GetComponent<AudioSource> ().volume = normalVolume;
			isQuiet = false;
		}
	}
}
