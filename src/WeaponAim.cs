using UnityEngine;

/// <summary>
/// Turns its pivot around z so that the pivot's local +x points at the target.
/// </summary>
public class WeaponAim : MonoBehaviour
{

	public void SetTargetPosition (Vector3 target)
	{
		SetTargetDirection (target - transform.position);
	}

	public void SetTargetDirection (Vector2 direction)
	{
		// A zero direction has no angle, so the pivot keeps its last one.
		if (direction.magnitude == 0)
			return;
		float angle = Mathf.Atan2 (direction.y, direction.x) * Mathf.Rad2Deg;
		transform.rotation = Quaternion.Euler (0, 0, angle);
	}
}
