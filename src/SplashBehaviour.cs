/*
 * Clean destroys the whole object, after the current frame's update.
 */
using UnityEngine;

public class SplashBehaviour : MonoBehaviour
{
	public void Clean ()
	{
		Destroy (gameObject);
	}
}
