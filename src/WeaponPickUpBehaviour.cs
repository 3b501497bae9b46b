using UnityEngine;

/// <summary>
/// A weapon lying in the level: Space or Interact while the player stands on it swaps it for the
/// player's weapon of its kind, whose own pickUp is left in its place.
/// </summary>
public class WeaponPickUpBehaviour : MonoBehaviour
{

	public GameObject weapon;
	public bool isSecondary;
	public int grade;
	public float resource = -1;
	public int ammo = -1;

	// The pick-up left behind overlaps the player in the same frame, while the key is still down;
	// one swap per frame keeps it from swapping straight back.
	static int lastSwapFrame = -1;

	void OnTriggerStay2D (Collider2D other)
	{
		if (other.gameObject.tag != "Player" || Time.frameCount == lastSwapFrame || !(Input.GetKeyDown (KeyCode.Space) || GamepadHelper.Interact ()))
			return;
		PlayerController player = other.gameObject.GetComponent<PlayerController> ();
		if (player.isDead)
			return;
		lastSwapFrame = Time.frameCount;

		GameObject left = null;
		if (isSecondary) {
			if (player.secondaryWeapon) {
				left = Instantiate (player.secondaryWeaponController.pickUp, transform.position, transform.rotation) as GameObject;
				left.GetComponent<WeaponPickUpBehaviour> ().ammo = player.secondaryWeaponController.currentAmmo;
			}
			player.ChangeSecondary (weapon, ammo);
		} else {
			left = Instantiate (player.weaponController.pickUp, transform.position, transform.rotation) as GameObject;
			left.GetComponent<WeaponPickUpBehaviour> ().grade = player.weaponController.currentGradeId;
			left.GetComponent<WeaponPickUpBehaviour> ().resource = player.weaponController.currentResource;
			player.ChangeWeapon (weapon, grade, resource);
		}
		if (left)
			left.transform.parent = GameObject.Find ("LevelObjects").transform;
		Destroy (gameObject);
	}
}
