using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A bag dropped by a killed carrier: the player opens it by reaching it and gets one upgrade,
/// chosen at random from those that apply.
/// </summary>
public class BagBehaviour : MonoBehaviour
{

	public float healthUpgrade = 20;
	public float agilityUpgrade = 0.5f;
	public float speedUpgrade = 10;
	public float morePotions = 2;
	public float potionsUpgrade = 1;
	public float repair = 50;
	public float ammo = 50;
	public AudioClip openSound;

	bool isOpened;

	void OnTriggerStay2D (Collider2D other)
	{
		if (isOpened || other.gameObject.tag != "Player")
			return;
		PlayerController player = other.gameObject.GetComponent<PlayerController> ();
		if (player.isDead)
			return;
		isOpened = true;

		// 0 heart, 1 agility, 2 speed, 3 two potions, 4 larger bottle, 5 repair or upgrade, 6 ammo.
		// A larger bottle needs the HUD's bottle set for the new size (bottles[maxPotions - 2]).
		List<int> choices = new List<int> () { 0, 1, 2, 3, 5 };
		if (player.maxPotions - 2 + potionsUpgrade < RTInterface.Instance.bottles.Length)
			choices.Add (4);
		if (player.secondaryWeapon && player.secondaryWeaponController.isRechargable)
			choices.Add (6);

		int choice = choices [Random.Range (0, choices.Count)];
		player.Upgrade (choice == 0 ? healthUpgrade : 0, choice == 1 ? agilityUpgrade : 0, choice == 2 ? speedUpgrade : 0,
			choice == 3 ? morePotions : 0, choice == 4 ? potionsUpgrade : 0, choice == 5 ? repair : 0, choice == 6 ? ammo : 0);

		if (choice == 0)
			player.healthUpgradesDropped++;
		else if (choice == 1)
			player.agilityUpgradesDropped++;
		else if (choice == 2)
			player.speedUpgradesDropped++;
		else if (choice == 4)
			player.potionsUpgradesDropped++;

		// The bag is destroyed now, so its sound plays on the player.
		player.GetComponent<AudioSource> ().PlayOneShot (openSound);
		Debug.Log ("Bag opened: " + new string[] { "heart", "agility", "speed", "two potions", "larger bottle", "repair", "ammo" } [choice]);
		Destroy (gameObject);
	}
}
