using UnityEngine;

/// <summary>
/// Spawns dust puffs at the object's feet at the rate its owner picks; the puffs remove
/// themselves (DieOnTime on the prefab).
/// </summary>
public class DustSpawner : MonoBehaviour
{

	public GameObject dust;
	public float highDPS = 8;
	public float lowDPS = 2;
	public float feetOffset = -0.3f;

	float dps;
	float lastSpawnTS = -100;

	public void SetDPSToHigh ()
	{
		dps = highDPS;
	}

	public void SetDPSToLow ()
	{
		dps = lowDPS;
	}

	public void SetDPSToNull ()
	{
		dps = 0;
	}

	void FixedUpdate ()
	{
		// One puff every 1 / dps seconds at the most: 8 puffs per second give one every 0.125 s.
		if (dps > 0 && Time.time - lastSpawnTS >= 1 / dps) {
			GameObject puff = Instantiate (dust, transform.position + new Vector3 (0, feetOffset, 0), Quaternion.identity) as GameObject;
			puff.transform.SetParent (GameObject.Find ("TemporaryObjects").transform);
			lastSpawnTS = Time.time;
		}
	}
}
