using UnityEngine;

/// <summary>
/// Destroys its object time seconds after it starts; time may be set right after Instantiate.
/// </summary>
public class DieOnTime : MonoBehaviour
{

	public float time;

	void Start ()
	{
		Destroy (gameObject, time);
	}
}
