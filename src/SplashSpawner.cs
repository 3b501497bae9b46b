using UnityEngine;

/// <summary>
/// Leaves splashes under "SplashObjects": a small or a big one where the object stands, and
/// splatters thrown away from the hit.
/// </summary>
public class SplashSpawner : MonoBehaviour
{

	public GameObject smallSplash;
	public GameObject bigSplash;
	public GameObject splatter;
	public float damagePerSplatter = 10;
	public float splatterSpread = 0.15f;

	public void SpawnSmallSplash ()
	{
		Spawn (smallSplash, transform.position);
	}

	public void SpawnBigSplash ()
	{
		Spawn (bigSplash, transform.position);
	}

	public void SpawnSplatters (float damage, Vector2 direction)
	{
		// One splatter per damagePerSplatter of damage and at least one: 25 damage at 10 gives 2.
		int count = Mathf.Max (1, Mathf.FloorToInt (damage / damagePerSplatter));
		for (int i = 0; i < count; i++) {
			Vector2 offset = direction * Random.Range (0.3f, 1f) + Random.insideUnitCircle * splatterSpread;
			Spawn (splatter, transform.position + (Vector3) offset);
		}
	}

	void Spawn (GameObject prefab, Vector3 position)
	{
		GameObject splash = Instantiate (prefab, position, Quaternion.identity) as GameObject;
		splash.transform.SetParent (GameObject.Find ("SplashObjects").transform);
	}
}
