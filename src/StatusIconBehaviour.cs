using UnityEngine;

/// <summary>
/// A status icon placed on a circle around its parent; angle 0 is straight up.
/// </summary>
public class StatusIconBehaviour : MonoBehaviour
{

	public float angle;
	public float radius = 0.6f;

	public void SetIcon (Sprite icon)
	{
		transform.FindChild ("sprite").GetComponent<SpriteRenderer> ().sprite = icon;
	}

	void Update ()
	{
		// (0, radius) turned by angle: positive angles go to the left, as z rotations do.
		float rad = angle * Mathf.Deg2Rad;
		transform.localPosition = new Vector3 (-Mathf.Sin (rad) * radius, Mathf.Cos (rad) * radius, 0);
	}
}
