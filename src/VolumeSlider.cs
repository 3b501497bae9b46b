/*
 * Sets this object's AudioSource volume from a slider value each call.
 */
using UnityEngine;
using UnityEngine.UI;

public class VolumeSlider : MonoBehaviour {
	private AudioSource source;

	void Start() {
		source = GetComponent<AudioSource>();
	}

	public void SetVolume(float value) {
		source.volume = value;
	}
}
