using UnityEngine;

/// <summary>
/// Base of the scene's one-of-a-kind objects. Instance finds the active T in the scene and keeps it
/// until it is destroyed, so a reloaded scene is searched again.
/// </summary>
public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
{
	private static T instance;

	public static T Instance
	{
		get
		{
			if (instance == null)
			{
				instance = (T) FindObjectOfType(typeof(T));
			}
			return instance;
		}
	}
}
