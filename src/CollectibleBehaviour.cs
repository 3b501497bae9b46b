using UnityEngine;

/// <summary>
/// A collectible: in a level the player picks it up; in the vault stepping onto it shows it.
/// </summary>
public class CollectibleBehaviour : MonoBehaviour
{
	public Collectible collectible;
	public bool isInVault;

	float lastOverlapTS = -100;

	void Start ()
	{
		GetComponent<SpriteRenderer> ().sprite = collectible.sprite;
	}

	void OnTriggerStay2D (Collider2D other)
	{
		if (other.gameObject.tag != "Player")
			return;
		if (isInVault) {
			// Overlaps come every step while the player stays, so only one after a gap of more
			// than a step means the player has just stepped on.
			if (Time.time - lastOverlapTS > Time.fixedDeltaTime * 1.5f)
				MainMenu.Instance.ShowVaultPanel (collectible);
			lastOverlapTS = Time.time;
		} else {
			CollectibleHelper.Instance.Unlock (collectible);
			BillboardBehaviour.Instance.collectibleThisLevel = true;
			Destroy (gameObject);
		}
	}
}
