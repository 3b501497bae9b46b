/*
 * Exercises the player on a stripped first level: movement, aiming, rolling, each weapon's hits
 * and wear, secondary weapons, potions, pick-up swaps, damage over time and the HUD. Most tests
 * build it with Arena, which removes inner walls, traps and pick-ups and pins enemies at chosen x
 * offsets with zero speed, so every health change comes from the weapon under test. Input is
 * scripted through Do, with holds measured in seconds, and Weapon(n) supplies weapon prefabs by
 * index. Enemies start at 40 health here, which the expected values below are built on.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class PlayerTests : TestGame
{
	/// <summary>
	/// Advances game time until the level clock reports at least seconds, so each hourglass check
	/// lands just past its threshold.
	/// </summary>
	void LevelTime(float seconds) => Until(() => Game.GetLevelTime() >= seconds, seconds);

	// The player as the scene sets him up, before a run creates him.
	static PlayerController PlayerPrefab => LevelGenerator.Instance.playerPrefab.GetComponent<PlayerController>();

	// The first level without inner walls, traps or pick-ups; the player in the middle, aiming
	// right; the first enemies stand still at these x offsets from him, the others are gone.
	EnemyBehaviour[] Arena(params float[] offsets)
	{
		StartRun();
		ClearInnerWalls();
		DestroyAll<TrapBehaviour>();
		DestroyAll<WeaponPickUpBehaviour>();
		Player.transform.position = new Vector3(0, 0.5f);
		EnemyBehaviour[] all = Enemies;
		for (int i = 0; i < all.Length; i++)
		{
			// Unused enemies are deactivated, not destroyed, and parked at x 0; only the first
			// offsets.Length are returned.
			all[i].gameObject.SetActive(i < offsets.Length);
			all[i].speed = 0;
			all[i].transform.position = new Vector3(i < offsets.Length ? offsets[i] : 0, 0.5f);
		}
		// Aiming at (5, 0.5) faces the player right, along the line the enemies stand on.
		Do("aim 5 0.5", "wait 0.1");
		return all.Take(offsets.Length).ToArray();
	}

	[Fact]
	public void MovesAimsLeansZoomsAndForcesTileSetOne()
	{
		Arena();
		PlayerController p = Player;
		Transform head = p.transform.Find("PlayerHead");
		// Aiming straight up turns the weapon pivot to 90 degrees; aiming left moves the eyes to
		// minus eyesMovement.
		Do("aim 0 4");
		Assert.Equal(90, p.transform.Find("PlayerWeaponPivot").eulerAngles.z, 1);
		Do("aim -5 0.5");
		Assert.Equal(-p.eyesMovement, head.Find("Eyes").localPosition.x, 3);
		Do("hold D 0.5");
		// Half a second of D moves about 2.5 units and tilts the head to between 354 and 357
		// degrees; moving down and then waiting 1.2 s rights it again.
		Assert.InRange(p.transform.position.x, 2.3f, 2.7f);
		Assert.InRange(head.eulerAngles.z, 354, 357);
		Do("hold DownArrow 0.2", "wait 1.2");
		Assert.Equal(0, head.rotation.z, 2);
		Assert.True(p.transform.position.y < 0);

		Do("hold LeftShift 0.5");
		// Holding Left Shift widens the view beyond 7.5; after release the camera returns to size
		// 5.
		Assert.True(Camera.main.orthographicSize > 7.5f);
		Do("wait 0.5");
		Assert.Equal(5, Camera.main.orthographicSize);
		LevelObjectBehaviour[] walls = Object.FindObjectsOfType<LevelObjectBehaviour>();
		// Walls are forced to tile set 3 so that N can be seen switching all of them back to the
		// first set.
		foreach (LevelObjectBehaviour w in walls)
			w.ChangeTileSet(3);
		Do("press N");
		Assert.All(walls, w => Assert.Equal("tiles1_wall", w.GetComponent<SpriteRenderer>().sprite.name));
	}

	[Fact]
	public void RollDashesSpinsIsImmuneAndRecharges()
	{
		Arena();
		PlayerController p = Player;
		Do("hold D+E 0.1");
		Assert.True(p.isRolling);
		Assert.True(Mathf.Abs(p.transform.Find("PlayerHead").rotation.z) > 0.5f);
		// With a 30 unit radius the cloud covers the whole arena: a rolling player takes nothing,
		// and after the roll it costs him 5 health.
		GameObject cloud = Object.Instantiate(Weapon(3).GetComponent<HammerWeaponController>().dustCloudObject);
		cloud.GetComponent<CircleCollider2D>().radius = 30;
		Do("wait 0.1");
		Assert.Equal(100, p.health);
		Do("wait 0.3");
		Assert.False(p.isRolling);
		Assert.Equal(95, p.health);
		// The roll covers about 4 units; a second one straight away fails and only walks 0.4 to
		// 0.7 units, but after 1 s it works again.
		Assert.InRange(p.transform.position.x, 3.5f, 4.5f);

		float x = p.transform.position.x;
		Do("hold A+E 0.1");
		Assert.False(p.isRolling);
		Assert.InRange(x - p.transform.position.x, 0.4f, 0.7f);
		Do("wait 1", "hold A+E 0.1");
		Assert.True(p.isRolling);
	}

	/// <summary>
	/// Distance at which every main weapon must still land a hit; the theory places the enemy this
	/// far in front, on either side.
	/// </summary>
	const float enemyAttackDistance = 1.5f;

	[Theory]
	[InlineData(0, 1)]
	[InlineData(1, 1)]
	[InlineData(1, -1)]
	[InlineData(2, 1)]
	[InlineData(3, 1)]
	[InlineData(3, -1)]
	[InlineData(4, 1)]
	public void EveryMainWeaponStrikesAnEnemyAtAttackDistanceInFront(int weapon, int side)
	{
		EnemyBehaviour enemy = Arena(enemyAttackDistance * side)[0];
		Player.ChangeWeapon(Weapon(weapon), 1);
		Aim(new Vector3(5 * side, 0.5f));
		WeaponController wc = Player.weaponController;
		float hp = Hp(enemy);
		// Holding past the grade 1 charge and waiting out the attack gives one charged blow: one
		// damage value off the enemy and one resource used, with two sounds for the plunger and
		// one for the rest.
		Do("hold Mouse0 " + S(wc.grades[1].chargeDuration + 0.1f), "wait " + S(wc.attackDuration + 0.1f));
		Assert.Equal(hp - wc.damage, Hp(enemy));
		Assert.Equal(wc.resource - 1, wc.currentResource);
		Assert.Equal(wc is PlungerWeaponController ? 2 : 1, wc.GetComponent<AudioSource>().playCount);
		Assert.False(wc.isDamaging);
	}

	[Fact]
	public void HammerCracksTheFloorAndItsBlastHitsAtHalfDamage()
	{
		// Enemy 1 stands below the swing, so only the blast reaches it: it loses 15, half of the
		// 30 that enemy 0 takes, with 5 more on top.
		EnemyBehaviour[] enemies = Arena(1.2f, 0);
		enemies[1].transform.position = new Vector3(1.1f, -0.7f);
		Player.ChangeWeapon(Weapon(3), 1);
		Player.weaponController.currentResource = 1;
		Do("hold Mouse0 1.1", "wait 0.3");
		Assert.Single(GameObject.Find("SplashObjects").GetComponentsInChildren<SplashBehaviour>(), s => s.name.StartsWith("Crack"));
		Assert.Single(Object.FindObjectsOfType<AOEBehaviour>());
		Do("wait 0.8");
		Assert.Equal(enemies[0].maxHealth - 30 - 5, Hp(enemies[0]));
		Assert.Equal(enemies[1].maxHealth - 15, Hp(enemies[1]));
		// Broken by that smash: a swing in the air, then one at the enemy with the broken grade's 10.
		Do("aim -5 0.5", "hold Mouse0 1.2", "wait 1", "aim 5 0.5");
		// The enemy is put back in front before the second swing.
		enemies[0].transform.position = new Vector3(1.2f, 0.5f);
		Do("hold Mouse0 1.2", "wait 1");
		Assert.Equal(enemies[0].maxHealth - 30 - 5 - 10, Hp(enemies[0]));
	}

	[Fact]
	public void BladeSparesEnemiesThatDoNotSeeAndWearsDownBreaksAndUpgrades()
	{
		// Set on the prefab because the player of the run is created from it, so the sword starts
		// with 20 resource.
		PlayerPrefab.startWeapon.GetComponent<WeaponController>().currentResource = 20;
		EnemyBehaviour enemy = Arena(1.5f)[0];
		// With no view distance the enemy cannot see the player: its health stays at 40 and the
		// sword's resource is not worn.
		enemy.viewDistance = 0;
		WeaponController sword = Player.weaponController;
		Do("hold Mouse0 0.6", "wait 0.4");
		Assert.Equal(40, Hp(enemy));
		Assert.Equal(20, sword.currentResource);
		enemy.viewDistance = 8;
		// With one resource left, the seen hit deals 15 and breaks the sword, whose name becomes
		// Broken Sword and whose resource readout empties.
		sword.currentResource = 1;
		Do("wait 0.1", "hold Mouse0 0.6", "wait 0.4");
		Assert.Equal(25, Hp(enemy));
		Assert.Equal("Broken Sword", Text("PrimaryWeaponName"));
		Assert.Equal("", Text("PrimaryWeaponResource"));
		Assert.Contains("WeaponPopup: \"broke\"", Host.Look());
		// An upgrade with 50 as its sixth argument brings the sword back as Rusty Sword with 7
		// resource.
		Player.Upgrade(0, 0, 0, 0, 0, 50, 0);
		Assert.Equal("Rusty Sword", sword.GetFullName());
		Assert.Equal(7, sword.currentResource);
	}

	[Fact]
	public void StoneFliesHitsStunsAndStopsAtWalls()
	{
		EnemyBehaviour enemy = Arena(3)[0];
		// A 0.7 s hold throws the stone: 5 damage, a 0.5 s stun, and no projectile left
		// afterwards.
		Do("hold Mouse1 0.7", "wait 0.4");
		Assert.Equal(40 - 5, Hp(enemy));
		Assert.Equal(0.5f, Stun(enemy).time);
		Assert.Empty(Object.FindObjectsOfType<ProjectileBehaviour>());
		// A wall between the player and the enemy at x 3 stops the next stone, so health stays at
		// 35.
		Spawn<Transform>(LevelGenerator.Instance.wallPrefab, new Vector3(1.5f, 0.5f));
		Do("wait 0.5", "hold Mouse1 0.7", "wait 0.4");
		Assert.Equal(40 - 5, Hp(enemy));
		Assert.Empty(Object.FindObjectsOfType<ProjectileBehaviour>());
	}

	[Fact]
	public void CrossbowShootsOneStunningBoltThenReloads()
	{
		// Set as the prefab's start secondary so the run begins with the crossbow.
		PlayerPrefab.startSecondary = Weapon(7);
		EnemyBehaviour enemy = Arena(3)[0];
		// One bolt hits for 25 and stuns for 1 s, leaving 7; a shot straight after fires nothing,
		// and after 0.5 s more the next one takes ammo to 6.
		Do("press Mouse1", "wait 1.1", "hold Mouse1 0.6", "wait 0.3");
		Assert.Equal(40 - 25, Hp(enemy));
		Assert.Equal("7 bolts", Text("SecondaryWeaponAmmo"));
		Assert.Equal(1, Stun(enemy).time);
		Do("hold Mouse1 0.6", "wait 0.3");
		Assert.Equal(7, Player.secondaryWeaponController.currentAmmo);
		Do("wait 0.5", "hold Mouse1 0.6", "wait 0.3");
		Assert.Equal(6, Player.secondaryWeaponController.currentAmmo);
	}

	[Fact]
	public void EmptyFireballIsDroppedAndAnEmptyBowKeptWhileTheStoneIsThrown()
	{
		EnemyBehaviour enemy = Arena(3)[0];
		// A fireball with one charge deals 30 and, once empty, is dropped, so the stone becomes
		// the secondary again.
		Player.ChangeSecondary(Weapon(6), 1);
		Do("hold Mouse1 1.1", "wait 0.5");
		Assert.Equal(40 - 30, Hp(enemy));
		Assert.False(Player.secondaryWeapon);
		Assert.Equal("Stone", Text("SecondaryWeaponName"));
		Do("hold Mouse1 0.7", "wait 0.5");
		Assert.Equal(40 - 35, Hp(enemy));
		// An empty bow is kept as secondary, yet Mouse1 still throws the stone, which kills the
		// enemy at 5 health while the HUD reads 0 arrows.
		Player.ChangeSecondary(Weapon(5), 0);
		Do("wait 0.3", "hold Mouse1 0.7", "wait 0.5");
		Assert.True(enemy.isDead);
		Assert.Equal("0 arrows", Text("SecondaryWeaponAmmo"));
	}

	[Fact]
	public void PotionHealsCountsAndSoundsUntilNoneIsLeft()
	{
		Arena();
		PlayerController p = Player;
		AudioSource sound = p.transform.Find("Sound_PotionDrink").GetComponent<AudioSource>();
		// From 30, one potion heals 50% up to 80; with none left, a second press changes nothing
		// and plays no sound.
		p.health = 30;
		Do("press F");
		Assert.Equal(80, p.health);
		Assert.Equal(1, sound.playCount);
		Assert.Contains("HeartsPopup: \"50% healed\"", Host.Look());
		Assert.Equal("0 / 2", Text("PotionsText"));
		Do("press F");
		Assert.Equal(80, p.health);
		Assert.Equal(1, sound.playCount);
	}

	[Fact]
	public void SpaceSwapsWeaponsWithPickUpsLeavingTheOldOne()
	{
		Arena();
		PlayerController p = Player;
		Vector3 at = p.transform.position;
		// Standing on the pick-up does not take it; Space does, and with no secondary held the
		// pick-up just disappears.
		Spawn<Transform>(PickUps[7], at);
		Do("wait 0.1");
		Assert.False(p.secondaryWeapon);
		Do("press Space");
		Assert.Equal("Crossbow", p.secondaryWeaponController.displayName);
		Assert.Empty(Object.FindObjectsOfType<WeaponPickUpBehaviour>());
		Spawn<Transform>(PickUps[1], at);
		// Swapping the main weapon drops the sword as a pick-up; taking it back returns Rusty
		// Sword with the 12 resource set here, so the dropped weapon keeps its state.
		p.weaponController.currentResource = 12;
		Do("press Space");
		Assert.Equal("Chipped Axe", p.weaponController.GetFullName());
		Assert.Equal("Sword", Object.FindObjectsOfType<WeaponPickUpBehaviour>().Single().weapon.name);
		Do("wait 0.1", "press Space");
		Assert.Equal("Rusty Sword", p.weaponController.GetFullName());
		Assert.Equal(12, p.weaponController.currentResource);
	}

	[Fact]
	public void DamageOverTimeAndSlowsShowIconsFlashRedAndCanKill()
	{
		Arena();
		PlayerController p = Player;
		Transform icons = p.transform.Find("StatusIconsPivot");
		SpriteRenderer helmet = p.transform.Find("PlayerHead/Helmet").GetComponent<SpriteRenderer>();
		// Half speed for 0.6 s shortens the 0.5 s walk to 1.1 to 1.4 units against 2.3 to 2.7
		// normally; health reads 96 after it and 92 once the effects end.
		p.AddDOT(DOT.DOT_ACID, 1, 0.5f, 4, "Dragon");
		p.AddSpeedReduction(0.5f, 0.6f);
		Do("hold D 0.5");
		Assert.InRange(p.transform.position.x, 1.1f, 1.4f);
		Assert.Equal(96, p.health);
		Assert.True(helmet.color.g < 1);
		// Two status icons are fanned at -15 and 15 degrees, and both go once the effects expire.
		Assert.Equal(new[] { -15f, 15f }, icons.GetComponentsInChildren<StatusIconBehaviour>().Select(i => i.angle));
		Do("wait 1");
		Assert.Equal(92, p.health);
		Assert.Equal(0, icons.childCount);
		Assert.Equal(1, helmet.color.g);
		// A heavy bleed kills within 0.3 s, switching the helmet to the dead sprite and removing
		// the weapon.
		p.AddDOT(DOT.DOT_BLEED, 1, 0.1f, 50, "Dragon");
		Do("wait 0.3");
		Assert.True(p.isDead);
		Assert.Equal("player_dead", helmet.sprite.name);
		Assert.False(p.weapon);
	}

	[Fact]
	public void HudShowsHeartsWeaponsAmmoBottleMarksAndTheHourglass()
	{
		Arena();
		PlayerController p = Player;
		string look = Host.Look();
		foreach (string part in new[] { "HealthPanel: hearts [#####]", "PrimaryWeaponName: \"Rusty Sword\"", "PrimaryWeaponResource: \"30 / 30\"", "SecondaryWeaponName: \"Stone\"", "PotionsText: \"1 / 2\"" })
			Assert.Contains(part, look);
		Assert.Equal(Color.clear, GameObject.Find("Marks").GetComponent<Image>().color);
		p.health = 70;
		// Three maximum potions switch the bottle sprite to bottle3_1, and a single bolt is named
		// in the singular.
		p.maxPotions = 3;
		p.ChangeSecondary(Weapon(7), 1);
		Do("wait 0.1");
		Assert.Contains("HealthPanel: hearts [###20]", Host.Look());
		Assert.Equal("1 bolt", Text("SecondaryWeaponAmmo"));
		Assert.Equal("bottle3_1", Sprite("PotionsImage"));
		// With maximum health 240, the hearts move to HealthMorePanel and HealthPanel is no longer
		// shown.
		p.maxHealth = 240;
		p.health = 230;
		Do("wait 0.1");
		look = Host.Look();
		Assert.Contains("HealthMorePanel: hearts [###########2]", look);
		Assert.DoesNotContain("HealthPanel:", look);
		Assert.Equal("topheart0_full", Sprite("HUDCanvas/HealthMorePanel/Heart11"));

		AudioSource ticking = GameObject.Find("Hourglass").GetComponent<AudioSource>();
		// Hourglass thresholds: sand1 by 10 s, ticking starting between 49.9 and 50.1 s, time's up
		// with sand6 by 60 s; finishing the level stops the ticking and turns the clear marks
		// white.
		LevelTime(10.1f);
		Assert.Equal("sand1", Sprite("Sand"));
		LevelTime(49.9f);
		Assert.False(ticking.isPlaying);
		LevelTime(50.1f);
		Assert.True(ticking.isPlaying);
		LevelTime(60.1f);
		Assert.Contains("TimePopup: \"time's up\"", Host.Look());
		Assert.Equal("sand6", Sprite("Sand"));
		Game.FinishLevel();
		Do("wait 0.1");
		Assert.False(ticking.isPlaying);
		Assert.Equal(Color.white, GameObject.Find("Marks").GetComponent<Image>().color);
		Assert.Equal("marks01", Sprite("Marks"));
	}
}
