/*
 * Runs one enemy in a 2D Unity game. Each physics step first updates the visuals for death and
 * revive, the health-bar refill, the hit flash and the invisibility fade. It then picks one
 * behaviour: stunned or busy, evading, engaging, searching, looking around or wandering between
 * waypoints. After that it advances the claw attack. A raycast decides whether the player is seen;
 * losing sight leads to searching the last seen spot, then looking around, then wandering. Damage
 * from the player's weapon, traps and area effects goes through GetDamage, which may stun, enrage
 * or kill. Start must run first, because it caches the child objects, the health bar and the perk
 * lists that everything else reads.
 */
using UnityEngine;
using System.Collections.Generic;

public class EnemyBehaviour : MonoBehaviour
{
	/// <summary>
	/// Found by tag in Start. Sight, damage direction and slash placement all read this object's
	/// position.
	/// </summary>
	protected GameObject player;
	protected PlayerController playerController;
	public string displayName;
	public string className;
	public string unlock;
	public Sprite portrait;
	public Sprite menuPortrait;
	public string[] flavourLines;

	/// <summary>
	/// When set, UpdateAnimation mirrors the head's x scale toward the movement direction and
	/// changes the eye offset to match.
	/// </summary>
	public bool isNeedFlip = false;

	[Header("Stats")]
	public int level = 1;
	protected float expForLevel = 100;
	/// <summary>
	/// startingPerks is copied into activePerks. availablePerks seeds the pool that ActivatePerk
	/// draws from, and Start adds NightVision and Bribeable to that pool.
	/// </summary>
	protected int[] startingPerks = new int[]{};
	protected int[] availablePerks = new int[]{};
	public bool hasCustomAttack = false;

	public float viewDistance = 8f;
	public float eyesMove = 0.115f;
	public float eyesScale = 0.125f;
	/// <summary>
	/// Time of the last hit. DamageFlashUpdate tints only within 0.5 s of it, so -100 means no
	/// flash at startup.
	/// </summary>
	protected float flashStart = -100;
	public float healthBarPosition = -0.45f;
	/// <summary>
	/// Set by ForceRun. For 1 s afterwards, wandering runs at full speed and poison drops at its
	/// normal rate. -100 keeps the first wander slow.
	/// </summary>
	protected float runStartedTS = -100;
	/// <summary>
	/// Start overwrites this from speed: 100 / 1000 / 5 / 2 = 0.01, which is one tenth of a
	/// full-speed step.
	/// </summary>
	protected float stuckTreshold = 0.002f;
	/// <summary>
	/// CheckForStuck reports stuck once no step has moved farther than stuckTreshold for longer
	/// than this many seconds.
	/// </summary>
	protected float stuckTimeLimit = 0.1f;
	/// <summary>
	/// Fraction of maxHealth at or below which the Enraging perk triggers. For example, 0.25 of 200
	/// is 50.
	/// </summary>
	protected float enragedTreshold = 0.25f;
	protected float enragedDmgBonus = 1.5f;
	protected float evasionDuration = 0.3f;

	[Header("Leveling")]
	public float maxHealthAtLevel1;
	public float maxHealthAtLevel20;
	public float damageAtLevel1;
	public float damageAtLevel20;
	public float attackDelayAtLevel1;
	public float attackDelayAtLevel20;
	public float chargeDurationAtLevel1;
	public float chargeDurationAtLevel20;

	[Header("Death")]
	public bool isDead = false;
	public float maxHealth;
	protected float health;
	/// <summary>
	/// Set by both Die and Revive, so it marks the last death or revive. The fall, hop, health-bar
	/// refill and the half-second freeze in FixedUpdate are all timed from it.
	/// </summary>
	protected float lastDeathTS = -100;
	/// <summary>
	/// The player's hitNo for the swing that last hurt this enemy. A weapon collider stays in the
	/// trigger for many steps, so this lets one swing land only once.
	/// </summary>
	protected float lastHitNo;
	protected HealthBarBehaviour healthBar;
	public bool fallsOnDeath = true;
	public Sprite deadSprite;
	/// <summary>
	/// Saved in Die when deadSprite is set, and put back on the head by Revive.
	/// </summary>
	Sprite aliveSprite;
	float defaultHeadPosition;
	protected bool isRevived = false;

	protected Quaternion newHeadAngle;
	protected Quaternion lastHeadAngle;
	protected bool animationStarted;
	/// <summary>
	/// Regeneration waits regenerationDelay counted from this time.
	/// </summary>
	protected float lastDamageTakenTS;
	protected float lastTrapDamageTS;

	protected SplashSpawner splashSpawner;
	/// <summary>
	/// Health level below which the next small splash spawns. It starts at maxHealth - 35 and drops
	/// 35 for each splash.
	/// </summary>
	protected float healthToSpawnSplash;
	protected float splashSpawnDamageYield = 35;

	/// <summary>
	/// The enemy's own experience. Die adds to it and LevelUp spends it.
	/// </summary>
	protected float exp;

	public List<int> activePerks;
	protected List<int> availablePerksList;

	/// <summary>
	/// Movement divides by 1000, so 100 moves 0.1 units per physics step.
	/// </summary>
	public float speed = 100;

	[Header("Attack")]
	public AudioClip[] attackSounds;
	protected bool isAttackSoundLaunched = false;
	public float damage = 15;
	public float attackDistance = 1.5f;
	public float attackDelay = 2f;
	public float chargeDuration = 0.6f;
	public float attackDuration = 0.4f;
	/// <summary>
	/// The claw swings from +arc/2 to -arc/2, mirrored for the left claw. With 180 that is +90 to
	/// -90 degrees.
	/// </summary>
	public float attackArc = 180;
	protected GameObject leftClawPivot;
	protected GameObject rightClawPivot;
	/// <summary>
	/// toTarget as captured when the swing launches. The sign of its x picks the claw for the whole
	/// swing.
	/// </summary>
	protected Vector3 attackDirection;
	protected bool isAttackLaunched;
	protected float attackLaunchedTS;
	protected bool isAttackingRight;
	protected bool isAttackingLeft;

	/// <summary>
	/// Set when a swing ends, so attackDelay counts from the end of the swing, not its start.
	/// </summary>
	protected float lastAttackTS;

	[Header("Animation")]
	public GameObject slash;
	protected GameObject head;
	protected GameObject eyes;
	protected DustSpawner dustSpawner;
	protected GameObject bagPivot;
	protected bool isCarryingBag;
	protected SpriteRenderer statusIcon;
	protected List<SpriteRenderer> spritesToFlash;

	[Header("Misc")]
	public bool isPlayerSeen;
	protected Vector3 lastSeenPlayerPosition;
	protected bool isSearching;
	protected bool isLooking;
	protected float lookingStartedTS;
	protected bool isWandering;
	protected Vector3 toTarget;
	/// <summary>
	/// While set, FixedUpdate skips behaviour, animation and poison. Die clears it.
	/// </summary>
	protected bool isBusy;
	protected bool isStunned;
	protected float stunFinishTS;
	protected GameObject currentWayPoint;
	protected List<GameObject> visitedWayPoints;
	protected Vector3 lastPosition;
	protected float lastStuckTS;
	/// <summary>
	/// isDamaging is raised during the swing phase until DealDamage sets damageDone, so the rest of
	/// that window does not raise it again.
	/// </summary>
	public bool isDamaging;
	public bool damageDone;
	protected bool isInvisible;
	protected float visibilityChangedTS;
	/// <summary>
	/// Filled in Start with the head, shadow, status icon and health-bar renderers.
	/// InvisibilityCheck fades all of them.
	/// </summary>
	protected List<SpriteRenderer> spritesToHide;
	protected float reviveDelay;
	/// <summary>
	/// Fraction of maxHealth restored by a perk revive. reviveDelay is the wait after death before
	/// that revive.
	/// </summary>
	protected float reviveHealth;
	protected float regenerationDelay;
	protected float regenerationPeriod;
	protected float healthPercentPerRegeneration;
	protected float nextRegeneration;
	protected bool isEnraged;
	protected float lastPoisonDroppedTS;
	protected float poisonDropDelay;
	protected GameObject poisonDrop;

	protected float lastDamageEffectTS;
	/// <summary>
	/// The DOT fields are shared by the poison and bleeding perks; each perk rolls DOTchance on its
	/// own.
	/// </summary>
	protected float DOTchance;
	protected float DOTduration;
	protected float DOTinterval;
	protected float DOTdamage;
	protected float throwBackChance;
	protected float throwBackSpeed;
	protected float throwBackDuration;
	protected float slowDownChance;
	protected float slowDownPenalty;
	protected float slowDownDuration;

	/// <summary>
	/// Percent chance, compared against Random.Range(0, 100), which yields 0 to 99.
	/// </summary>
	protected float evasionChance;
	protected bool isEvading = false;
	protected float evasionStartedTS;
	protected Vector2 evasionDirection;

	// Initialization
	protected virtual void Start()
	{
		// FindWithTag returns null when nothing is tagged Player, and the next line would then
		// throw.
		player = GameObject.FindWithTag("Player");
		playerController = player.GetComponent<PlayerController>();

		// The child names looked up here and below must exist in the prefab, or the .gameObject
		// access throws.
		head = transform.FindChild("EnemyHead").gameObject;
		eyes = head.transform.FindChild("EnemyEyes").gameObject;

		// Die calls EnemyDead and a perk revive calls EnemyRevived, so the controller's count
		// follows these calls.
		GameController.Instance.enemyCount++;

		GameObject initHealthGO = (GameObject) Instantiate(PrefabsHelper.Instance.healthBar, transform.position, transform.rotation);
		initHealthGO.transform.SetParent(transform);
		initHealthGO.transform.localPosition = new Vector3(0, healthBarPosition, 0);
		healthBar = initHealthGO.GetComponent<HealthBarBehaviour>();
		// Stats always start at the level-1 values whatever level says; LevelUp raises them later.
		maxHealth = maxHealthAtLevel1;
		health = maxHealth;
		healthBar.SetMax(maxHealth);
		healthBar.SetCurrent(maxHealth);

		damage = damageAtLevel1;
		chargeDuration = chargeDurationAtLevel1;
		attackDelay = attackDelayAtLevel1;

		GameObject initEnemyActivatorGO = (GameObject) Instantiate(PrefabsHelper.Instance.enemyActivator, transform.position, transform.rotation);
		initEnemyActivatorGO.transform.SetParent(transform);

		splashSpawner = GetComponent<SplashSpawner>();
		// With maxHealth 100, the first small splash spawns once health drops below 65.
		healthToSpawnSplash = maxHealth - splashSpawnDamageYield;

		lastSeenPlayerPosition = transform.position;
		isPlayerSeen = false;

		// With speed 100, one full step is 0.1 units and the threshold is 0.01.
		stuckTreshold = speed / 1000 / 5 / 2;

		defaultHeadPosition = head.transform.localPosition.y;
		visitedWayPoints = new List<GameObject>();

		dustSpawner = GetComponent<DustSpawner>();

		statusIcon = transform.FindChild("StatusIcon").gameObject.GetComponent<SpriteRenderer>();

		spritesToFlash = new List<SpriteRenderer>();
		spritesToFlash.AddRange(head.GetComponentsInChildren<SpriteRenderer>());

		spritesToHide = new List<SpriteRenderer>();
		spritesToHide.AddRange(spritesToFlash);
		spritesToHide.Add(transform.FindChild("shadow").GetComponent<SpriteRenderer>());
		spritesToHide.Add(transform.FindChild("StatusIcon").GetComponent<SpriteRenderer>());
		// The health bar's renderers are included, so an invisible enemy's bar fades with it.
		spritesToHide.AddRange(initHealthGO.GetComponentsInChildren<SpriteRenderer>());

		isCarryingBag = false;
		bagPivot = head.transform.FindChild("BagPivot").gameObject;
		bagPivot.SetActive(false);

		activePerks = new List<int>(startingPerks);
		availablePerksList = new List<int>(availablePerks);

		availablePerksList.Add((int)PerkType.NightVision);
		availablePerksList.Add((int)PerkType.Bribeable);

		// Starting perks are removed from the pool so ActivatePerk never hands out one that is
		// already active. List.Remove removes only the first match.
		foreach(int perk in activePerks)
		{
			if(availablePerksList.Contains(perk))
			{
				availablePerksList.Remove(perk);
			}
		}

		// Enemies with a custom attack have no claw pivots. Every use of the pivots is guarded by
		// the same flag.
		if(!hasCustomAttack)
		{
			leftClawPivot = transform.FindChild("LeftClawPivot").gameObject;
			rightClawPivot = transform.FindChild("RightClawPivot").gameObject;
		}
	}

	// Called once per physics step
	protected virtual void FixedUpdate()
	{
		if (GameController.Instance.isControlDisabled())
		{
			return;
		}

		// These four visual updates run even while the enemy is dead.
		DeathReviveAnimation();
		HealthBarUpdate();
		DamageFlashUpdate();
		InvisibilityCheck();

		// The perk revive is held off while the portal is active and until reviveDelay has passed
		// since death.
		if(HasPerk((int)PerkType.Reviving) && isDead && !PortalBehaviour.Instance.isActive && Time.time > lastDeathTS + reviveDelay)
		{
			Revive(false);
		}

		// Because Revive also sets lastDeathTS, a revived enemy stands still for half a second
		// while its rise animation and bar refill play.
		if (isDead || Time.time - lastDeathTS < 0.5f)
		{
			return;
		}

		// Cleared every step and set again only in the wander branch, so ForceRun and
		// UpdateAnimation see the state chosen in the latest step.
		isWandering = false;
		LookForPlayer();

		// The branches form a priority order. Only one behaviour runs per step, and LookForPlayer
		// has already set isPlayerSeen and toTarget.
		if(isBusy || isStunned)
		{
			// A stun ends only here, on the first step after stunFinishTS.
			if(isStunned && Time.time > stunFinishTS)
			{
				isStunned = false;
			}
		}
		else if(isEvading)
		{
			Evade();
		}
		else if(isPlayerSeen)
		{
			EngagePlayer();
		}
		else if(isSearching)
		{
			SearchForPlayer();
		}
		else if(isLooking)
		{
			LookAround();
		}
		else
		{
			isWandering = true;
			WanderAimlessly();
		}

		if(!isStunned && !isBusy)
		{
			UpdateAnimation();
			DropPoison();
		}

		// Runs even while stunned or busy, so a launched swing still finishes and idle claws drift
		// back to rest.
		if(!hasCustomAttack)
		{
			AttackAction();
		}

		// Regeneration waits regenerationDelay after the last hit and repeats every
		// regenerationPeriod. Each tick restores healthPercentPerRegeneration as a fraction of max
		// health, so 0.05 on 200 max gives 10.
		if(HasPerk((int)PerkType.Regenerating) && health < maxHealth && Time.time > lastDamageTakenTS + regenerationDelay && Time.time > nextRegeneration)
		{
			health += maxHealth * healthPercentPerRegeneration;

			health = Mathf.Clamp(health, 0, maxHealth);

			nextRegeneration = Time.time + regenerationPeriod;

			healthBar.SetCurrent(health);
		}
	}

	protected virtual void OnTriggerStay2D(Collider2D other)
	{
		if(isDead)
		{
			return;
		}

		// Weapon contact counts only while this enemy sees the player, and only once per swing
		// number.
		if(isPlayerSeen && other.gameObject.tag == "PlayerWeapon" && lastHitNo != playerController.hitNo)
		{
			WeaponController wc = playerController.weaponController;

			if(wc.isDamaging && !isEvading)
			{
				// Evade
				if(!isStunned && !isBusy && HasPerk((int)PerkType.Evading) && Time.time - evasionStartedTS > 2.5f && Random.Range(0, 100) < evasionChance)
				{
					// A dodge replaces the hit and does not record lastHitNo. The 2.5 s cooldown
					// is measured from the previous dodge's start.
					isEvading = true;
					evasionStartedTS = Time.time;
					evasionDirection = transform.position - player.transform.position;
				}
				else
				{
					GetDamage(wc.damage, wc.throwBack, 0, true);
					lastHitNo = playerController.hitNo;
					wc.damageDone = true;
				}
			}
		}
		else if(other.gameObject.tag == "Trap" && other.gameObject.GetComponentInParent<TrapBehaviour>().isDamaging)
		{
			// Trap damage lands at most once per second per enemy, and the hit makes a wandering
			// enemy run.
			if(Time.time > lastTrapDamageTS + 1 && !isEvading)
			{
				GetDamage(other.gameObject.GetComponentInParent<TrapBehaviour>().damage, 0, 0, true);
				lastTrapDamageTS = Time.time;
				ForceRun();
			}
		}
		else if(other.gameObject.tag == "AOE")
		{
			AOEBehaviour aoe = other.GetComponentInParent<AOEBehaviour>();

			// The enemy adds itself to the AOE's damaged list right after the check.
			if(aoe.isDamaging(gameObject))
			{
				aoe.damaged.Add(gameObject);
				GetDamage(aoe.damage, 0, 0, false);
			}
		}
	}

	/// <summary>
	/// A falling enemy tips its head to -90 or 90 degrees over 0.5 s on death and back to 0 on
	/// revive. A jumping enemy hops 0.1 up, then settles 0.05 below its default height over 1 s.
	/// </summary>
	protected virtual void DeathReviveAnimation()
	{
		// Animation for dying creatures that fall on the ground
		if(fallsOnDeath && Time.time - lastDeathTS < 0.5f)
		{
			if(!animationStarted)
			{
				// Random.Range(0, 100) yields 0 to 99, so "<= 50" chooses -90 in 51 of 100 cases.
				float targetAngle = isDead ? (Random.Range(0, 100) <= 50 ? -90 : 90) : 0;
				newHeadAngle = Quaternion.Euler(0, 0, targetAngle);
				lastHeadAngle = head.transform.rotation;
				animationStarted = true;
			}

			// The lerp runs from the angle captured on the first frame, so the turn finishes
			// exactly at 0.5 s.
			head.transform.localRotation = Quaternion.Lerp(lastHeadAngle, newHeadAngle, (Time.time - lastDeathTS) / 0.5f);
		}
		// Animation for jumping ones
		else if(!fallsOnDeath && Time.time - lastDeathTS < 1.0f)
		{
			Vector3 pos = head.transform.localPosition;

			if(isDead)
			{
				if(Time.time - lastDeathTS < 0.25f)
				{
					pos.y = defaultHeadPosition + 0.1f;
					head.transform.localPosition = Vector3.Lerp(head.transform.localPosition, pos, (Time.time - lastDeathTS) / 0.25f);
				}
				else
				{
					pos.y = defaultHeadPosition - 0.05f;
					head.transform.localPosition = Vector3.Lerp(head.transform.localPosition, pos, (Time.time - (lastDeathTS + 0.25f)) / 0.75f);
				}
			}
			else
			{
				pos.y = defaultHeadPosition;
				// For the first 0.25 s after a revive the factor is negative, and Vector3.Lerp
				// clamps it to 0, so the head holds still before easing back.
				head.transform.localPosition = Vector3.Lerp(head.transform.localPosition, pos, (Time.time - (lastDeathTS + 0.25f)) / 0.75f);
			}
		}
		else
		{
			if(!isDead)
			{
				// Die turns the Animator off. Once the death window closes, a living enemy gets it
				// back.
				GetComponent<Animator>().enabled = true;
			}
			animationStarted = false;
		}
	}

	protected virtual void HealthBarUpdate()
	{
		// After a revive the bar refills from 0 to the current health over 0.5 s; at 0.25 s it
		// shows half. Above 90% it snaps to full.
		if(!isDead && Time.time - lastDeathTS <= 0.5f)
		{
			float newHealth = Mathf.Lerp(0, health, (Time.time - lastDeathTS) / 0.5f);
			if(newHealth / health > 0.9)
			{
				newHealth = health;
			}
			healthBar.SetCurrent(newHealth);
		}
	}

	protected virtual void DamageFlashUpdate()
	{
		if(isInvisible)
		{
			return;
		}

		float flashLength = 0.5f;

		// The green and blue channels go from 0.6 to 1, so the sprite fades from red to white.
		// Renderers on the Effects layer are left alone.
		if(Time.time < flashStart + flashLength)
		{
			float flashTint = Mathf.Lerp(0.6f, 1, (Time.time - flashStart) / flashLength);
			foreach(SpriteRenderer sprite in spritesToFlash)
			{
				if(sprite.sortingLayerName == "Effects")
				{
					continue;
				}
				sprite.color = new Color(1, flashTint, flashTint);
			}
		}
		else if(!isInvisible)
		{
			// Color(1, 1, 1) has alpha 1, which is why the method returns early while invisible.
			// InvisibilityCheck runs after it and sets alpha again during a fade.
			foreach(SpriteRenderer sprite in spritesToFlash)
			{
				if(sprite.sortingLayerName == "Effects")
				{
					continue;
				}
				sprite.color = new Color(1, 1, 1);
			}
		}
	}

	protected virtual void InvisibilityCheck()
	{
		float invisibilityDuration = 0.5f;

		// The fade runs only for 0.5 s after SetVisibility flips the state; afterwards the alpha
		// is left as it was.
		if(!HasPerk((int) PerkType.Invisibility) || Time.time >= visibilityChangedTS + invisibilityDuration)
		{
			return;
		}

		foreach(SpriteRenderer sprite in spritesToHide)
		{
			Color currentColor = sprite.color;

			if(isInvisible)
			{
				currentColor.a = Mathf.Lerp(1, 0, (Time.time - visibilityChangedTS) / invisibilityDuration);
			}
			else
			{
				currentColor.a = Mathf.Lerp(0, 1, (Time.time - visibilityChangedTS) / invisibilityDuration);
			}

			sprite.color = currentColor;
		}
	}

	protected virtual void Evade()
	{
		// When the dodge ends, the head's rotation is reset so the spin leaves no tilt.
		if(Time.time - evasionStartedTS > evasionDuration)
		{
			isEvading = false;
			head.transform.rotation = Quaternion.Euler(0, 0, 0);
			return;
		}

		// Each step turns by 360 divided by the number of steps in the dodge. With 0.3 s and a
		// 0.02 s step that is 15 steps of 24 degrees, one full turn.
		float newAngle = 360 / (evasionDuration / Time.fixedDeltaTime);
		head.transform.Rotate(new Vector3(0, 0, evasionDirection.x > 0 ? -newAngle : newAngle));
		// evasionDirection is normalised, so the dodge distance does not depend on how far the
		// player was when the dodge started.
		transform.Translate(evasionDirection.normalized * (speed * 1.5f / 1000));
	}

	protected virtual void LookForPlayer()
	{
		toTarget = player.transform.position - transform.position;

		// NightVision skips the distance precheck, and the raycast then reaches the player however
		// far.
		if(HasPerk((int)PerkType.NightVision) || toTarget.magnitude <= viewDistance)
		{
			if(!playerController.isDead)
			{
				// The ray hits only colliders on layers 12 and 13. The player counts as seen only
				// when the first such hit is tagged Player, so anything on those layers in between
				// blocks sight.
				int layerMask = (1 << 12) | (1 << 13);
				RaycastHit2D hit = Physics2D.Raycast(transform.position, toTarget, Mathf.Max(viewDistance, toTarget.magnitude), layerMask);

				if(hit && hit.collider.gameObject.tag == "Player")
				{
					lastSeenPlayerPosition = player.transform.position;

					isLooking = false;
					isPlayerSeen = true;
					currentWayPoint = null;
					visitedWayPoints.Clear();

					SetVisibility(true);

					AdviceHelper.Instance.ShowAdvice("SightGet");

					return;
				}
			}
		}

		// When the player is not seen, toTarget points at the last seen position, which
		// SearchForPlayer and the eye animation then use.
		toTarget = lastSeenPlayerPosition - transform.position;

		// Only the step where sight is lost starts a search; later unseen steps leave isSearching
		// alone.
		if(isPlayerSeen)
		{
			AdviceHelper.Instance.ShowAdvice("SightLost");
			isSearching = true;
		}

		isPlayerSeen = false;

		SetVisibility(false);
	}

	protected virtual void EngagePlayer()
	{
		// The enemy walks until it is within attackDistance and then stops to attack. An enraged
		// enemy moves 1.2 times faster.
		if(toTarget.magnitude > attackDistance)
		{
			dustSpawner.SetDPSToHigh();

			float currentSpeed = isEnraged ? speed * 1.2f : speed;
			transform.Translate(toTarget.normalized * currentSpeed / 1000);

			CheckForStuck();
		}
		else
		{
			dustSpawner.SetDPSToNull();
			AttackPlayer();
		}
	}

	protected virtual void AttackPlayer()
	{
		// A new swing starts only when none is running and attackDelay has passed since the last
		// swing ended.
		if(!isAttackLaunched && Time.time > lastAttackTS + attackDelay)
		{
			isAttackLaunched = true;
			attackLaunchedTS = Time.time;
			attackDirection = toTarget;
			damageDone = false;

			// An x of exactly 0 picks the left claw.
			if(attackDirection.x > 0)
			{
				isAttackingRight = true;
			}
			else
			{
				isAttackingLeft = true;
			}
		}
	}

	protected virtual void AttackAction()
	{
		if(isAttackLaunched)
		{
			// A swing has three phases: charge for chargeDuration, strike for attackDuration, then
			// a reset that records lastAttackTS.
			GameObject currentClawPivot = attackDirection.x > 0 ? rightClawPivot : leftClawPivot;

			GameObject claw = currentClawPivot.transform.FindChild("Claw").gameObject;
			Transform clawSprite = claw.transform.FindChild("sprite");
			Transform clawAttackPosition = claw.transform.FindChild("AttackPosition");

			Quaternion targetClawAngle = Quaternion.Euler(0, 0, attackDirection.x > 0 ? attackArc / 2 : -attackArc / 2);
			Quaternion resultingClawAngle = Quaternion.Euler(0, 0, attackDirection.x > 0 ? -attackArc / 2 : attackArc / 2);

			currentClawPivot.GetComponent<WeaponAim>().SetTargetDirection(attackDirection);

			if(Time.time < attackLaunchedTS + chargeDuration)
			{
				float chargeShift = (Time.time - attackLaunchedTS) / chargeDuration;
				Helper.TransformLerp(ref clawSprite, clawAttackPosition, chargeShift);
				// This lerps from the current rotation by a growing factor, so the wind-up speeds
				// up and reaches the target angle at the end of the charge.
				claw.transform.localRotation = Quaternion.Lerp(claw.transform.localRotation, targetClawAngle, chargeShift);
				isAttackSoundLaunched = false;
			}
			else if(Time.time < attackLaunchedTS + chargeDuration + attackDuration)
			{
				// isDamaging stays up through the strike until DealDamage marks damageDone.
				if(!damageDone)
				{
					isDamaging = true;
				}

				if(attackSounds.Length > 0 && !isAttackSoundLaunched)
				{
					gameObject.GetComponent<AudioSource>().PlayOneShot(attackSounds[Random.Range(0, attackSounds.Length)]);
					isAttackSoundLaunched = true;
				}

				float attackShift = (Time.time - (attackLaunchedTS + chargeDuration)) / attackDuration;
				claw.transform.localRotation = Quaternion.Lerp(targetClawAngle, resultingClawAngle, attackShift);
			}
			else
			{
				// Both attack flags are cleared here, which sends both claws back to rest through
				// the idle blocks below.
				isDamaging = false;
				isAttackLaunched = false;
				lastAttackTS = Time.time;
				isAttackingLeft = false;
				isAttackingRight = false;
			}

			// While a swing runs, the active claw fades toward opaque white at 12 × fixedDeltaTime
			// per step.
			foreach(SpriteRenderer sprite in clawSprite.gameObject.GetComponentsInChildren<SpriteRenderer>())
			{
				sprite.color = Color.Lerp(sprite.color, Color.white, Time.fixedDeltaTime * 12);
			}
		}

		// An idle claw aims down, eases back to 0 degrees and its rest position, and fades to
		// transparent.
		if(!isAttackingRight)
		{
			rightClawPivot.GetComponent<WeaponAim>().SetTargetDirection(-Vector2.up);

			GameObject claw = rightClawPivot.transform.FindChild("Claw").gameObject;
			Transform clawSprite = claw.transform.FindChild("sprite");

			claw.transform.localRotation = Quaternion.Lerp(claw.transform.localRotation, Quaternion.Euler(0, 0, 0), Time.fixedDeltaTime * 8);
			Helper.TransformLerp(ref clawSprite, claw.transform.FindChild("RestPosition"), Time.fixedDeltaTime * 8);

			foreach(SpriteRenderer sprite in clawSprite.gameObject.GetComponentsInChildren<SpriteRenderer>())
			{
				sprite.color = Color.Lerp(sprite.color, new Color(1, 1, 1, 0), Time.fixedDeltaTime * 12);
			}
		}

		if(!isAttackingLeft)
		{
			leftClawPivot.GetComponent<WeaponAim>().SetTargetDirection(-Vector2.up);

			GameObject claw = leftClawPivot.transform.FindChild("Claw").gameObject;
			Transform clawSprite = claw.transform.FindChild("sprite");

			claw.transform.localRotation = Quaternion.Lerp(claw.transform.localRotation, Quaternion.Euler(0, 0, 0), Time.fixedDeltaTime * 8);
			Helper.TransformLerp(ref clawSprite, claw.transform.FindChild("RestPosition"), Time.fixedDeltaTime * 8);

			foreach(SpriteRenderer sprite in clawSprite.gameObject.GetComponentsInChildren<SpriteRenderer>())
			{
				sprite.color = Color.Lerp(sprite.color, new Color(1, 1, 1, 0), Time.fixedDeltaTime * 12);
			}
		}
	}

	public virtual void DealDamage()
	{
		damageDone = true;
		isDamaging = false;

		// Zeroing x and y keeps only the z and w parts, so the slash turns in the 2D plane.
		var rotation = UnityEngine.Random.rotation;
		rotation.y = rotation.x = 0;
		GameObject slashObject = (GameObject) Instantiate(slash, player.transform.position, rotation);
		slashObject.transform.parent = GameObject.Find("TemporaryObjects").transform;

		// Enraged damage is multiplied and then floored: 15 × 1.5 = 22.5 becomes 22.
		float currentDamage = damage;
		if(isEnraged)
		{
			currentDamage *= enragedDmgBonus;
		}

		currentDamage = Mathf.Floor(currentDamage);
		playerController.Damage(currentDamage, displayName, false);

		OnDealingDamage();
	}

	protected virtual void OnDealingDamage()
	{
		// ThrowsBack, SlowsDown and the DOTs all share one 0.5 s cooldown, and each successful
		// effect restarts it.
		if(Time.time - lastDamageEffectTS < 0.5f)
		{
			return;
		}

		// ThrowsBack is rolled first. SlowsDown is rolled only when ThrowsBack is absent or its
		// roll fails.
		if(HasPerk((int)PerkType.ThrowsBack) && Random.Range(0, 100) < throwBackChance)
		{
			Vector3 distance = player.transform.position - transform.position;
			playerController.ThrowBack(distance, throwBackSpeed, throwBackDuration);
			lastDamageEffectTS = Time.time;
		}
		else if(HasPerk((int)PerkType.SlowsDown) && Random.Range(0, 100) < slowDownChance)
		{
			// The direction points from the player to the enemy, so the slowed player is pulled
			// briefly toward the enemy.
			Vector3 direction = transform.position - player.transform.position;
			playerController.ThrowBack(direction, 40, 0.1f);
			playerController.AddSpeedReduction(slowDownPenalty, slowDownDuration);
			lastDamageEffectTS = Time.time;
		}

		// DOT rolls happen even when neither effect above landed, but never during the cooldown.
		InflictDOTs();
	}

	protected virtual void InflictDOTs()
	{
		// Poison and bleeding roll separately, so both can land from one hit.
		if(HasPerk((int) PerkType.PoisonAttack) && (Random.Range(0, 100) < DOTchance))
		{
			playerController.AddDOT("poison", DOTduration, DOTinterval, DOTdamage, displayName);
			lastDamageEffectTS = Time.time;
		}

		if(HasPerk((int) PerkType.BleedingAttack) && (Random.Range(0, 100) < DOTchance))
		{
			playerController.AddDOT("bleeding", DOTduration, DOTinterval, DOTdamage, displayName);
			lastDamageEffectTS = Time.time;
		}
	}

	protected virtual void SearchForPlayer()
	{
		// The enemy heads for the last seen position. When it arrives within 0.1 units or gets
		// stuck, it switches to looking around.
		if(toTarget.magnitude > 0.1f)
		{
			dustSpawner.SetDPSToHigh();

			transform.Translate(toTarget.normalized * speed / 1000);

			if(CheckForStuck())
			{
				isSearching = false;
				isLooking = true;
				lookingStartedTS = Time.time;
			}
		}
		else
		{
			isSearching = false;
			isLooking = true;
			lookingStartedTS = Time.time;
		}
	}

	protected virtual void LookAround()
	{
		dustSpawner.SetDPSToNull();

		// The glance alternates left, right, left, right. Each phase lasts 0.5 s, so 2 s in total,
		// or 1 s when enraged. Only toTarget changes, which moves the eyes but not the body.
		float timeToLookAround = isEnraged ? 0.25f : 0.5f;

		if(Time.time - lookingStartedTS < timeToLookAround)
		{
			toTarget = new Vector2(-1, 0);
		}
		else if(Time.time - lookingStartedTS < timeToLookAround * 2)
		{
			toTarget = new Vector2(1, 0);
		}
		else if(Time.time - lookingStartedTS < timeToLookAround * 3)
		{
			toTarget = new Vector2(-1, 0);
		}
		else if(Time.time - lookingStartedTS < timeToLookAround * 4)
		{
			toTarget = new Vector2(1, 0);
		}
		else
		{
			isLooking = false;
		}
	}

	protected virtual void WanderAimlessly()
	{
		// With no current waypoint and none visible, the enemy looks around instead of moving.
		if(!currentWayPoint && !FindWayPoint())
		{
			isLooking = true;
			return;
		}

		toTarget = currentWayPoint.transform.position - transform.position;

		if(toTarget.magnitude > 0.1f)
		{
			// We run away for some time after detection
			float currentSpeed = speed;
			// After the 1 s run window the enemy ambles at 20% speed, unless it is enraged.
			if(Time.time - runStartedTS > 1 && !isEnraged)
			{
				currentSpeed *= 0.2f;
				dustSpawner.SetDPSToLow();
			}
			else
			{
				dustSpawner.SetDPSToHigh();
			}

			transform.Translate(toTarget.normalized * currentSpeed / 1000);

			if(CheckForStuck())
			{
				currentWayPoint = null;
				isLooking = true;
				lookingStartedTS = Time.time;
			}
		}
		else
		{
			currentWayPoint = null;

			// Sometimes we start to look around after reaching the waypoint
			if(Random.Range(0, 2) == 0 && Time.time - runStartedTS > 1)
			{
				isLooking = true;
				lookingStartedTS = Time.time;
			}
		}
	}

	protected virtual bool FindWayPoint()
	{
		// Every waypoint in the scene is tested each time a new target is needed.
		List<GameObject> possibleWayPoints = new List<GameObject>();
		possibleWayPoints.AddRange(GameObject.FindGameObjectsWithTag("WayPoint"));

		List<GameObject> visibleWayPoints = new List<GameObject>();

		// We make a list of waypoints that are visible from current position
		foreach(GameObject wayPoint in possibleWayPoints)
		{
			Vector2 distanceToWayPoint = wayPoint.transform.position - transform.position;
			// The visibility ray checks layer 13 only; a waypoint with anything on that layer in
			// between is skipped.
			int layerMask = 1 << 13;
			RaycastHit2D hit = Physics2D.Raycast(transform.position, distanceToWayPoint, distanceToWayPoint.magnitude, layerMask);

			if(!hit)
			{
				visibleWayPoints.Add(wayPoint);
			}
		}

		// We didn't find any suitable waypoints
		if(visibleWayPoints.Count == 0)
		{
			return false;
		}

		// Each pass either sets the target or removes one already-visited candidate, so the loop
		// ends. With three visible waypoints of which two are visited, visited picks are dropped
		// until the unvisited one is drawn.
		while(!currentWayPoint)
		{
			// We pick random waypoint from the list
			int index = Random.Range(0, visibleWayPoints.Count);
			GameObject candidate = visibleWayPoints[index];

			if(visitedWayPoints.Contains(candidate))
			{
				if(visibleWayPoints.Count == 1)
				{
					// If we already visited ALL available waypoints, clear history
					visitedWayPoints.Clear();
					currentWayPoint = candidate;
				}
				else
				{
					visibleWayPoints.Remove(candidate);
				}
			}
			else
			{
				currentWayPoint = candidate;
			}
		}

		// The chosen waypoint joins the history, so later picks prefer ones not yet visited.
		visitedWayPoints.Add(currentWayPoint);
		return true;
	}

	protected virtual bool CheckForStuck()
	{
		// lastStuckTS is refreshed whenever the last step moved farther than the threshold.
		if(Vector3.Distance(lastPosition, transform.position) > stuckTreshold)
		{
			lastStuckTS = Time.time;
		}

		// When stuck, lastPosition is not updated, so it keeps reporting stuck until the enemy
		// moves again.
		if(Time.time - lastStuckTS > stuckTimeLimit)
		{
			return true;
		}

		lastPosition = transform.position;

		return false;
	}

	public virtual void ForceAggro(Vector3 position)
	{
		// This sends an idle enemy to search the given position. It does nothing while the enemy
		// sees the player or is dead.
		if(!isPlayerSeen && !isDead)
		{
			isSearching = true;
			lastSeenPlayerPosition = position;
		}
	}

	public virtual void ForceRun()
	{
		// isWandering reflects the previous FixedUpdate, so only an enemy that was wandering
		// starts running.
		if(isWandering && !isDead)
		{
			runStartedTS = Time.time;
		}
	}

	protected virtual void UpdateAnimation()
	{
		// A zero vector is skipped because xMove divides by its length.
		if(toTarget.magnitude == 0)
		{
			return;
		}

		// xMove is the horizontal part of the direction, from -1 to 1.
		float xMove = toTarget.x / toTarget.magnitude;

		// A flipped head is mirrored, so the eye offset is negated to keep the eyes facing the
		// move.
		if(isNeedFlip && !isLooking && toTarget.x > 0)
		{
			xMove = -xMove;
		}

		if(isNeedFlip && isLooking)
		{
			xMove = xMove * 0.75f;
		}

		// The eyes shift by eyesMove × xMove, so the default 0.115 moves them at most 0.115 units.
		Vector2 eyesTargetPosition = new Vector2(eyesMove * xMove, eyes.transform.localPosition.y);
		eyes.transform.localPosition = Vector2.Lerp(eyes.transform.localPosition, eyesTargetPosition, Time.fixedDeltaTime * 8);

		// The eyes narrow on sideways moves: with eyesScale 0.125 and a pure sideways move the x
		// scale becomes 0.875.
		Vector3 eyesTargetScale = new Vector3(1 - eyesScale * Mathf.Abs(xMove), 1, 1);
		eyes.transform.localScale = Vector3.Lerp(eyes.transform.localScale, eyesTargetScale, Time.fixedDeltaTime * 8);

		// The walking animation plays only while wandering; otherwise the Animator is turned off
		// and the pose freezes.
		if(isWandering)
		{
			GetComponent<Animator>().enabled = true;
			GetComponent<Animator>().SetBool("isWalking", true);
		}
		else
		{
			GetComponent<Animator>().SetBool("isWalking", false);
			GetComponent<Animator>().enabled = false;
		}

		// The head flips only when the IsFlipAllowed hook agrees, and never while looking around,
		// so the glance does not flip it.
		if(isNeedFlip && !isLooking && IsFlipAllowed())
		{
			if(toTarget.x > 0)
			{
				head.transform.localScale = new Vector3(-1, 1, 1);
			}
			else
			{
				head.transform.localScale = new Vector3(1, 1, 1);
			}
		}

		// For enemies that do not flip, the bag pivot is mirrored instead, so the bag faces the
		// movement.
		if(isCarryingBag && !isLooking && !isNeedFlip)
		{
			if(toTarget.x > 0)
			{
				bagPivot.transform.localScale = new Vector3(1, 1, 1);
			}
			else
			{
				bagPivot.transform.localScale = new Vector3(-1, 1, 1);
			}
		}
	}

	/// <summary>
	/// Hook for subclasses to block head flipping; the base always allows it.
	/// </summary>
	protected virtual bool IsFlipAllowed()
	{
		return true;
	}

	protected virtual void DropPoison()
	{
		if(HasPerk((int)PerkType.DropsPoison) && !isLooking)
		{
			// Poison drops every poisonDropDelay seconds, but not while looking around.
			float currentPeriod = poisonDropDelay;
			// A slowly wandering enemy drops poison five times less often.
			if(isWandering && Time.time - runStartedTS > 1)
			{
				currentPeriod *= 5;
			}

			if(Time.time >= lastPoisonDroppedTS + currentPeriod)
			{
				GameObject poison = (GameObject) Instantiate(poisonDrop, transform.position, transform.rotation);
				poison.transform.SetParent(GameObject.Find("TemporaryObjects").transform);
				lastPoisonDroppedTS = Time.time;
			}
		}
	}

	/// <summary>
	/// Health is reduced first, then the enemy either dies or gets stun, splash and enrage
	/// handling. The push-back and flash at the end happen even on a killing hit.
	/// </summary>
	public virtual void GetDamage(float damage, float throwBack, float stun = 0, bool spawnSplatters = true)
	{
		if(isDead)
		{
			return;
		}

		health -= damage;
		healthBar.SetCurrent(health);

		StatisticsHelper.Instance.UpdateMetric("Damage inflicted", damage, 0);

		// A killing hit spawns one big splash instead of the small ones.
		if(health <= 0)
		{
			splashSpawner.SpawnBigSplash();
			Die();
		}
		else
		{
			// The crossbow tip is shown only when the player's secondary weapon has that display
			// name.
			if(stun > 0)
			{
				SetStun(stun);

				// Tip about bolt's stunning ability
				SecondaryWeaponController wc = GameObject.FindWithTag("Player").GetComponent<PlayerController>().secondaryWeaponController;
				if(wc && wc.displayName == "Crossbow")
				{
					AdviceHelper.Instance.ShowAdvice("BoltStun");
				}
			}

			lastDamageTakenTS = Time.time;

			// This catches up on every 35-point step crossed. From a threshold of 65, a hit to 20
			// health spawns two splashes and leaves the threshold at -5.
			while(health < healthToSpawnSplash)
			{
				splashSpawner.SpawnSmallSplash();
				healthToSpawnSplash -= splashSpawnDamageYield;
			}

			// The check runs on every surviving hit, so rage starts on the first hit that brings
			// health to or below the threshold.
			if(HasPerk((int) PerkType.Enraging) && health <= maxHealth * enragedTreshold)
			{
				isEnraged = true;
				statusIcon.sprite = AdditionalSpritesHelper.Instance.icon_rage;
			}
		}

		// The push goes straight away from the player. If the two positions coincide, the
		// normalised vector is zero and there is no push.
		Vector2 toPlayerDirection = player.transform.position - transform.position;
		Vector2 toOpositeDirection = -toPlayerDirection;
		toOpositeDirection.Normalize();

		if(spawnSplatters && damage > 0)
		{
			splashSpawner.SpawnSplatters(damage, toOpositeDirection);
		}

		// throwBack is a distance in world units along that unit direction; 0 leaves the enemy in
		// place.
		transform.Translate(toOpositeDirection * throwBack);

		// Restarts the red flash that DamageFlashUpdate plays.
		flashStart = Time.time;
	}

	protected virtual void SetStun(float stun)
	{
		// A new stun replaces the old end time rather than adding to it.
		stunFinishTS = Time.time + stun;
		isStunned = true;

		dustSpawner.SetDPSToNull();

		// Removing old animation
		DieOnTime oldAnimation = head.GetComponentInChildren<DieOnTime>();

		// Only one effect with a DieOnTime component can live on the head; the old one is
		// destroyed before the new one is added.
		if(oldAnimation)
		{
			Destroy(oldAnimation.gameObject);
		}

		// Adding stun animation
		GameObject stunAnimation = (GameObject) Instantiate (PrefabsHelper.Instance.stunAnimation, transform.position, transform.rotation);
		stunAnimation.transform.parent = head.transform;
		// The animation lasts exactly the stun length.
		stunAnimation.GetComponent<DieOnTime>().time = stun;
	}

	public virtual void CarryBag()
	{
		// The bag is dropped at the first child of the bag pivot when the enemy dies.
		isCarryingBag = true;
		bagPivot.SetActive(true);
	}

	protected virtual void Die()
	{
		// Death clears busy and sets lastDeathTS, which starts the fall animation and the
		// half-second freeze in FixedUpdate.
		isDead = true;
		isBusy = false;
		lastDeathTS = Time.time;

		healthBar.gameObject.SetActive(false);

		DieOnTime dieOnTimer = head.GetComponentInChildren<DieOnTime>();

		if(dieOnTimer)
		{
			Destroy(dieOnTimer.gameObject);
		}

		// Experience is gained only on a death that follows a normal start or level revive, not
		// one after a perk revive.
		if(!isRevived)
		{
			exp += GameController.Instance.GetExpForDeath();
		}

		GameController.Instance.EnemyDead();

		GetComponent<AudioSource>().Play();

		isPlayerSeen = false;
		isSearching = false;
		isDamaging = false;

		// An invisible enemy fades back in on death, unless it is stunned.
		SetVisibility(true);

		// DeathReviveAnimation controls the head pose from here on.
		GetComponent<Animator>().enabled = false;

		dustSpawner.SetDPSToNull();

		isEnraged = false;
		statusIcon.sprite = null;

		// With a deadSprite, the head swaps sprites and the eyes are hidden. Revive undoes both.
		if(deadSprite)
		{
			SpriteRenderer headSprite = head.GetComponent<SpriteRenderer>();

			aliveSprite = headSprite.sprite;
			headSprite.sprite = deadSprite;

			eyes.GetComponentInChildren<SpriteRenderer>().enabled = false;
		}

		// The bag is spawned as a separate object and the advice tip is shown once it drops.
		if(isCarryingBag)
		{
			Transform bagSpawn = bagPivot.transform.GetChild(0);
			Instantiate(PrefabsHelper.Instance.bag, bagSpawn.position, gameObject.transform.rotation);
			isCarryingBag = false;
			bagPivot.SetActive(false);

			AdviceHelper.Instance.ShowAdvice("BagOpen");
		}

		if(!hasCustomAttack)
		{
			leftClawPivot.SetActive(false);
			rightClawPivot.SetActive(false);
		}
	}

	public virtual void Revive(bool nextLevel = true)
	{
		// Reusing lastDeathTS makes the rise animation and health-bar refill play from this
		// moment.
		isDead = false;
		lastDeathTS = Time.time;

		healthBar.gameObject.SetActive(true);

		// nextLevel true is a full reset between levels. False is the perk revive, which the game
		// controller counts and which later gives no experience on death.
		if(nextLevel)
		{
			isRevived = false;
		}
		else
		{
			isRevived = true;
			GameController.Instance.EnemyRevived();
		}

		// A perk revive restores part of the health: reviveHealth 0.5 on 200 max gives 100.
		health = nextLevel ? maxHealth : maxHealth * reviveHealth;

		healthBar.SetMax(maxHealth);
		// The splash threshold is reset from maxHealth, as in Start.
		healthToSpawnSplash = maxHealth - splashSpawnDamageYield;

		if(deadSprite)
		{
			head.GetComponent<SpriteRenderer>().sprite = aliveSprite;
			eyes.GetComponentInChildren<SpriteRenderer>().enabled = true;
		}

		if(!hasCustomAttack)
		{
			leftClawPivot.SetActive(true);
			rightClawPivot.SetActive(true);
		}
	}

	public virtual bool HasPerk(int perk)
	{
		// A linear search of the active list. Every perk-dependent branch calls this each step.
		return activePerks.Contains(perk);
	}

	protected virtual void ActivatePerk()
	{
		if(availablePerksList.Count == 0)
		{
			Say("No more perks!");
			return;
		}

		// A random perk is moved from the pool to the active list, so it is never drawn twice. An
		// empty pool only logs a message.
		int resultingPerk = availablePerksList[Random.Range(0, availablePerksList.Count)];

		activePerks.Add(resultingPerk);
		availablePerksList.Remove(resultingPerk);

		// The local variable hides the field. The class name is added in brackets only when it is
		// not empty.
		string className = string.Empty;

		if(this.className != string.Empty)
		{
			className = " (" + this.className + ")";
		}

		Debug.Log(displayName + className + " gets a perk \"" + PerkHelper.Instance.GetPerkName(resultingPerk) + "\"!");
		AdviceHelper.Instance.ShowAdvice("Perk");
	}

	public virtual void LevelUp()
	{
		// The cap is checked on entry and by the loop below, so the level stops at 20.
		if(level >= 20)
		{
			return;
		}

		if(exp < expForLevel)
		{
			return;
		}

		// Every surplus step can level up more than once. Each level costs 10% more experience:
		// 100, then 110, then 121. Experience exactly equal to the cost is spent too.
		while(exp >= expForLevel && level < 20)
		{
			level++;
			exp = exp - expForLevel;
			expForLevel *= 1.1f;

			// 0 at level 1 and 1 at level 20; level 2 gives 1/19, about 0.053.
			float percent = (level - 1) / 19.0f;

			// Only maxHealth is floored; damage and the timings keep their fractions.
			maxHealth = Mathf.Floor(Mathf.Lerp(maxHealthAtLevel1, maxHealthAtLevel20, percent));
			damage = Mathf.Lerp(damageAtLevel1, damageAtLevel20, percent);
			attackDelay = Mathf.Lerp(attackDelayAtLevel1, attackDelayAtLevel20, percent);
			chargeDuration = Mathf.Lerp(chargeDurationAtLevel1, chargeDurationAtLevel20, percent);

			string className = string.Empty;

			if(this.className != string.Empty)
			{
				className = " (" + this.className + ")";
			}

			Debug.Log(displayName + className + " just reached level " + level + "!");

			// Seven levels grant a perk, including 20, the last one reachable. For example, 215
			// exp at a cost of 100 gains two levels and keeps 5 exp.
			List<int> perkLevels = new List<int>() {3, 6, 9, 12, 15, 18, 20};

			if(perkLevels.Contains(level))
			{
				ActivatePerk();
			}

			healthBar.SetLevel(level);
		}
	}

	protected virtual void SetVisibility(bool visible)
	{
		if(!HasPerk((int) PerkType.Invisibility) || isStunned)
		{
			return;
		}

		// This only flips state when it changes: "isInvisible == visible" means the wanted
		// visibility differs from the current one. Stunned enemies keep their current visibility.
		if(isInvisible == visible)
		{
			visibilityChangedTS = Time.time;
			isInvisible = !visible;
		}
	}

	public virtual string GetFlavourText()
	{
		// An empty array gives an empty string. Otherwise a line is picked at random, since the
		// upper bound is exclusive.
		if(flavourLines.Length == 0)
		{
			return string.Empty;
		}

		return flavourLines[Random.Range(0, flavourLines.Length)];
	}

	public virtual string GetPerkList()
	{
		string perkList = string.Empty;

		bool first = true;

		// Perk names are joined with commas in activation order, with starting perks first; no
		// perks gives an empty string.
		foreach(int perk in activePerks)
		{
			if(first)
			{
				perkList = PerkHelper.Instance.GetPerkName(perk);
				first = false;
			}
			else
			{
				perkList += ", " + PerkHelper.Instance.GetPerkName(perk);
			}
		}

		return perkList;
	}

	public virtual void Say(object obj)
	{
		// Logs the message with the enemy's display name in square brackets.
		Debug.Log("[" + displayName + "] : " + obj);
	}
}
