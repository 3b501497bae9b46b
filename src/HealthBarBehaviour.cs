using UnityEngine;

/// <summary>
/// The bar over an enemy: the child "Bar" is scaled on x to current / max.
/// </summary>
public class HealthBarBehaviour : MonoBehaviour
{

	public float max;
	public float current;
	public int level = 1;

	public void SetMax (float value)
	{
		max = value;
		UpdateBar ();
	}

	public void SetCurrent (float value)
	{
		current = value;
		UpdateBar ();
	}

	public void SetLevel (int value)
	{
		level = value;
	}

	void UpdateBar ()
	{
		Transform bar = transform.FindChild ("Bar");
		bar.localScale = new Vector3 (Mathf.Clamp01 (current / max), bar.localScale.y, bar.localScale.z);
	}
}
