using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// An area hit: each object it touches takes damage once, and is then kept in damaged.
/// </summary>
public class AOEBehaviour : MonoBehaviour
{

	public float damage;
	public string owner;
	public List<GameObject> damaged = new List<GameObject> ();

	// A fresh list on every enable, so a collider switched on again (the hammer's smash) hits
	// everything once more, and copies never share the prefab's list.
	void OnEnable ()
	{
		damaged = new List<GameObject> ();
	}

	public bool isDamaging (GameObject obj)
	{
		return !damaged.Contains (obj);
	}
}
