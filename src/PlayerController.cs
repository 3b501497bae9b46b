/*
 * Drives the player character: Update reads per-frame input (potion, roll, weapon choice, charging
 * and releasing attacks), while FixedUpdate applies movement, rolling, knockback, slowdown, hit
 * tint, aiming and damage-over-time ticks. Damage arrives through trigger contacts, DOT ticks and
 * direct calls to Damage, which also handles death. The primary weapon, an optional secondary and
 * a backup secondary are all instantiated under the weapon pivot. Switching between them shows one
 * and parents a sheathed copy of the other to the head. Each timed status keeps a matching
 * StatusIcon, and AdjustStatusIcons spreads these in an arc.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PlayerController : MonoBehaviour {
	[Header("Stats")]
	public float speed;
	public float maxHealth;
	public float health;
	public float eyesMovement = 0.07f;

	public float agility = 0;
	public int maxPotions;
	public int potions;
	public float potionHeal;
	public bool godMode = false;

	[Header("Weapon")]
	public GameObject startWeapon;
	public int startWeaponGrade = 0;
	public GameObject startSecondary;
	public GameObject secondaryBackUp;
	
	protected GameObject weaponPivot;
	protected WeaponAim weaponAim;
	protected GameObject hiddenWeapon;
	protected GameObject hiddenSecondary;
	
	[Header("Ability")]
	public float rollDuration;
	public float rollSpeedMultiplyer;
	public float rollRecharge;
	
	/// <summary>
	/// Zero means a roll was requested but FixedUpdate has not yet picked its direction.
	/// </summary>
	protected float rollStartedTs = 0;
	protected float lastRollStartedTs = 0;
	protected Vector2 rollDirection;
	public bool isRolling = false;
	
	[Header("Misc")]
	public Sprite deadSprite;
	public Sprite deadEyes;
	/// <summary>
	/// Starts far in the past so the hit tint is not shown at spawn.
	/// </summary>
	public float lastDamageTS = -100;
	public AudioClip[] painSounds;

	public GameObject weapon;
	public WeaponController weaponController;
	public GameObject secondaryWeapon;
	public SecondaryWeaponController secondaryWeaponController;
	protected GameObject secondaryBackUpWeapon;
	protected SecondaryWeaponController secondaryBackUpWeaponController;
	
	protected Camera mainCamera;
	protected GameObject head;
	protected GameObject helmet;
	protected GameObject eyes;
	
	// pointing for eyes
	protected bool isMoving = false;
	protected bool isHeadingRight = false;
	protected float moveChangedTS = 0;
	public bool isRotating = false;

	public int hitNo = 0;
	
	protected DustSpawner dustSpawner;
	protected SplashSpawner splashSpawner;
	
	public bool isDead = false;
	protected float lastDeathTS = 0;
	protected float deathAngle;

	// dmg over time
	protected List<DOT> DOTs;
	protected List<StatusIcon> statusIcons;
	protected Transform statusIconsPivot;
	public GameObject statusIconObject;
	
	// throw back on traps and AOE
	protected Vector3 throwBackDirection;
	protected float throwBackSpeed = 0;
	protected float throwBackFinishTS = 0;
	
	// speed reduction from AOE
	protected float speedReduction = 0;
	protected float speedReductionFinishTS = 0;

	public int healthUpgradesDropped = 0;
	public int speedUpgradesDropped = 0;
	public int agilityUpgradesDropped = 0;
	public int potionsUpgradesDropped = 0;

	/// <summary>
	/// weaponPivot must be found before SetWeapon and SetSecondary, which parent new weapons to it.
	/// </summary>
	protected void Start () {
		mainCamera = GameObject.FindWithTag("MainCamera").GetComponent<Camera>();
		head = transform.FindChild("PlayerHead").gameObject;
		eyes = head.transform.FindChild("Eyes").gameObject;
		helmet = head.transform.FindChild("Helmet").gameObject;
		weaponPivot = transform.FindChild("PlayerWeaponPivot").gameObject;

		SetWeapon(startWeapon, startWeaponGrade);
		
		SetSecondary(secondaryBackUp, -1, true);
		if (startSecondary) {
			SetSecondary(startSecondary);
		}

		weaponAim = weaponPivot.GetComponent<WeaponAim>();

		// Range(0, 100) on ints yields 0 to 99, so 51 of the 100 values pick 270 and 49 pick 90.
		deathAngle = UnityEngine.Random.Range(0, 100) <= 50 ? 270 : 90;

		splashSpawner = GetComponent<SplashSpawner>();
		dustSpawner = GetComponent<DustSpawner>();
		
		health = maxHealth;
		
		DOTs = new List<DOT>();
		statusIcons = new List<StatusIcon>();
		statusIconsPivot = transform.FindChild("StatusIconsPivot");
	}

	/// <summary>
	/// Runs in a fixed order: level-finish spin or death pose (either ends the step), then roll,
	/// slowdown expiry, knockback or input movement, hit tint, aiming, icon layout and DOT ticks.
	/// </summary>
	protected void FixedUpdate () {		
		isRotating = false;
		
		if (GameController.Instance.isControlDisabled()) {
			if (GameController.Instance.isFinishingLevel) {
				transform.position = Vector3.Lerp(transform.position, PortalBehaviour.Instance.transform.position, Time.fixedDeltaTime * 8);
				float spinDuration = GameController.Instance.regularFinishingDuration;
				float spinSpeedFactor = Mathf.Lerp(0.3f, 1, (Time.time - GameController.Instance.levelFinishedTS) / spinDuration);
				// At full speed factor the head turns 12 full circles over spinDuration; the
				// factor ramps from 0.3 to 1 over that time, and Lerp clamps it at 1 afterwards.
				float spinAngle = 360f * 12 / spinDuration * Time.fixedDeltaTime * spinSpeedFactor;
				head.transform.Rotate(0, 0, spinAngle);
				weaponPivot.transform.Rotate(0, 0, spinAngle);
				
				isRotating = true;
			}
			return;
		}
		
		if (isDead) {
		    Vector3 angles = head.transform.rotation.eulerAngles;
		    // The Lerp weight is the time since death, so the head settles at deathAngle within
		    // one second.
		    float curAngle = Mathf.Lerp(angles.z, deathAngle, Time.time - lastDeathTS);
		    head.transform.rotation = Quaternion.Euler(new Vector3(0, 0, curAngle));

			helmet.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1);
			eyes.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1);
			
			return;
		}

		if (isRolling && rollStartedTs != 0) { //for rotation visuals on PlayerHead only
			if (Time.time - rollStartedTs < rollDuration) {
				// Splits one full turn across the roll's fixed steps, e.g. rollDuration 0.5 at
				// 0.02 s steps gives 25 steps of 14.4 degrees.
				float step = 360 / (rollDuration / Time.fixedDeltaTime);
				head.transform.Rotate(new Vector3(0, 0, rollDirection.x > 0 ? -step : step));
				transform.Translate(rollDirection * GetRealSpeed() * rollSpeedMultiplyer / 1000);
			} else {
				isRolling = false;
				rollStartedTs = 0;
			}
		}

		// Calling RemoveStatusIcon every step after expiry does nothing once the icon is gone.
		if (Time.time > speedReductionFinishTS) { // speedreduction by ex 'TOXIC FOG'
			speedReduction = 0;
			RemoveStatusIcon("Speed reduction");
		}

		// Knockback replaces player input entirely until it ends.
		if (Time.time < throwBackFinishTS) {
			dustSpawner.SetDPSToHigh();

			transform.Translate(throwBackDirection.normalized * throwBackSpeed / 1000);
		} else {
			float vertical = Input.GetAxis("Vertical");
			float horizontal = Input.GetAxis("Horizontal");

			if (vertical != 0 || horizontal != 0)
			{
				dustSpawner.SetDPSToHigh();
			}
			else
			{
				dustSpawner.SetDPSToNull();
			}

			Vector2 movement = new Vector2(horizontal, vertical);
			// Normalizing keeps diagonal input from being faster than straight input.
			movement.Normalize();
				
			// A roll requested in Update takes its direction from the current input; with no input
			// the request is dropped and the roll recharge is not used up.
			if (isRolling && rollStartedTs == 0) { //set direction to roll from vertical and horinzontal
				if (movement.magnitude > 0) {
					rollStartedTs = Time.time;
					lastRollStartedTs = rollStartedTs;
					rollDirection = movement;
				} else {
					isRolling = false;
				}
			}
			if (!isRolling) {
				HeadLean(movement);
				transform.Translate(movement * GetRealSpeed() / 1000);
			}
		}
		
		if (Time.time < lastDamageTS + 0.5f) {
			// Green and blue rise from 0.6 back to 1 over half a second, e.g. 0.25 s after a hit
			// the tint is (1, 0.8, 0.8).
			float flashTint = Mathf.Lerp(0.6f, 1, (Time.time - lastDamageTS) / 0.5f);
			helmet.GetComponent<SpriteRenderer>().color = new Color(1, flashTint, flashTint);
			eyes.GetComponent<SpriteRenderer>().color = new Color(1, flashTint, flashTint);
		} else {
			helmet.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1);
			eyes.GetComponent<SpriteRenderer>().color = new Color(1, 1, 1);	
		}
		
		UpdateDirection();
		AdjustStatusIcons();
		CheckDOTDamage();
	}
	
	/// <summary>
	/// Multiplies the weapon penalty and the slowdown as fractions, e.g. speed 100, penalty 0.2 and
	/// reduction 0.5 give 100 * 0.8 * 0.5 = 40.
	/// </summary>
	public float GetRealSpeed() {
		return speed * (1 - weaponController.GetPenalty()) * (1 - speedReduction);
	}

	protected void Update () {
		if (GameController.Instance.isControlDisabled() || isDead || isRolling)
			return;
		
		if (Input.GetKeyDown(KeyCode.F) || GamepadHelper.DrinkPotion())
		{
			if (!GameController.Instance.ClicksDisabled()) {
				UsePotion();
			}
		}

		// The recharge is measured from when the previous roll actually started, not from when it
		// was requested.
		if (Input.GetKeyDown(KeyCode.E) && (Time.time - lastRollStartedTs) > rollRecharge) {
			isRolling = true;
		}
		
		if (Input.GetKeyDown(KeyCode.Mouse0) || GamepadHelper.Charge())
		{
			selectedWeapon = 1;
		}

		if (Input.GetKeyDown(KeyCode.Mouse1) || GamepadHelper.SecondaryCharge())
		{
			selectedWeapon = 2;
		}
		
		// Called every frame, so the shown weapon follows the last mouse button or gamepad trigger
		// pressed.
		if (selectedWeapon == 1) {	
			HideSecondary();
		} else {
			DrawSecondary();
		}
		
		// Holding charges the primary if it is idle; on release, a charging or charged weapon
		// attacks once if its isAttackAllowed flag is false, and each such release counts in
		// hitNo.
		if ((Input.GetKey(KeyCode.Mouse0) && !GameController.Instance.ClicksDisabled()) || GamepadHelper.Charge()) {
			if (!weaponController.IsActive()) {
				weaponController.Charge();
			}
		} else if (weaponController.isCharged || weaponController.isCharging){
			if (!weaponController.isAttackAllowed) {
				weaponController.Attack();
				hitNo++;
			}
		}

		// Holding charges the secondary when it is available, otherwise the backup; on release,
		// whichever has a positive chargeState attacks, checked in that order.
		if ((Input.GetKey(KeyCode.Mouse1) && !GameController.Instance.ClicksDisabled()) || GamepadHelper.SecondaryCharge())
		{
			if (IsSecondaryAvailable()) {
				if (!secondaryWeaponController.IsActive()) {
					secondaryWeaponController.Charge();
				}
			} else {
				if (!secondaryBackUpWeaponController.IsActive()) { 
					secondaryBackUpWeaponController.Charge();
				}
			}
		} else if (IsSecondaryAvailable() && secondaryWeaponController.chargeState > 0) {
			secondaryWeaponController.Attack();
		} else if (secondaryBackUpWeaponController.chargeState > 0) {
			secondaryBackUpWeaponController.Attack();
		}
	}

	private int selectedWeapon = 1;
	
	protected void DrawSecondary() {
		// Leaves the primary visible while its attack is still running.
		if (weaponController.isAttackLaunched)
			return;
		
		// The sheathed copy is made once and reused until HideSecondary or SetWeapon destroys it;
		// it takes the primary's current grade.
		if (!hiddenWeapon) {
			hiddenWeapon = Instantiate(weaponController.sheathedObject, head.transform.position, head.transform.rotation) as GameObject;
			hiddenWeapon.transform.parent = head.transform;
			hiddenWeapon.GetComponent<SheathedWeaponBehaviour>().grade = weaponController.currentGradeId;
		}
		
		weapon.SetActive(false);
		
		if (hiddenSecondary) {
			Destroy(hiddenSecondary);
		}
		
		if (IsSecondaryAvailable()) {
			// Switching only when the object is inactive makes Draw run once per switch rather
			// than every frame.
			if (!secondaryWeapon.activeSelf) {
				secondaryWeapon.SetActive(true);
				secondaryWeaponController.Draw();
				secondaryBackUpWeapon.SetActive(false);
			}
		} else {
			if (!secondaryBackUpWeapon.activeSelf) {
				secondaryBackUpWeapon.SetActive(true);
				secondaryBackUpWeaponController.Draw();
				if (secondaryWeapon)
					secondaryWeapon.SetActive(false);
			}
		}
	}
	
	/// <summary>
	/// Mirror of DrawSecondary: waits for any running secondary or backup attack, then shows the
	/// primary, hides both secondaries, and sheathes the secondary on the head if one exists.
	/// </summary>
	protected void HideSecondary() {
		if (secondaryWeapon && secondaryWeapon.activeSelf && secondaryWeaponController.isAttackLaunched)
			return;
		if (secondaryBackUpWeapon.activeSelf && secondaryBackUpWeaponController.isAttackLaunched)
			return;
		
		if (!weapon.activeSelf) {
			weapon.SetActive(true);
			weaponController.Draw();			
		}
		
		if (secondaryWeapon)
			secondaryWeapon.SetActive(false);
		secondaryBackUpWeapon.SetActive(false);
		
		if (hiddenWeapon) {
			Destroy(hiddenWeapon);
		}
		
		if (secondaryWeapon && !hiddenSecondary) {
			hiddenSecondary = Instantiate(secondaryWeaponController.sheathedObject, head.transform.position, head.transform.rotation) as GameObject;
			hiddenSecondary.transform.parent = head.transform;
		}
	}
	
	/// <summary>
	/// Fires every physics step while overlapping, so each source's damaging flag limits how often
	/// it can hit.
	/// </summary>
	protected void OnTriggerStay2D(Collider2D other) {
		if (isRolling) //immune during ability
			return;
		
		if (other.gameObject.tag == "EnemyWeapon") {
			EnemyBehaviour enemyBehaviour = other.gameObject.GetComponentInParent<EnemyBehaviour>();
			if (enemyBehaviour.isDamaging) {
				enemyBehaviour.DealDamage();
			}
		} else if (other.gameObject.tag == "Trap") {
			TrapBehaviour trap = other.gameObject.GetComponentInParent<TrapBehaviour>();
			if (trap.isDamaging) {
				Damage(trap.damage, trap.displayName);
				// Clearing the trap's flag stops the same activation from hitting again on the
				// next step.
				trap.isDamaging = false;
				
				if (trap.throwbackSpeed != 0) {
					// Points from the trap to the player, so the knockback pushes away from the
					// trap.
					Vector3 direction = transform.position - trap.gameObject.transform.position;
					ThrowBack(direction, trap.throwbackSpeed, trap.throwbackDuration);
				}
			}
		} else if (other.gameObject.tag == "AOE") {
			AOEBehaviour aoe = other.GetComponentInParent<AOEBehaviour>();
			// The player is added to aoe.damaged before Damage is called.
			if (aoe.isDamaging(gameObject)) {
				aoe.damaged.Add(gameObject);

				Damage(aoe.damage, aoe.owner);
			}
		}
	}

	protected void UpdateDirection() {
		Vector3 target;
		Vector2 toTarget;
		Vector3 gamepadAim = GamepadHelper.GetAim();
		// A nonzero gamepad stick takes priority over the mouse cursor.
		if (gamepadAim.magnitude > 0) {
			target = transform.position + gamepadAim;
		} else {
			target = mainCamera.ScreenToWorldPoint(Input.mousePosition);
		}
		// Assigning to a Vector2 drops z, so the camera depth from ScreenToWorldPoint does not
		// shrink the horizontal component used for the eyes.
		toTarget = target - transform.position;
		weaponAim.SetTargetPosition(target);
		transform.FindChild("PlayerTargetPivot").GetComponent<WeaponAim>().SetTargetPosition(target);
		
		float magnitude = Mathf.Sqrt(toTarget.x * toTarget.x + toTarget.y * toTarget.y);
		float normX = toTarget.x / magnitude;
		// Eyes shift toward the target and narrow by up to 10%, e.g. a target straight right gives
		// x offset 0.07 and x scale 0.9.
		eyes.transform.localPosition = new Vector2(eyesMovement * normX, 0);
		eyes.transform.localScale = new Vector3(1 - 0.1f * Mathf.Abs(normX), 1, 1);
	}
	
	/// <summary>
	/// moveChangedTS is reset whenever the player starts, stops or turns, and the Lerp weight is
	/// the time since then, so each new tilt is reached within one second.
	/// </summary>
	protected void HeadLean(Vector3 movement) {	
		if (movement.magnitude > 0.5f) {
			if (isMoving == false) {
				moveChangedTS = Time.time;
			}
			isMoving = true;
		} else {
			if (isMoving == true) {
				moveChangedTS = Time.time;
			}
			isMoving = false;
		}
		
		// Purely vertical movement keeps the last facing.
		if (movement.x > 0) {
			if (isHeadingRight == false) {
				moveChangedTS = Time.time;
			}
			isHeadingRight = true;
		} else if (movement.x < 0) {
			if (isHeadingRight == true) {
				moveChangedTS = Time.time;
			}
			isHeadingRight = false;
		}
		
		Quaternion rotation;
		if (isMoving == false) {
			rotation = Quaternion.Euler(0, 0, 0);
		} else if (isHeadingRight) {
			rotation = Quaternion.Euler(0, 0, -5);
		} else {
			rotation = Quaternion.Euler(0, 0, 5);			
		}

		head.transform.rotation = Quaternion.Lerp(head.transform.rotation, rotation, Time.time - moveChangedTS);
	}
	
	/// <summary>
	/// Death ends at the first hit that brings health to zero or below; later hits only spawn a
	/// splash.
	/// </summary>
	public void Damage(float dmg, string killer = "", bool isDOTdamage = false) {
		if (isDead) {
			splashSpawner.SpawnSmallSplash();
			return;
		}
		
		// God mode skips only the health loss; the tint, statistic and sound still happen.
		if (!godMode) {
			health -= dmg;
		}
		lastDamageTS = Time.time;
		
		StatisticsHelper.Instance.UpdateMetric("Damage received", dmg, 0);

		// DOT ticks are silent so frequent ticks do not repeat the pain sound.
		if (!isDOTdamage) {
			GetComponent<AudioSource>().PlayOneShot(painSounds[UnityEngine.Random.Range(0, painSounds.Length)]);
		}

		if (health <= 0) {
			isDead = true;
			lastDeathTS = Time.time;
			
			splashSpawner.SpawnBigSplash();
			
			// An empty killer name skips the per-killer statistic but is still passed to
			// PlayerDead.
			if (killer != String.Empty) {
				StatisticsHelper.Instance.UpdateMetric("Killed by :" + killer, 1, 1);
			}
			
			GameController.Instance.PlayerDead(killer);

			Destroy(weapon);
			Destroy(secondaryWeapon);
			Destroy(secondaryBackUpWeapon);
			dustSpawner.SetDPSToNull();

			// set dead icon
			if (deadSprite) {
				helmet.GetComponent<SpriteRenderer>().sprite = deadSprite;
				eyes.SetActive(false);
			} else if (deadEyes) {
				eyes.GetComponent<SpriteRenderer>().sprite = deadEyes;
			}
		} else {
			splashSpawner.SpawnSmallSplash();
			
			// e.g. with maxHealth 10 the potion hint shows once health is 3 or less.
			if (health <= maxHealth * 0.3f) {
				AdviceHelper.Instance.ShowAdvice("PotionHint");
			}
		}
		
		RTInterface.Instance.UpdateHearts();
	}
	
	public void Upgrade(
		float healthUpgrade, 
		float agilityUpgrade, 
		float speedUpgrade, 
		float morePotions, 
		float potionsUpgrade,
		float repair,
		float ammo
 	) {			
		if (healthUpgrade > 0) {
			RTInterface.Instance.ShowPopup("HeartsPopup","one more heart");
			maxHealth += healthUpgrade;
			health += healthUpgrade;
			RTInterface.Instance.UpdateHearts();
		}
		
		if (agilityUpgrade > 0) {
			RTInterface.Instance.ShowPopup("UpgradePopup", "agility improved");
			agility += agilityUpgrade;
		}
		
		if (speedUpgrade > 0) {
			RTInterface.Instance.ShowPopup("UpgradePopup", "speed improved");
			speed += speedUpgrade;
		}
		
		// Both counts are added before clamping, so a larger bottle and extra potions from one
		// call can fill together.
		maxPotions += (int)potionsUpgrade;
		potions += (int)morePotions;
		
		if (potions > maxPotions) {
			potions = maxPotions;
		}
		
		// When both potion fields are positive, only the larger-bottle popup is shown.
		if (potionsUpgrade > 0) {
			RTInterface.Instance.ShowPopup("PotionsPopup", "larger bottle");
		} else if (morePotions > 0) {
			RTInterface.Instance.ShowPopup("PotionsPopup", "two potions");
		}

		if (repair > 0) {
			// Below 75% of the weapon's resource, repair restores repair percent of it, e.g.
			// resource 100, current 50 and repair 30 give 80 and a "30% repaired" popup; overshoot
			// is clamped to full.
			if (weaponController.currentResource < weaponController.resource * 0.75f) {
				weaponController.currentResource += Mathf.Floor(weaponController.resource * (repair / 100));
				if (weaponController.currentResource > weaponController.resource) {
					weaponController.currentResource = weaponController.resource;
					RTInterface.Instance.ShowPopup("WeaponPopup", "fully repaired");
				} else {
					RTInterface.Instance.ShowPopup("WeaponPopup", repair + "% repaired");
				}
				
				AdviceHelper.Instance.ShowAdvice("Repair");
				
			} else {
				int prevGrade = weaponController.currentGradeId;
				
				weaponController.Upgrade();
				
				// An unchanged grade after Upgrade means it could not upgrade, so the weapon is
				// refilled instead; a new grade starts at 25% of its resource.
				if (prevGrade == weaponController.currentGradeId) {
					weaponController.currentResource = Mathf.Floor(weaponController.resource);
					AdviceHelper.Instance.ShowAdvice("Repair");
					RTInterface.Instance.ShowPopup("WeaponPopup", "fully repaired");
				} else {
					weaponController.currentResource = Mathf.Floor(weaponController.resource * 0.25f);
					AdviceHelper.Instance.ShowAdvice("RepairUpgrade");
					RTInterface.Instance.ShowPopup("WeaponPopup", "upgraded");
				}
			}
		}
		
		if ((ammo > 0) && secondaryWeaponController.isRechargable) {
			// Adds ammo percent of maxAmmo, floored, e.g. maxAmmo 10 and ammo 25 give 2.
			int addedAmmo = Mathf.FloorToInt(secondaryWeaponController.maxAmmo * ammo / 100);
			
			secondaryWeaponController.currentAmmo += addedAmmo;
			RTInterface.Instance.ShowPopup("SecondaryPopup", addedAmmo + " " + secondaryWeaponController.ammoName);
		}
	}
	
	public void UsePotion() {
		if (potions == 0)
			return;
		
		potions --;
		HealPercent(potionHeal);
		StatisticsHelper.Instance.UpdateMetric("Potions drank", 1, 0);
		
		transform.FindChild("Sound_PotionDrink").gameObject.GetComponent<AudioSource>().Play();
	}
	
	public void HealPercent(float percent) {
		// Mathf.Round sends halves to the even number, e.g. 25% of 10 is 2.5 and heals 2.
		float heal = Mathf.Round(maxHealth * (percent / 100));
		
		float prevHealth = health;
		health += heal;		
		if (health > maxHealth) {
			health = maxHealth;
			RTInterface.Instance.ShowPopup("HeartsPopup", "fully healed");
		} else {
			RTInterface.Instance.ShowPopup("HeartsPopup", percent + "% healed");
		}
		
		// Records the health actually gained after clamping, e.g. maxHealth 12, health 10 and a
		// 3-point heal record 2.
		StatisticsHelper.Instance.UpdateMetric("Health recovered", health - prevHealth, 0);
		RTInterface.Instance.UpdateHearts();
	}

	// DOTs
	protected void CheckDOTDamage() {
		// Iterates over a copy so expired entries can be removed from DOTs mid-loop.
		List<DOT> toRemove = new List<DOT>();
		toRemove.AddRange(DOTs);
		foreach (DOT dot in toRemove) {
			float dotDamage = dot.GetDamage();
			if (dotDamage == -1) {
				DOTs.Remove(dot);
				RemoveStatusIcon(dot.type);
				Debug.Log("Removing " + dot.type);
			} else if (dotDamage > 0) {
				// A tick that kills the player leaves later ticks in the loop hitting a dead
				// player, which only spawns splashes.
				Damage(dotDamage, dot.owner, true);
			}
		}
	}
	
	public void ThrowBack(Vector3 direction, float speed, float duration) {
		// Zeroing z keeps the push in the 2D plane; FixedUpdate normalizes the direction, so only
		// speed sets the rate. A later call replaces any knockback in progress.
		direction.z = 0;
		
		throwBackDirection = direction;
		throwBackSpeed = speed;
		throwBackFinishTS = Time.time + duration;
	}
	
	/// <summary>
	/// Keeps at most one DOT and one status icon per type; a repeat is merged into the existing one
	/// through DOT.Update.
	/// </summary>
	public void AddDOT(string type, float duration, float interval, float damage, string owner) {
		StatisticsHelper.Instance.UpdateMetric("DOTs received", 1, 0);
		
		if (CheckForDOTType(type)) {
			Debug.Log("Existing DOT");
			DOT foundDot = FindDOT(type);			
			foundDot.Update(duration, interval, damage, owner);
		} else {
			Debug.Log("New DOT");
			
			DOT dot = new DOT(type, duration, interval, damage, owner);
			DOTs.Add(dot);
			AddStatusIcon(dot.type, dot.icon);
		}
	}
	
	public DOT FindDOT(string type) {
		foreach (DOT dot in DOTs) {
			if (dot.type == type) {
				return dot;
			}
		}
		return null;
	}
	
	protected bool CheckForDOTType(string type) {
		foreach (DOT dot in DOTs) {
			if (dot.type == type) {
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// The value works as a fraction in GetRealSpeed, e.g. 0.4 leaves 60% of speed.
	/// </summary>
	public void AddSpeedReduction(float percent, float duration) {		
		if (speedReduction == 0) {
			speedReduction = percent;
			speedReductionFinishTS = Time.time + duration;
			
			AddStatusIcon("Speed reduction", AdditionalSpritesHelper.Instance.icon_slow);
		} else {
			// While a slowdown is active, the stronger one is kept and the new duration is added
			// to the remaining time.
			speedReduction = Mathf.Max(speedReduction, percent);
			speedReductionFinishTS += duration;
		}
	}
	
	protected void AddStatusIcon(string name, Sprite icon) {
		StatusIcon statusIcon = new StatusIcon(name, icon);
		statusIcon.obj = Instantiate(statusIconObject, statusIconsPivot.position, statusIconsPivot.rotation) as GameObject;
		statusIcon.obj.transform.parent = statusIconsPivot;
		statusIcon.obj.GetComponent<StatusIconBehaviour>().SetIcon(statusIcon.icon);
		
		statusIcons.Add(statusIcon);
	}
	
	/// <summary>
	/// Returning right after Remove keeps the foreach from continuing over the changed list; only
	/// the first icon with the name is removed.
	/// </summary>
	protected void RemoveStatusIcon(string name) {
		foreach (StatusIcon statusIcon in statusIcons) {
			if (statusIcon.name == name) {
				statusIcons.Remove(statusIcon);
				statusIcon.Destroy();
				return;
			}
		}
	}
	
	protected void AdjustStatusIcons() {
		float MINIMUM_ANGLE_DIFFERENCE = 30;
		
		// Centers the icons on angle zero at 30 degrees apart, e.g. three icons get -30, 0 and 30,
		// and one icon gets 0.
		float span = (statusIcons.Count - 1) * MINIMUM_ANGLE_DIFFERENCE;
		float min = -span / 2;
		
		int index = 0;
		foreach (StatusIcon statusIcon in statusIcons) {
			StatusIconBehaviour behaviour = statusIcon.obj.GetComponent<StatusIconBehaviour>();
			behaviour.angle = min + index * MINIMUM_ANGLE_DIFFERENCE;
			
			index ++;
		}
	}

	public void ChangeWeapon(GameObject newWeapon, int grade, float resource = -1) {			
		Destroy(weapon);
		
		SetWeapon(newWeapon, grade, resource);
	}

	/// <summary>
	/// Destroying hiddenWeapon makes the next DrawSecondary sheathe the new weapon instead of the
	/// old one.
	/// </summary>
	protected virtual GameObject SetWeapon(GameObject newWeapon, int grade, float resource = -1) {		
		GameObject weaponObj = Instantiate(newWeapon, weaponPivot.transform.position, weaponPivot.transform.rotation) as GameObject;
		weaponObj.transform.parent = weaponPivot.transform;
		
		weapon = weaponObj;
		Destroy(hiddenWeapon);
		
		weaponController = weaponObj.GetComponent<WeaponController>();
		weaponController.ChangeToGrade(grade);
		// The default of -1 keeps whatever resource the prefab and grade give.
		if (resource > -1) {
			weaponController.currentResource = resource;
		}
		
		return weaponObj;
	}
	
	public void ChangeSecondary(GameObject newSecondary, int ammo = -1) {		
		Destroy(secondaryWeapon);
		
		SetSecondary(newSecondary, ammo);
	}
	
	public virtual GameObject SetSecondary(GameObject newSecondary, int ammo = -1, bool isBackUp = false) {
		GameObject weap = Instantiate(newSecondary, weaponPivot.transform.position, weaponPivot.transform.rotation) as GameObject;
		weap.transform.parent = weaponPivot.transform;
		
		if (isBackUp) {
			secondaryBackUpWeapon = weap;
			secondaryBackUpWeaponController = weap.GetComponent<SecondaryWeaponController>();
		} else {
			// Picking up a primary secondary hides the backup, which therefore has to exist
			// already. Start creates it before startSecondary for this reason.
			secondaryBackUpWeapon.SetActive(false);
		
			Destroy(hiddenSecondary);
			secondaryWeapon = weap;
			secondaryWeaponController = weap.GetComponent<SecondaryWeaponController>();
			
			// With the default of -1 the secondary keeps the ammo set on its prefab.
			if (ammo != -1) {
				secondaryWeaponController.currentAmmo = ammo;
			}
		}
		
		return weap;
	}
	
	/// <summary>
	/// Once destroyed, the object tests false, so IsSecondaryAvailable returns false and the backup
	/// takes over.
	/// </summary>
	public void DropSecondary() {
		Destroy(secondaryWeapon);
	}
	
	protected bool IsSecondaryAvailable()
	{
		if (!secondaryWeapon) {
			return false;
		}
		
		// A secondary still charging or attacking stays available even if that emptied its ammo.
		if (secondaryWeaponController.IsActive()) {
			return true;
		}
		
		if (secondaryWeaponController.isNeedAmmo && secondaryWeaponController.currentAmmo <= 0) {
			return false;
		}
		
		return true;
	}
}
