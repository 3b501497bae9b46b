/*
 * Keeps the in-stage HUD in step with the player. Each FixedUpdate writes hearts, primary and
 * secondary weapon, the potion bottle and an hourglass timer measured against the stage's par
 * time. The player is found by tag and the HUD objects by name, both lazily, so nothing is drawn
 * while no player or no HealthPanel exists. Hearts use two container sets, normal for max health
 * up to 100 and big above it, and lastHealthUpdate holds the health last drawn so hearts are
 * redrawn only when it changes. SetLevel sets the level marks and resets the timer warning.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class BottleSprites {
	public Sprite[] sprites;
}

public class RTInterface : Singleton<RTInterface> {

	// Variables
	private GameObject healthPanel;
	private List<GameObject> heartContainers;
	private List<GameObject> heartContainersBig;
	/// <summary>
	/// Health value last drawn; -1 means no value yet.
	/// </summary>
	private float lastHealthUpdate;

	/// <summary>
	/// Heart states by index: 0 full, 1 to 3 partly filled, 4 an empty container; topHearts holds
	/// the same states for containers past the tenth.
	/// </summary>
	public Sprite[] hearts;
	public Sprite[] topHearts;
	public Sprite stone;
	public Sprite[] marks;
	/// <summary>
	/// Hourglass frames from start to time up; the last frame means par time is reached.
	/// </summary>
	public Sprite[] sand;
	public BottleSprites[] bottles;

	private Text potionsText;
	private Image potionsBottle;
	
	private Text primaryWeaponName;
	private Text primaryWeaponResource;
	private Image primaryWeaponImage;
	
	private Text secondaryWeaponName;
	private Text secondaryWeaponAmmo;
	private Image secondaryWeaponImage;
	
	private PlayerController playerController;

	private GameObject fallingSand;
	private Animator fallingSandAnim;
	/// <summary>
	/// Whether the low-time warning sound has played for this level; SetLevel clears it.
	/// </summary>
	private bool timerLaunched;

	private Image marksImage;
	private Image sandImage;

	// Methods
	void Start() {
		// Collect heart containers in the same order.
		heartContainers = new List<GameObject>();
		heartContainersBig = new List<GameObject>();
		// Children are sorted by name so list index follows name order rather than hierarchy
		// order.
		foreach (Transform child in GameObject.Find("HealthPanel").transform) {
			heartContainers.Add(child.gameObject);
		}
		heartContainers.Sort(GameObjectSort);
		foreach (Transform child in GameObject.Find("HealthMorePanel").transform) {
			heartContainersBig.Add(child.gameObject);
		}
		heartContainersBig.Sort(GameObjectSort);

		marksImage = GameObject.Find("LevelPanel").transform.FindChild("Stone/Marks").gameObject.GetComponent<Image>();
		// Marks stay hidden until SetLevel gives a level.
		marksImage.color = Color.clear;
		sandImage = GameObject.Find("LevelPanel").transform.FindChild("Hourglass/Sand").gameObject.GetComponent<Image>();

		fallingSand = GameObject.Find("FallingSand");
	}
	
	// Sorts GameObjects by their name.
	int GameObjectSort(GameObject x, GameObject y) {
		if (x.name == null && y.name == null) { return 0; }
		else if (x.name == null) { return -1; }
		else if (y.name == null) { return 1; }
		else { return x.name.CompareTo(y.name); }
	}

	public void SetLevel(int level) {
		// Return if we are currently in some bar, and not in a stage.
		if (!GameObject.Find("LevelPanel")) { return; }

		// Clearing the flag and stopping the hourglass sound lets the warning play again in the
		// new level.
		timerLaunched = false;
		GameObject.Find("LevelPanel").transform.FindChild("Hourglass").GetComponent<AudioSource>().Stop();

		// -1 hides the marks; other levels pick marks[level - 1], e.g. level 3 shows marks[2].
		if (level == -1) {
			marksImage.color = Color.clear;
		} else {
			// Levels above 25 are capped, for example 30 shows marks[24].
			level = Mathf.Clamp(level, 0, 25);
			marksImage.color = Color.white;
			marksImage.sprite = marks[level - 1];
		}
	}
	
	// Update player's HUD every frame.
	void FixedUpdate () {
		// Lose the link if player dies.
		if (!playerController) {
			if (GameObject.FindWithTag("Player")) {
				playerController = GameObject.FindWithTag("Player").GetComponent<PlayerController>();
			}
			// With no player the first draw after one appears always differs from the stored
			// value.
			lastHealthUpdate = -1f;
			return;
		}
		
		// HUD references are cached once HealthPanel first exists.
		if (!healthPanel) {
			// Don't update if we're in starting cutscene.
			if (!GameObject.Find("HealthPanel")) { return; }

			healthPanel = GameObject.Find("HealthPanel");
			potionsText = GameObject.Find("PotionsText").GetComponent<Text>();
			potionsBottle = GameObject.Find("PotionsImage").GetComponent<Image>();
			primaryWeaponName = GameObject.Find("PrimaryWeaponName").GetComponent<Text>();
			primaryWeaponResource = GameObject.Find("PrimaryWeaponResource").GetComponent<Text>();
			primaryWeaponImage = GameObject.Find("WeaponImage").GetComponent<Image>();
			secondaryWeaponName = GameObject.Find("SecondaryWeaponName").GetComponent<Text>();
			secondaryWeaponAmmo = GameObject.Find("SecondaryWeaponAmmo").GetComponent<Text>();
			secondaryWeaponImage = GameObject.Find("SecondaryImage").GetComponent<Image>();
		}
		
		// Hearts
		UpdateHearts();
		
		// Weapons
		// --- Primary
		WeaponController primaryController = playerController.weaponController;
		primaryWeaponName.text = primaryController.GetFullName();
		// A resource of 0 or less hides the counter; otherwise it reads like "3 / 10".
		if (primaryController.resource > 0) {
			primaryWeaponResource.text = primaryController.currentResource + " / " + primaryController.resource;
		} else { primaryWeaponResource.text = string.Empty; }
		primaryWeaponImage.sprite = primaryController.grades[primaryController.currentGradeId].interfaceIcon;
		primaryWeaponImage.color = Color.white;
		// --- Secondary
		SecondaryWeaponController secondaryController = playerController.secondaryWeaponController;
		// Without a secondary weapon the slot shows the stone sprite and name with no ammo.
		if (secondaryController) {
			// Correct pluralization of ammo names.
			string ammoName = secondaryController.ammoName + (secondaryController.currentAmmo == 1 ? string.Empty : "s");
			// An ammo count of 1 keeps the name as is; 0 or 3 append "s".
			string ammoText = secondaryController.currentAmmo + " " + ammoName;
			
			secondaryWeaponName.text = secondaryController.displayName;
			secondaryWeaponAmmo.text = ammoText;
			secondaryWeaponImage.sprite = secondaryController.interfaceSprite;
		} else {
			secondaryWeaponName.text = "Stone";
			secondaryWeaponAmmo.text = string.Empty;
			secondaryWeaponImage.sprite = stone;
		}
		secondaryWeaponImage.color = Color.white;
		
		// Potion count
		potionsText.text = playerController.potions + " / " + playerController.maxPotions;
		// Example: maxPotions 3 and potions 1 pick bottles[1].sprites[1], so bottles[0] is the
		// two-potion bottle.
		potionsBottle.sprite = bottles[playerController.maxPotions - 2].sprites[playerController.potions];

		// Timer
		if (GameController.Instance.isControlDisabled()) { return; }
		// The timer is not drawn while control is disabled.
		float time = GameController.Instance.GetLevelTime();
		int parTime = StageHelper.Instance.GetCurrentStage().parTime;
		// Seconds per sand frame. Example: parTime 90 with 10 frames gives 10, so time 45 shows
		// frame 4 and any time from 90 on is clamped to frame 9.
		float delimiter = (float)parTime / (sand.Length - 1);

		int sandId = Mathf.FloorToInt(time / delimiter);
		sandId = Mathf.Clamp(sandId, 0, sand.Length - 1);
		sandImage.sprite = sand[sandId];

		// Plays once when fewer than 10 seconds of par time remain, for example time 81 of 90.
		if (!timerLaunched && parTime - time < 10) {
			GameObject.Find("LevelPanel").transform.FindChild("Hourglass").GetComponent<AudioSource>().Play();
			timerLaunched = true;
		}

		// fallingSand's active state doubles as a flag, so the time's up popup shows once and the
		// stream returns when the sand frame is below the last again.
		if (sandId == sand.Length - 1) {
			if (fallingSand.activeSelf) {
				// Launch the popup.
				ShowPopup("TimePopup", "time's up");
				fallingSand.SetActive(false);
			}
		} else {
			if (!fallingSand.activeSelf) {
				fallingSand.SetActive(true);
			}
		}
	}

	// Updates hearts.
	public void UpdateHearts() {
		// Lose the link if player dies.
		if (!playerController) {
			if (GameObject.FindWithTag("Player")) {
				playerController = GameObject.FindWithTag("Player").GetComponent<PlayerController>();
			}
			return;
		}

		// Change the health panel if necessary
		if (lastHealthUpdate != playerController.health) {
			// Whichever set is not used is hidden.
			if (playerController.maxHealth <= 100) {
				UpdateHealthBar(heartContainers);
				foreach (GameObject heart in heartContainersBig) {
					heart.GetComponent<Image>().color = Color.clear;
				}
			} else {
				UpdateHealthBar(heartContainersBig);
				foreach (GameObject heart in heartContainers) {
					heart.GetComponent<Image>().color = Color.clear;
				}
			}
		}
	}

	// Run through the hearts and adjust their shapes.
	public void UpdateHealthBar(List<GameObject> heartList) {
		// Loop through the heart containers and check how far the player is in them
		float maxHealth = 0;
		// Each container holds 20 health. Example, health 47 and max 100: containers 1 and 2 are
		// full, 3 gets groups[2] since 7 remains, 4 and 5 are empty containers, 6 on are
		// transparent, and lastDamageable ends at 2.
		int heartCounter = 0;
		int lastDamageable = -1;
		bool wasDamaged = false;
		foreach (GameObject heartContainer in heartList) {
			heartCounter += 1;
			Image heart = heartContainer.GetComponent<Image>();
			string oldSpriteName = string.Empty;
			if (heart.sprite) { oldSpriteName = heart.sprite.name; }
			heart.color = Color.white;
			// Containers after the tenth use the top row sprites.
			Sprite[] groups = heartCounter > 10 ? topHearts : hearts;
			if (maxHealth + 20 <= playerController.health) {
				// If player is above the max health for the container, fill it out.
				heart.sprite = groups[0];
				maxHealth += 20;
				lastDamageable += 1;
			} else {
				// Else change the heart's shape.
				if (playerController.health - maxHealth > 15) {
					heart.sprite = groups[0];
					lastDamageable += 1;
				} else if (playerController.health - maxHealth > 10) {
					heart.sprite = groups[1];
					lastDamageable += 1;
				} else if (playerController.health - maxHealth > 5) {
					heart.sprite = groups[2];
					lastDamageable += 1;
				} else if (playerController.health - maxHealth > 0) {
					heart.sprite = groups[3];
					lastDamageable += 1;
				} else if (heartCounter * 20 <= playerController.maxHealth) {
					heart.sprite = groups[4];
				} else {
					// Containers past max health are made fully transparent and skip the animation
					// check.
					heart.color = new Color(1f, 1f, 1f, 0f);
					continue;
				}
				// Moving the running total to the current health leaves no surplus for later
				// containers, so they fall to the empty or hidden cases.
				maxHealth = playerController.health;
			}

			// If the heart class changed, animate the changes.
			if (heart.sprite != groups[4]) {
				// Old and new sprite names are compared in string order: an old name sorting
				// before the new one bounces, one sorting after plays the change trigger. A
				// container with no sprite before has an empty old name and so bounces.
				int comparison = oldSpriteName.CompareTo(heart.sprite.name);
				if (comparison < 0) {
					heartContainer.GetComponent<Animator>().SetTrigger("HeartsBounce");
					wasDamaged = true;
				} else if (comparison > 0) {
					heartContainer.GetComponent<Animator>().SetTrigger("HeartsChange");
					wasDamaged = true;
				}
			}
		}

		// If we didn't animate the potentially damageable heart, animate it now.
		if (!wasDamaged && lastDamageable != -1 && lastHealthUpdate > playerController.health) {
			// Covers a loss that changes no sprite, for example 20 to 19 still shows a full first
			// heart, so the last heart holding health bounces.
			heartList[lastDamageable].GetComponent<Animator>().SetTrigger("HeartsBounce");
			wasDamaged = true;
		}
		
		// Stored so UpdateHearts skips redraws until health changes.
		lastHealthUpdate = playerController.health;
	}

	// Prep the popup.
	public void ShowPopup(string name, string text) {
		// The popup object is found by name on each call and needs a Text and an Animator.
		GameObject.Find(name).GetComponent<Text>().text = text;
		GameObject.Find(name).GetComponent<Animator>().Play("PopupText");
	}
}
