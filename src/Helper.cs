/*
 * Eases a transform toward a target's position and rotation by fraction t.
 */
using UnityEngine;

public static class Helper
{

	public static void TransformLerp (ref Transform transform, Transform target, float t)
	{
		// t of 0.5 covers half the remaining gap.
		transform.position = Vector3.Lerp (transform.position, target.position, t);
		transform.rotation = Quaternion.Lerp (transform.rotation, target.rotation, t);
	}
}
