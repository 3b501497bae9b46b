/*
 * Builds the world half of the scene and returns the AdviceHelper so that Scene.Build can give it
 * the HUD advice text. It creates root containers, the camera, music, the portal and
 * GameController, then the helper objects with their data tables. Next come shared effects, level
 * pieces, weapons, enemies, traps and finally the player, mostly stored as prefabs on
 * LevelGenerator and PrefabsHelper. The order matters: the static effect fields must be filled
 * before Spawners or Enemy read them, and weapons before the player gets its start weapon. Sprites
 * and sounds are cached by name, so tables that repeat a name share one object.
 */
using UnityEngine;

/// <summary>The scene's world: helpers and their tables, camera, containers, the portal, and the
/// prefabs of the player, weapons, enemies, traps and level pieces.</summary>
public static partial class Scene
{
	private static AdviceHelper BuildWorld()
	{
		// These five empty root objects are only named containers.
		foreach (string container in new[] { "Objects", "LevelObjects", "Traps", "SplashObjects", "TemporaryObjects" })
			Obj(container);
		Obj("Sunlight").Look("sunlight");

		// Unity's Camera.main looks for the MainCamera tag, and Host.Frame relies on Camera.main
		// to keep the mouse on the aim point.
		GameObject cameraObject = Obj("Main Camera").Tagged("MainCamera");
		// The camera sits at z = -10, in front of the z = 0 plane where aim points and objects
		// lie.
		cameraObject.transform.position = new Vector3(0, 0, -10);
		cameraObject.Add<Camera>().orthographicSize = 5;
		cameraObject.Add<CameraBehaviour>();

		GameObject music = Obj("AmbientMusicPlayer");
		music.Sound().loop = true;
		music.Add<AmbientMusicPlayer>();

		// The cast picks the Transform overload, since a plain null would fit both Obj overloads.
		// The portal sits at (6.5, 0.5) with a trigger circle.
		GameObject portal = Obj("Portal", (Transform)null, 6.5f, 0.5f);
		portal.Look("portal");
		portal.Circle(0.5f, true);
		portal.Add<PortalBehaviour>();
		// The portal light starts inactive.
		Obj("Light", portal).Look("portal_light").gameObject.Off();

		GameObject gameObject = Obj("GameController");
		gameObject.Sound("player_death");
		GameController game = gameObject.Add<GameController>();
		// Sets GameController's level counts and durations. The 25 levels match 5 stages of 5
		// levels each from BuildStages.
		game.noobLevels = 2;
		game.maxLevels = 25;
		game.rebuildDuration = 1;
		game.levelFinishingDuration = 2;
		game.regularFinishingDuration = 2;
		game.stageFinishingDuration = 5;
		game.gameOverMusic = Clip("music_game_over");
		game.gameFinishMusic = Clip("music_game_finish");

		GameObject helpers = Obj("Helpers");
		helpers.Add<StatisticsHelper>();
		BuildProgression(helpers.Add<ProgressionHelper>());
		BuildCollectibles(helpers.Add<CollectibleHelper>());
		AdviceHelper advice = helpers.Add<AdviceHelper>();
		BuildAdvice(advice);
		BuildStages(helpers.Add<StageHelper>());
		BuildPerks(helpers.Add<PerkHelper>());
		// Gives shield_1 to shield_20. The billboard's Level image uses "shield_1", which is the
		// same cached sprite.
		helpers.Add<LevelHelper>().shields = Sprs("shield_", 20, 1);
		AdditionalSpritesHelper icons = helpers.Add<AdditionalSpritesHelper>();
		icons.icon_slow = Spr("icon_slow");
		icons.icon_acid = Spr("icon_acid");
		icons.icon_bleed = Spr("icon_bleed");
		icons.icon_rage = Spr("icon_rage");
		PrefabsHelper prefabs = helpers.Add<PrefabsHelper>();

		// These effects are stored in static fields before Spawners runs for the player and the
		// enemies, which read them.
		dust = Effect("Dust", 0.5f);
		smallSplash = Splash("SmallSplash");
		bigSplash = Splash("BigSplash");
		splatter = Splash("Splatter");

		// The health bar prefab has a background and a bar sprite child.
		GameObject healthBar = Prefab(Obj("HealthBar"));
		healthBar.Add<HealthBarBehaviour>();
		Obj("Background", healthBar).Look("health_bar_back");
		Obj("Bar", healthBar).Look("health_bar");
		prefabs.healthBar = healthBar;
		// An enemy activator is a small trigger tagged EnemyActivator.
		GameObject activator = Prefab(Obj("EnemyActivator").Tagged("EnemyActivator"));
		activator.Circle(0.3f, true);
		prefabs.enemyActivator = activator;
		// The stun effect has a time of 0 and uses the stun_stars sprite instead of its lowercased
		// name.
		prefabs.stunAnimation = Effect("StunAnimation", 0, "stun_stars");
		GameObject bag = Prefab(Obj("Bag").Tagged("Bag"));
		bag.Look("bag");
		bag.Circle(0.3f, true);
		bag.Add<BagBehaviour>().openSound = Clip("bag_open");
		prefabs.bag = bag;

		LevelGenerator generator = Obj("LevelGenerator").Add<LevelGenerator>();
		// Walls keep the Untagged tag but get layer 13, and their collider is solid rather than a
		// trigger.
		GameObject wall = Prefab(Obj("Wall").Tagged("Untagged", 13));
		wall.Look("tiles1_wall");
		wall.Circle(0.55f, false);
		LevelObjectBehaviour tiles = wall.Add<LevelObjectBehaviour>();
		tiles.tileSets = new Sprite[5];
		// Gives tiles1_wall to tiles5_wall, one per tile set id from BuildStages, which runs from
		// 1 to 5.
		for (int i = 0; i < tiles.tileSets.Length; i++)
			tiles.tileSets[i] = Spr("tiles" + (i + 1) + "_wall");
		generator.wallPrefab = wall;
		GameObject torch = Prefab(Obj("Torch"));
		torch.Look("torch");
		torch.Add<TorchBehaviour>();
		Obj("Flame", torch).Look("torch_flame");
		generator.torchPrefab = torch;
		generator.wayPointPrefab = Prefab(Obj("WayPoint").Tagged("WayPoint"));
		GameObject collectible = Prefab(Obj("Collectible"));
		collectible.Look("collectible");
		collectible.Circle(0.4f, true);
		collectible.Add<CollectibleBehaviour>();
		generator.collectiblePrefab = collectible;

		// The first entry of mains, the sword, becomes the player's start weapon below.
		GameObject[] mains = { Sword(), Axe(), Dagger(), Hammer(), Plunger() };
		GameObject stone = Stone();
		GameObject[] secondaries = { Bow(), Fireball(), Crossbow() };
		// Pick-ups list the main weapons first and the secondaries after them. The stone has no
		// pick-up, because Secondary makes one only for weapons that need ammo.
		generator.pickUpPrefabs = new GameObject[mains.Length + secondaries.Length];
		for (int i = 0; i < mains.Length; i++)
			generator.pickUpPrefabs[i] = mains[i].GetComponent<WeaponController>().pickUp;
		for (int i = 0; i < secondaries.Length; i++)
			generator.pickUpPrefabs[mains.Length + i] = secondaries[i].GetComponent<SecondaryWeaponController>().pickUp;

		// Slash must exist before the enemies, because Enemy copies it into each behaviour.
		slash = Effect("Slash", 0.3f);
		// The arguments are speed, then health at level 1 and level 20, then damage at level 1 and
		// level 20. For example, the ghoul has 40 health at level 1 and 160 at level 20.
		generator.enemyPrefabs = new[] {
			Enemy<EnemyBehaviour>("Ghoul", "Warrior", 60, 40, 160, 8, 30).gameObject,
			Enemy<EnemyBehaviour>("Imp", "Scout", 75, 30, 120, 6, 25).gameObject,
			Enemy<EnemyBehaviour>("Orc", "Brute", 50, 60, 240, 12, 40).gameObject,
			Dragon()
		};
		// The arguments are damage, wait, launch and recharge times, throwback speed and time,
		// blade rest position, launch offset and blade radius.
		generator.trapPrefabs = new[] {
			Trap("Dart Trap", 10, 0.3f, 0.25f, 2, 0, 0, new Vector3(-0.8f, 0, 0), new Vector3(1.6f, 0, 0), 0.3f),
			Trap("Spear Trap", 20, 0.5f, 0.3f, 1.5f, 120, 0.2f, new Vector3(0, -0.5f, 0), new Vector3(0, 1, 0), 0.3f),
			Trap("Axe Trap", 30, 0.6f, 0.4f, 2, 150, 0.3f, new Vector3(-0.7f, 0.3f, 0), new Vector3(1.4f, 0, 0), 0.3f),
			Trap("Spikes Trap", 15, 0.5f, 0.3f, 1.5f, 0, 0, new Vector3(0, -0.2f, 0), new Vector3(0, 0.2f, 0), 0.45f)
		};
		// The player is built last, with the sword as its start weapon and the stone as its backup
		// secondary.
		generator.playerPrefab = Player(mains[0], stone);
		return advice;
	}

	// The effect prefabs that the player and the enemies share.
	private static GameObject dust, smallSplash, bigSplash, splatter, slash;

	// A short-lived effect; its time may be set later by the script that spawns it.
	private static GameObject Effect(string name, float time, string sprite = null)
	{
		GameObject effect = Prefab(Obj(name));
		// The sprite defaults to the lowercased name, so Dust uses "dust" and Slash uses "slash".
		effect.Look(sprite ?? name.ToLowerInvariant());
		effect.Add<DieOnTime>().time = time;
		return effect;
	}

	private static GameObject Splash(string name)
	{
		// Splashes are tagged Splash and use their lowercased name as the sprite. The hammer's
		// crack is built the same way.
		GameObject splash = Prefab(Obj(name).Tagged("Splash"));
		splash.Look(name.ToLowerInvariant());
		splash.Add<SplashBehaviour>();
		return splash;
	}

	private static void Spawners(GameObject go)
	{
		// The player and every enemy share the same dust and splash prefabs through these fields.
		go.Add<DustSpawner>().dust = dust;
		SplashSpawner splashes = go.Add<SplashSpawner>();
		splashes.smallSplash = smallSplash;
		splashes.bigSplash = bigSplash;
		splashes.splatter = splatter;
	}

	private static GameObject Player(GameObject sword, GameObject stone)
	{
		// The player has the Player tag and layer 12, a solid circle, a body and a sound source.
		GameObject player = Prefab(Obj("Player").Tagged("Player", 12));
		player.Look("player_body");
		player.Circle(0.3f, false);
		player.Add<Rigidbody2D>();
		player.Sound();
		Spawners(player);
		GameObject head = Obj("PlayerHead", player, 0, 0.25f);
		head.Look("player_head");
		Obj("Helmet", head).Look("player_helmet");
		Obj("Eyes", head).Look("player_eyes");
		// The weapon pivot and the target pivot each get their own WeaponAim, and the aim arrow
		// sits 1.2 units out on the target pivot.
		Obj("PlayerWeaponPivot", player).Add<WeaponAim>();
		GameObject target = Obj("PlayerTargetPivot", player);
		target.Add<WeaponAim>();
		Obj("Target", target, 1.2f, 0).Look("aim_arrow");
		Obj("StatusIconsPivot", player, 0, 0.2f);
		Obj("Sound_PotionDrink", player).Sound("potion_drink");
		// The player's activator is a trigger tagged PlayerActivator, separate from the solid body
		// circle.
		Obj("PlayerActivator", player).Tagged("PlayerActivator").Circle(0.3f, true);

		// The status icon is a separate prefab that the controller gets through statusIconObject.
		GameObject icon = Prefab(Obj("StatusIcon"));
		icon.Add<StatusIconBehaviour>();
		Obj("sprite", icon).Look("status_icon");

		PlayerController pc = player.Add<PlayerController>();
		pc.speed = 100;
		pc.maxHealth = 100;
		pc.maxPotions = 2;
		pc.potions = 1;
		pc.potionHeal = 50;
		pc.startWeapon = sword;
		pc.startWeaponGrade = 1;
		pc.secondaryBackUp = stone;
		pc.rollDuration = 0.3f;
		pc.rollSpeedMultiplyer = 2.5f;
		pc.rollRecharge = 1;
		pc.deadSprite = Spr("player_dead");
		pc.deadEyes = Spr("player_dead_eyes");
		pc.painSounds = new[] { Clip("pain1"), Clip("pain2") };
		pc.statusIconObject = icon;
		return player;
	}

	// ---- Weapons ----

	private static GameObject Sheath(string name, int grades)
	{
		GameObject sheath = Prefab(Obj(name + "Sheathed"));
		// Gives one sheathed sprite per grade, such as sword_sheathed0 to sword_sheathed3, and the
		// visible child starts on the first one.
		sheath.Add<SheathedWeaponBehaviour>().spritesPerGrade = Sprs(name.ToLowerInvariant() + "_sheathed", grades);
		Obj("sprite", sheath).Look(name.ToLowerInvariant() + "_sheathed0");
		return sheath;
	}

	private static WeaponGradeInfo Grade(string name, float damage, float throwBack, float penalty, float penaltyOnCharge, float charge, float chargeAtMaxAgility, float resource)
	{
		// The icon name comes from the grade name alone, so every "Broken" grade across the
		// weapons shares the one icon_broken sprite.
		return new WeaponGradeInfo { name = name, damage = damage, throwBack = throwBack, speedPenalty = penalty, speedPenaltyOnCharge = penaltyOnCharge, chargeDuration = charge, chargeDurationOnMaxAgility = chargeAtMaxAgility, resource = resource, interfaceIcon = Spr("icon_" + name.ToLowerInvariant()) };
	}

	// A main weapon prefab: the controller on the root, the moving "weapon" child with one
	// "sprite:" child per grade and the blade collider, and its pick-up.
	private static T MainWeapon<T>(string name, float bladeX, float bladeRadius, float attackDuration, params WeaponGradeInfo[] grades) where T : WeaponController
	{
		GameObject root = Prefab(Obj(name));
		root.Sound(name.ToLowerInvariant() + "_swing");
		GameObject weapon = Obj("weapon", root);
		foreach (WeaponGradeInfo grade in grades)
			Obj("sprite:" + grade.name, weapon).Look(name.ToLowerInvariant() + "_" + grade.name.ToLowerInvariant());
		// The blade is a trigger tagged PlayerWeapon, placed bladeX along the moving weapon child.
		Obj("Blade", weapon, bladeX, 0).Tagged("PlayerWeapon").Circle(bladeRadius, true);
		T controller = root.Add<T>();
		controller.displayName = name;
		controller.grades = grades;
		controller.attackDuration = attackDuration;
		controller.sheathedObject = Sheath(name, grades.Length);
		// The pick-up refers to the weapon's root prefab.
		controller.pickUp = PickUp(name, root, false);
		return controller;
	}

	private static GameObject PickUp(string name, GameObject weapon, bool isSecondary)
	{
		GameObject pickUp = Prefab(Obj(name + "PickUp"));
		pickUp.Look(name.ToLowerInvariant() + "_pickup");
		pickUp.Circle(0.4f, true);
		WeaponPickUpBehaviour behaviour = pickUp.Add<WeaponPickUpBehaviour>();
		behaviour.weapon = weapon;
		behaviour.isSecondary = isSecondary;
		// A main weapon is picked up at grade 1 and a secondary at grade 0.
		behaviour.grade = isSecondary ? 0 : 1;
		return pickUp;
	}

	private static GameObject Sword()
	{
		// The grade arguments are damage, throwback, speed penalty, penalty while charging, charge
		// time, charge time at maximum agility and resource. For example, Rusty deals 15 damage,
		// charges in 0.5 s (0.25 s at maximum agility) and has 30 resource.
		SwordWeaponController sword = MainWeapon<SwordWeaponController>("Sword", 0.9f, 0.4f, 0.25f,
			Grade("Broken", 5, 0.1f, 0, 0.2f, 0.6f, 0.3f, 0), Grade("Rusty", 15, 0.2f, 0, 0.3f, 0.5f, 0.25f, 30),
			Grade("Sharp", 20, 0.25f, 0, 0.3f, 0.45f, 0.2f, 40), Grade("Knightly", 25, 0.3f, 0, 0.3f, 0.4f, 0.2f, 50));
		sword.attackArk = 120;
		sword.chargeArk = 30;
		return sword.gameObject;
	}

	private static GameObject Axe()
	{
		AxeWeaponController axe = MainWeapon<AxeWeaponController>("Axe", 0.9f, 0.45f, 0.6f,
			Grade("Broken", 8, 0.2f, 0.1f, 0.3f, 0.9f, 0.45f, 0), Grade("Chipped", 25, 0.4f, 0.1f, 0.4f, 0.8f, 0.4f, 25),
			Grade("Sturdy", 32, 0.5f, 0.1f, 0.4f, 0.75f, 0.35f, 35), Grade("Great", 40, 0.6f, 0.1f, 0.4f, 0.7f, 0.3f, 45));
		axe.attackArk = 90;
		axe.chargeArk = 30;
		return axe.gameObject;
	}

	private static GameObject Dagger()
	{
		DaggerWeaponController dagger = MainWeapon<DaggerWeaponController>("Dagger", 0.6f, 0.3f, 0.3f,
			Grade("Broken", 4, 0, 0, 0.1f, 0.35f, 0.15f, 0), Grade("Sharp", 10, 0.05f, 0, 0.1f, 0.3f, 0.12f, 40),
			Grade("Keen", 14, 0.05f, 0, 0.1f, 0.25f, 0.1f, 60));
		// The dagger moves back and forth in place of the arcs the other melee weapons use: from
		// rest at 0 to -0.2 when charging and 0.4 at full reach.
		dagger.restPosition = 0;
		dagger.chargePosition = -0.2f;
		dagger.utmostPosition = 0.4f;
		return dagger.gameObject;
	}

	private static GameObject Hammer()
	{
		HammerWeaponController hammer = MainWeapon<HammerWeaponController>("Hammer", 0.9f, 0.45f, 0.8f,
			Grade("Broken", 10, 0.3f, 0.15f, 0.4f, 1.1f, 0.6f, 0), Grade("Heavy", 30, 0.6f, 0.15f, 0.5f, 1, 0.5f, 25),
			Grade("Mighty", 40, 0.8f, 0.15f, 0.5f, 0.9f, 0.45f, 35));
		hammer.attackArk = 90;
		hammer.chargeArk = 45;
		Transform weapon = hammer.transform.Find("weapon");
		// The crack pivot and the blast collider sit at the hammer head's reach of 1.1.
		Obj("CrackPivot", weapon, 1.1f, 0);
		// The blast around the crack hits like the hammer itself, at the halved damage.
		Obj("AOECollider", weapon, 1.1f, 0).Tagged("PlayerWeapon").Circle(1, true);
		hammer.crackObject = Splash("Crack");
		// The dust cloud of the smash chokes whoever walks into it, the player included.
		GameObject cloud = Prefab(Obj("DustCloud").Tagged("AOE"));
		cloud.Look("dust_cloud");
		cloud.Circle(0.6f, true);
		AOEBehaviour aoe = cloud.Add<AOEBehaviour>();
		aoe.damage = 5;
		aoe.owner = "Player";
		cloud.Add<DieOnTime>().time = 0.6f;
		hammer.dustCloudObject = cloud;
		return hammer.gameObject;
	}

	private static GameObject Plunger()
	{
		PlungerWeaponController plunger = MainWeapon<PlungerWeaponController>("Plunger", 0.9f, 0.4f, 0.25f,
			Grade("Soggy", 6, 0.4f, 0, 0.2f, 0.5f, 0.25f, 0), Grade("Mighty", 12, 0.8f, 0, 0.2f, 0.45f, 0.2f, 40));
		plunger.attackArk = 120;
		plunger.chargeArk = 30;
		plunger.pops = new[] { Clip("pop1"), Clip("pop2") };
		return plunger.gameObject;
	}

	private static GameObject Projectile(string name, float stun)
	{
		GameObject projectile = Prefab(Obj(name + "Projectile"));
		projectile.Look(name.ToLowerInvariant() + "_projectile");
		projectile.Circle(0.1f, true);
		// Projectiles are kinematic. Each one lives for 2 s and carries its weapon's stun value.
		projectile.Add<Rigidbody2D>().isKinematic = true;
		ProjectileBehaviour behaviour = projectile.Add<ProjectileBehaviour>();
		behaviour.stun = stun;
		behaviour.lifeTime = 2;
		return projectile;
	}

	private static void Secondary(SecondaryWeaponController weapon, string name, float damage, float throwBack, float speed, float charge, float reload, int ammo, string ammoName, bool rechargeable, float stun)
	{
		weapon.displayName = name;
		weapon.sheathedObject = Sheath(name, 1);
		weapon.interfaceSprite = Spr("icon_" + name.ToLowerInvariant());
		weapon.damage = damage;
		weapon.throwBack = throwBack;
		weapon.speed = speed;
		weapon.chargeDuration = charge;
		// Every secondary shares the same minimum charge time and attack time. The crossbow
		// overrides the attack time afterward.
		weapon.minChargeDuration = 0.15f;
		weapon.attackDuration = 0.3f;
		weapon.reloadDuration = reload;
		weapon.projectile = Projectile(name, stun);
		// An ammo count of 0 means the weapon needs no ammo. Such a weapon, like the stone, gets
		// no pick-up.
		weapon.isNeedAmmo = ammo > 0;
		weapon.currentAmmo = ammo;
		weapon.maxAmmo = ammo;
		weapon.ammoName = ammoName;
		weapon.isRechargable = rechargeable;
		if (weapon.isNeedAmmo)
			weapon.pickUp = PickUp(name, weapon.gameObject, true);
	}

	// The stone (the backup, with no ammo to run out of), the bow and the fireball: thrown from a
	// hand with its ammo.
	private static T Thrown<T>(string name) where T : StoneWeaponController
	{
		GameObject root = Prefab(Obj(name));
		root.Sound(name.ToLowerInvariant() + "_throw");
		GameObject hand = Obj("Hand", root, 0.3f, 0);
		hand.Look("hand");
		// The ammo sprite is named after the weapon, such as bow_ammo, and sits on the Hand child,
		// which Fireball looks up by path.
		Obj("Ammo", hand).Look(name.ToLowerInvariant() + "_ammo");
		T weapon = root.Add<T>();
		// Thrown weapons move from 0.3 at rest back to -0.1 when charging and out to 0.6 at full
		// reach.
		weapon.restPosition = 0.3f;
		weapon.chargePosition = -0.1f;
		weapon.utmostPosition = 0.6f;
		return weapon;
	}

	private static GameObject Stone()
	{
		StoneWeaponController stone = Thrown<StoneWeaponController>("Stone");
		Secondary(stone, "Stone", 5, 0.3f, 12, 0.6f, 0.3f, 0, "stone", false, 0.5f);
		return stone.gameObject;
	}

	private static GameObject Bow()
	{
		BowWeaponController bow = Thrown<BowWeaponController>("Bow");
		// The bow sprite sits on a second hand at 0.4. The three sprites below are the bow at
		// rest, drawn and fully drawn.
		Obj("Bow", Obj("Hand2", bow.gameObject, 0.4f, 0)).Look("bow");
		bow.sprite = Spr("bow");
		bow.sprite1 = Spr("bow_drawn");
		bow.sprite2 = Spr("bow_full");
		Secondary(bow, "Bow", 15, 0.2f, 16, 0.8f, 0.4f, 12, "arrow", true, 0);
		return bow.gameObject;
	}

	private static GameObject Fireball()
	{
		FireballWeaponController fireball = Thrown<FireballWeaponController>("Fireball");
		// The path follows the Hand and Ammo names that Thrown creates.
		GameObject ammo = fireball.transform.Find("Hand/Ammo").gameObject;
		ammo.Add<Animator>();
		Obj("Fire", ammo).Look("fire");
		Secondary(fireball, "Fireball", 30, 0.5f, 10, 1, 0.6f, 5, "fireball", false, 0);
		return fireball.gameObject;
	}

	private static GameObject Crossbow()
	{
		// The crossbow is built without Thrown. It has no hand, and its bolt sits 0.7 out on the
		// root.
		GameObject root = Prefab(Obj("Crossbow"));
		root.Sound("crossbow_shot");
		root.Look("crossbow");
		Obj("Ammo", root, 0.7f, 0).Look("bolt");
		CrossbowWeaponController crossbow = root.Add<CrossbowWeaponController>();
		crossbow.reloadSound = Clip("crossbow_reload");
		Secondary(crossbow, "Crossbow", 25, 0.4f, 20, 0.5f, 1, 8, "bolt", true, 1);
		// The crossbow launches a bolt on every step of its attack: one step, one bolt.
		crossbow.attackDuration = 0;
		return root;
	}

	// ---- Enemies ----

	private static T Enemy<T>(string name, string className, float speed, float health1, float health20, float damage1, float damage20) where T : EnemyBehaviour
	{
		// Every sprite and sound of the enemy comes from the lowercased name, such as ghoul_body
		// and ghoul_death.
		string look = name.ToLowerInvariant();
		GameObject enemy = Prefab(Obj(name).Tagged("Enemy"));
		enemy.Look(look + "_body");
		enemy.Circle(0.35f, false);
		enemy.Add<Rigidbody2D>();
		enemy.Sound(look + "_death");
		enemy.Add<Animator>();
		Spawners(enemy);
		GameObject head = Obj("EnemyHead", enemy, 0, 0.2f);
		head.Look(look + "_head");
		Obj("EnemyEyes", head).Look(look + "_eyes");
		Obj("BagSpawn", Obj("BagPivot", head, 0.3f, 0)).Look("carried_bag");
		Obj("StatusIcon", enemy, 0, 0.7f).Add<SpriteRenderer>();
		Obj("shadow", enemy, 0, -0.3f).Look("shadow");
		foreach (string side in new[] { "LeftClawPivot", "RightClawPivot" })
		{
			GameObject pivot = Obj(side, enemy);
			pivot.Add<WeaponAim>();
			GameObject claw = Obj("Claw", pivot);
			GameObject sprite = Obj("sprite", claw, 0.3f, 0).Tagged("EnemyWeapon");
			sprite.Look("claw");
			sprite.Circle(0.4f, true);
			Obj("RestPosition", claw, 0.3f, 0);
			Obj("AttackPosition", claw, 1, 0);
		}

		T behaviour = enemy.Add<T>();
		behaviour.displayName = name;
		behaviour.className = className;
		behaviour.portrait = Spr("portrait_" + look);
		behaviour.flavourLines = new[] { "The " + look + " grins over your bucket.", "Another knight for the pile." };
		behaviour.speed = speed;
		// Each stat is given for level 1 and level 20, and the attack delay and charge times are
		// the same for every enemy.
		behaviour.maxHealthAtLevel1 = health1;
		behaviour.maxHealthAtLevel20 = health20;
		behaviour.damageAtLevel1 = damage1;
		behaviour.damageAtLevel20 = damage20;
		behaviour.attackDelayAtLevel1 = 1.5f;
		behaviour.attackDelayAtLevel20 = 0.8f;
		behaviour.chargeDurationAtLevel1 = 0.6f;
		behaviour.chargeDurationAtLevel20 = 0.3f;
		behaviour.attackDuration = 0.3f;
		behaviour.attackDistance = 1.5f;
		behaviour.attackSounds = new[] { Clip(look + "_attack") };
		behaviour.slash = slash;
		behaviour.deadSprite = Spr(look + "_dead");
		return behaviour;
	}

	private static GameObject Dragon()
	{
		// The dragon gets an empty class name. Its wings sit under EnemyHead, the head child that
		// Enemy creates.
		DragonBehaviour d = Enemy<DragonBehaviour>("Dragon", "", 55, 80, 300, 12, 45);
		Obj("Wings", d.transform.Find("EnemyHead")).Add<Animator>();
		d.rageTreshold = 0.3f;
		d.rageDmgBonus = 1.5f;
		d.throwbackChance = 30;
		d.throwbackSpeed = 150;
		d.throwbackDuration = 0.2f;
		d.slowdownChance = 30;
		d.slowdownPenalty = 0.4f;
		d.slowdownDuration = 2;
		d.woundChance = 30;
		d.woundDamage = 5;
		d.woundDuration = 4;
		d.woundInterval = 1;
		d.acidBurnChance = 30;
		d.acidBurnDamage = 4;
		d.acidBurnDuration = 4;
		d.acidBurnInterval = 1;
		d.regenDelay = 3;
		d.regenPeriod = 1;
		d.healthPercentPerRegen = 0.05f;
		return d.gameObject;
	}

	private static GameObject Trap(string name, float damage, float wait, float launch, float recharge, float throwbackSpeed, float throwbackDuration, Vector3 rest, Vector3 offset, float bladeRadius)
	{
		GameObject trap = Prefab(Obj(name));
		// The sprite name comes from the display name, lowercased with spaces turned to
		// underscores. So "Dart Trap" uses dart_trap and dart_trap_blade.
		trap.Look(name.ToLowerInvariant().Replace(' ', '_'));
		trap.Circle(0.8f, true);
		// The trap's sound source starts with no clip at 0.6 volume. Click and launch sounds are
		// set on the behaviour.
		trap.Sound(null, 0.6f);
		GameObject blade = Obj("Blade", trap, rest.x, rest.y).Tagged("Trap");
		blade.Look(name.ToLowerInvariant().Replace(' ', '_') + "_blade");
		blade.Circle(bladeRadius, true);
		// The blade starts at the rest position and is tagged Trap, and launchOffset is stored on
		// the behaviour.
		LaunchingTrapBehaviour behaviour = trap.Add<LaunchingTrapBehaviour>();
		behaviour.displayName = name;
		behaviour.damage = damage;
		behaviour.waitDuration = wait;
		behaviour.launchDuration = launch;
		behaviour.rechargeDuration = recharge;
		behaviour.throwbackSpeed = throwbackSpeed;
		behaviour.throwbackDuration = throwbackDuration;
		behaviour.launchOffset = offset;
		behaviour.activationSound = Clip("trap_click");
		behaviour.launchSound = Clip("trap_launch");
		return trap;
	}

	// ---- Tables ----

	private static void BuildProgression(ProgressionHelper progression)
	{
		progression.expBonusForParTime = 1.5f;
		// The experience table has six entries, as many as there are seals.
		progression.expForLevel = new[] { 300, 500, 800, 1200, 1700, 2300 };
		string[,] unlocks = {
			{ "Squire", "You survived your first stage." },
			{ "Iron Helm", "Your helmet dents, but it holds." },
			{ "Trapwise", "Darts and spears no longer surprise you." },
			{ "Monster Bane", "The dungeon knows your name." },
			{ "Vault Keeper", "Every treasure has a place on your shelf." },
			{ "Hero of the Deep", "There is nothing left to prove." } };
		// The unlock table must have at least Seals rows, since each seal reads row i. Seal i is
		// set for level i + 2, so the first seal is for level 2 and the sixth for level 7.
		progression.unlocksInfo = new UnlockInfo[Seals];
		for (int i = 0; i < Seals; i++)
			progression.unlocksInfo[i] = new UnlockInfo { seal = Spr("seal_" + (i + 1)), name = unlocks[i, 0], description = unlocks[i, 1], level = i + 2 };
	}

	private static void BuildCollectibles(CollectibleHelper helper)
	{
		string[,] items = {
			{ "Rusty Spoon", "Someone ate their last soup down here." },
			{ "Cracked Monocle", "It still sees a little too much." },
			{ "Lucky Horseshoe", "Its horse was not so lucky." },
			{ "Bottled Thunder", "Do not shake." } };
		helper.collectibles = new Collectible[items.GetLength(0)];
		for (int i = 0; i < helper.collectibles.Length; i++)
			helper.collectibles[i] = new Collectible { name = items[i, 0], flavorText = items[i, 1], sprite = Spr("collectible_" + (i + 1)) };
	}

	private static void BuildAdvice(AdviceHelper advice)
	{
		string[,] tips = {
			{ "HelloWorld", "Kill every monster on the level to open the portal." },
			{ "LookAround", "Hold Left Shift to zoom out and look around." },
			{ "SecondLevel", "The monsters you left alive come back stronger on every level." },
			{ "BagOnLevel", "A monster on this level carries a bag: kill it to drop the bag." },
			{ "BagOpen", "Walk over the bag to open it." },
			{ "Perk", "A monster learned a new perk; pause to see it on the board." },
			{ "SightGet", "You've been spotted! Monsters only chase what they can see." },
			{ "SightLost", "It lost sight of you and will search where it saw you last." },
			{ "BoltStun", "Crossbow bolts stun the monsters they hit." },
			{ "StoneStun", "Thrown stones stun monsters for a moment." },
			{ "Traps", "You triggered a trap: step away before it fires!" },
			{ "PotionHint", "Your health is low: press F to drink a potion." },
			{ "Repair", "The bag repaired your weapon." },
			{ "RepairUpgrade", "Your weapon was upgraded, but a new grade starts worn: handle it with care." },
			{ "WeaponDurability", "Your weapon is nearly broken; every hit wears it down." },
			{ "WeaponBreak", "Your weapon broke! Find a bag or a new weapon." },
			{ "WeaponDownGrade", "Your weapon wore down to a lower grade." },
			{ "AmmoDepleted", "Out of ammo for your secondary weapon." } };
		advice.showDuration = 4;
		advice.advices = new Advice[tips.GetLength(0)];
		for (int i = 0; i < advice.advices.Length; i++)
			advice.advices[i] = new Advice { key = tips[i, 0], text = tips[i, 1] };
	}

	private static void BuildStages(StageHelper helper)
	{
		// Each row holds the bag chance, double-bag chance, experience per level and par time. For
		// example, stage 1 has 30, 0, 20 and 60.
		int[,] stages = { { 30, 0, 20, 60 }, { 40, 10, 30, 60 }, { 50, 15, 40, 75 }, { 60, 20, 50, 75 }, { 70, 30, 60, 90 } };
		helper.stages = new Stage[stages.GetLength(0)];
		for (int i = 0; i < helper.stages.Length; i++)
			helper.stages[i] = new Stage { levels = 5, bagChance = stages[i, 0], doubleBagChance = stages[i, 1], expPerLevel = stages[i, 2], parTime = stages[i, 3], tileSetId = i + 1, music = Clip("music_stage" + (i + 1)) };
	}

	private static void BuildPerks(PerkHelper helper)
	{
		string[,] perks = {
			{ "Night Vision", "Sees you from any distance." }, { "Brutality", "Its hits can slow you down." },
			{ "Bribeable", "Has a price." }, { "Reviving", "Gets up again after death." },
			{ "Evasion", "May dodge your blow." }, { "Acid Burn", "Its hits may burn you with acid." },
			{ "Wound", "Its hits may make you bleed." }, { "Invisibility", "Fades out when it loses you." },
			{ "Rage", "Stronger and faster when badly hurt." }, { "Poison Trail", "Leaves poison behind." },
			{ "", "" }, { "Trap Wise", "Does not set off traps." }, { "", "" }, { "", "" },
			{ "Fierceness", "Regenerates health when not hurt." }, { "", "" }, { "Throw Back", "Its hits knock you back." } };
		// An entry's position is its index, and rows with empty names still take one. So Trap Wise
		// stays at 11 and Throw Back at 16.
		helper.perkInfo = new PerkInfo[perks.GetLength(0)];
		for (int i = 0; i < helper.perkInfo.Length; i++)
			helper.perkInfo[i] = new PerkInfo { name = perks[i, 0], description = perks[i, 1], icon = Spr("perk_" + i) };
	}
}
