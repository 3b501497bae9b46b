using System;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class EnemyTests : TestGame
{
	/// <summary>
	/// Read again on every use, so after the player moves, P gives the new position.
	/// </summary>
	static Vector3 P
	{
		get { return Player.transform.position; }
	}

	// Clears the level's traps and parks the enemies far outside the room.
	static void Park()
	{
		DestroyAll<TrapBehaviour>();
		// Parked enemies sit 5 apart along x: the first at (100, 100), the next at (105, 100),
		// then (110, 100) and so on.
		int k = 0;
		foreach (EnemyBehaviour e in Enemies)
			e.transform.position = new Vector3(100 + 5 * k++, 100, 0);
	}

	// Puts the enemy at the offset from the player, in the start column, which has no inner walls.
	static EnemyBehaviour Alone(string name, float x, float y)
	{
		// Park runs first, so every other enemy stays far away while only the named one is brought
		// back.
		Park();
		EnemyBehaviour enemy = Enemy(name);
		enemy.transform.position = P + new Vector3(x, y, 0);
		return enemy;
	}

	// Kills the enemies in this order (the last one earns the most), then walks into the portal.
	void FinishLevel(params string[] order)
	{
		foreach (string name in order)
			Enemy(name).GetDamage(1000, 0);
		// The portal goes one unit above the player, which the 0.3 s hold of W is meant to cover.
		Portal.transform.position = P + Vector3.up;
		Do("wait 0.1", "hold W 0.3", "wait 4");
	}

	[Fact]
	public void EnemySeesChasesClawsAndDiesWithSplashes()
	{
		StartRun();
		EnemyBehaviour ghoul = Alone("Ghoul", 0, 4);
		Do("wait 2");
		Assert.True(ghoul.isPlayerSeen);
		// Two seconds after being placed 4 units away, the ghoul must have closed in to between
		// 0.6 and 1.5 units and taken at least 8 health.
		Assert.InRange(Vector3.Distance(ghoul.transform.position, P), 0.6f, 1.5f);
		Assert.True(Player.health <= 92);
		// Three rounds of aiming at the ghoul and holding Mouse0 for 0.6 s.
		for (int i = 0; i < 3; i++)
		{
			Aim(ghoul.transform.position);
			Do("hold Mouse0 0.6", "wait 0.2");
		}
		Assert.True(ghoul.isDead);
		Assert.Contains(GameObject.FindGameObjectsWithTag("Splash"), s => s.name.StartsWith("BigSplash"));
	}

	[Fact]
	public void WallsBlockSightAndWayOfTheSearchThenTheEnemyWandersBetweenWaypoints()
	{
		StartRun();
		ClearInnerWalls();
		EnemyBehaviour imp = Alone("Imp", 0, 4);
		// A second wall copied one unit up and one to the right widens the block between the imp,
		// 4 units above, and the player.
		GameObject wall = Spawn<Transform>(LevelGenerator.Instance.wallPrefab, P + Vector3.up).gameObject;
		Spawn<Transform>(wall, P + new Vector3(1, 1, 0));
		Do("wait 0.1");
		Assert.False(imp.isPlayerSeen);
		wall.SetActive(false);
		Do("wait 0.1");
		Assert.True(imp.isPlayerSeen);
		wall.SetActive(true);
		// Waits (at most 2 s) until the imp stands still for a frame.
		Vector3 stuck = Vector3.zero;
		// The loop ends when the imp's position matches the previous frame under the approximate
		// ==, or after 100 steps of 0.02 s.
		for (int frame = 0; frame < 100 && imp.transform.position != stuck; frame++)
		{
			stuck = imp.transform.position;
			Do("wait 0.02");
		}
		Assert.False(imp.isPlayerSeen);
		// The imp stopped 0.7 to 0.95 above the wall's centre, held on the far side of it.
		Assert.InRange(stuck.y - wall.transform.position.y, 0.7f, 0.95f);
		Do("wait 1.5");
		// Assert.Equal goes through Equals, which compares exactly, unlike the == in the loop
		// above.
		Assert.Equal(stuck, imp.transform.position);

		// With a view distance of 0 the imp cannot see the player, so only waypoint wandering
		// moves it.
		imp.viewDistance = 0;
		GameObject[] wayPoints = GameObject.FindGameObjectsWithTag("WayPoint");
		Func<GameObject> reached = () => wayPoints.FirstOrDefault(w => Vector3.Distance(w.transform.position, imp.transform.position) < 0.15f);
		Until(() => reached(), 20);
		GameObject first = reached();
		Assert.NotNull(first);
		// The second wait needs a waypoint other than the first one reached, which shows the imp
		// moved on between two.
		Until(() => reached() && reached() != first, 20);
		Assert.NotNull(reached());
	}

	[Fact]
	public void EnemiesLevelUpRevivedOnTheNextLevelWithPerksOnTheBoard()
	{
		StartRun();
		// The ghoul is killed last on both levels.
		FinishLevel("Imp", "Orc", "Dragon", "Ghoul");
		FinishLevel("Imp", "Orc", "Dragon", "Ghoul");
		EnemyBehaviour ghoul = Enemy("Ghoul");
		Assert.Equal(4, ghoul.level);
		Assert.False(ghoul.isDead);
		Assert.Equal(ghoul.maxHealth, Hp(ghoul));
		int perk = Assert.Single(ghoul.activePerks);
		// The board entry is found by the text of its Name child.
		MonsterInfoBehaviour info = Object.FindObjectsOfType<MonsterInfoBehaviour>().Single(m => m.transform.Find("Name").GetComponent<UnityEngine.UI.Text>().text == "Ghoul");
		Assert.Equal(PerkHelper.Instance.GetPerkName(perk), info.transform.Find("Perks/Perk1").GetComponent<ShowTooltip>().text);
		Assert.True(Logged("Ghoul (Warrior) gets a perk"));
	}

	[Fact]
	public void LevelUpSpendsExpEqualToTheCostAndGrantsAPerkOnLevel3()
	{
		StartRun();
		EnemyBehaviour imp = Enemy("Imp");
		// The private exp field is set to 210 before LevelUp, which must end at level 3 with
		// exactly one perk.
		typeof(EnemyBehaviour).GetField("exp", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(imp, 210f);
		imp.LevelUp();
		Assert.Equal(3, imp.level);
		Assert.Single(imp.activePerks);
	}

	[Fact]
	public void InvisibleEnemyFadesOutOfSightAndShowsWhenItSeesThePlayerAndNightVisionSeesFar()
	{
		StartRun();
		ClearInnerWalls();
		// 9.9 units to the side is out of the orc's sight until NightVision is added.
		EnemyBehaviour orc = Alone("Orc", 9.9f, 0);
		Do("wait 0.1");
		Assert.False(orc.isPlayerSeen);
		orc.activePerks.Add((int)PerkType.NightVision);
		Do("wait 0.1");
		Assert.True(orc.isPlayerSeen);
		EnemyBehaviour imp = Alone("Imp", 0, -100);
		imp.activePerks.Add((int)PerkType.Invisibility);
		SpriteRenderer head = imp.transform.Find("EnemyHead").GetComponent<SpriteRenderer>();
		Do("wait 0.6");
		// Far from the player, the invisible imp's head fades below 0.1 alpha in 0.6 s. Placed 3
		// units away, it sees the player and is fully shown again.
		Assert.True(head.color.a < 0.1f);
		imp.transform.position = P + new Vector3(0, 3, 0);
		Do("wait 0.6");
		Assert.True(imp.isPlayerSeen);
		Assert.Equal(1, head.color.a);
	}

	[Fact]
	public void DragonClawsWoundBurnThrowBackAndSlowAndFoldsItsWings()
	{
		// Single(d => d) relies on the engine Object's bool conversion to pick the one enemy
		// prefab with a DragonBehaviour.
		DragonBehaviour prefab = LevelGenerator.Instance.enemyPrefabs.Select(p => p.GetComponent<DragonBehaviour>()).Single(d => d);
		prefab.throwbackChance = prefab.slowdownChance = prefab.woundChance = prefab.acidBurnChance = 100;
		StartRun();
		EnemyBehaviour dragon = Alone("Dragon", 0, 2.5f);
		dragon.activePerks.AddRange(new[] { (int)PerkType.ThrowsBack, (int)PerkType.PoisonAttack, (int)PerkType.BleedingAttack });
		float y = P.y;
		Until(() => Player.health < 100, 3);
		Assert.Equal(100 - 12, Player.health);
		Assert.NotNull(Player.FindDOT("poison"));
		Assert.NotNull(Player.FindDOT("bleeding"));
		Do("wait 0.2");
		// 0.2 s after the hit, the throw-back has moved the player more than one unit down.
		Assert.True(P.y < y - 1);
		dragon.activePerks.Remove((int)PerkType.ThrowsBack);
		dragon.activePerks.Add((int)PerkType.SlowsDown);
		Until(() => Player.GetRealSpeed() < 100, 4);
		Assert.Equal(60, Player.GetRealSpeed(), 3);
		Animator wings = dragon.transform.Find("EnemyHead/Wings").GetComponent<Animator>();
		dragon.GetDamage(1000, 0);
		Assert.False(wings.enabled);
		dragon.Revive();
		Assert.True(wings.enabled);
	}

	[Fact]
	public void DragonRageHitsHarderAndRegenerationRepeatsEveryPeriod()
	{
		StartRun();
		EnemyBehaviour dragon = Alone("Dragon", 0, 2.5f);
		dragon.activePerks.AddRange(new[] { (int)PerkType.Enraging, (int)PerkType.Regenerating });
		dragon.GetDamage(60, 0);
		Assert.Equal(AdditionalSpritesHelper.Instance.icon_rage, dragon.transform.Find("StatusIcon").GetComponent<SpriteRenderer>().sprite);
		Until(() => Player.health < 100, 3);
		// The enraged dragon takes 18 per claw, against 12 in the test above.
		Assert.Equal(100 - 18, Player.health);
		Do("wait 1");
		Assert.Equal(20, Hp(dragon));
		Until(() => Hp(dragon) > 20, 3);
		// 20 to 24 is one regeneration step of 4. The further 2.1 s give 32, two more steps.
		Assert.Equal(24, Hp(dragon));
		Do("wait 2.1");
		Assert.Equal(32, Hp(dragon));
	}

	[Fact]
	public void TrapArmedByThePlayerStrikesThrowsBackAndRecharges()
	{
		StartRun();
		Park();
		Transform blade = Spawn<Transform>(Traps[1], P + Vector3.up).Find("Blade");
		float rest = blade.localPosition.y;
		// No strike at 0.3 s, one strike of 20 by 0.8 s, and the player is thrown below y -0.4.
		Do("wait 0.3");
		Assert.Equal(100, Player.health);
		Do("wait 0.5");
		Assert.Equal(80, Player.health);
		Assert.True(P.y < -0.4f);
		Do("hold W 0.25", "wait 0.5");
		Assert.Equal(80, Player.health);
		// While the blade is between 0.2 and 0.8 above its rest, it does not strike again. After
		// 1.5 s more it strikes a second time.
		Assert.InRange(blade.localPosition.y, rest + 0.2f, rest + 0.8f);
		Do("wait 1.5");
		Assert.Equal(60, Player.health);
	}

	[Fact]
	public void TrapsAreArmedByLiveEnemiesWithoutPerk11AndFadeWithDistance()
	{
		StartRun();
		EnemyBehaviour imp = Alone("Imp", 0, -100);
		EnemyBehaviour orc = Enemy("Orc");
		orc.activePerks.Add(11);
		// The asserted health after 1 s shows which of the two enemies' traps struck. Orc has perk
		// 11.
		imp.GetDamage(0, 0, 5);
		orc.GetDamage(0, 0, 5);
		Spawn<TrapBehaviour>(Traps[1], imp.transform.position + Vector3.up);
		Spawn<TrapBehaviour>(Traps[1], orc.transform.position + Vector3.up);
		// This trap stands 4.5 units from the player and must play at volume 0.3. The player, far
		// from the other traps, keeps 100.
		AudioSource near = Spawn<AudioSource>(Traps[1], P + new Vector3(0, 4.5f, 0));
		Do("wait 1");
		Assert.Equal(10, Hp(imp));
		Assert.Equal(60, Hp(orc));
		Assert.Equal(0.3f, near.volume, 3);
		Assert.Equal(100, Player.health);
	}

	[Fact]
	public void KilledCarrierDropsABagThatOpensOnContact()
	{
		foreach (Stage stage in StageHelper.Instance.stages)
		{
			// With every stage at 100 bag chance and 0 double chance, exactly one enemy carries
			// exactly one bag on the next level.
			stage.bagChance = 100;
			stage.doubleBagChance = 0;
		}
		StartRun();
		Func<EnemyBehaviour, bool> carries = e => e.transform.Find("EnemyHead/BagPivot").gameObject.activeSelf;
		Assert.DoesNotContain(Enemies, e => carries(e));
		FinishLevel("Imp", "Orc", "Dragon", "Ghoul");
		EnemyBehaviour carrier = Enemies.First(carries);
		// The carrier is killed 1.5 above the player, and walking up for 0.5 s reaches its bag.
		Alone(carrier.displayName, 0, 1.5f).GetDamage(1000, 0);
		Do("wait 0.1");
		Assert.Single(GameObject.FindGameObjectsWithTag("Bag"));
		Do("hold W 0.5");
		Assert.Empty(GameObject.FindGameObjectsWithTag("Bag"));
		Assert.True(Logged("Bag opened"));
		Assert.Contains("Popup: \"", Host.Look());
	}

	[Fact]
	public void BagsOfferOnlyUpgradesThePlayerCanTakeAndNoneToTheDead()
	{
		StartRun();
		Park();
		Player.maxPotions = 5;
		for (int i = 0; i < 30; i++)
		{
			Spawn<BagBehaviour>(PrefabsHelper.Instance.bag, P);
			Do("wait 0.04");
		}
		Assert.Equal(30, Log.Count(l => l.StartsWith("Bag opened")));
		// Thirty bags leave the cap of 5 potions unchanged and never offer ammo.
		Assert.Equal(5, Player.maxPotions);
		Assert.False(Logged("Bag opened: ammo"));
		// After the player dies, a new bag is not opened and stays.
		Player.Damage(1000);
		Spawn<BagBehaviour>(PrefabsHelper.Instance.bag, P);
		Do("wait 0.1");
		Assert.Single(GameObject.FindGameObjectsWithTag("Bag"));
	}
}
