/*
 * Drives whole runs and checks what happens between levels: the portal, the end-of-level board
 * with its experience and par-time bonus, stage changes with their unlocks, music and tiles, the
 * collectible level, game over and the final screen. Each test starts a run with StartRun,
 * advances game time with Do("wait …") scripts, then reads UI text, the save in Progress and the
 * Log. FinishLevel below is the shortcut most tests use to end a level at a chosen point of the
 * run.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class FlowTests : TestGame
{
	/// <summary>
	/// Sets the completed-level count before killing every enemy and entering the portal, so the
	/// next level's number comes out as levelsCompleted + 2: FinishLevel(3) leads to level 5.
	/// </summary>
	void FinishLevel(int levelsCompleted)
	{
		Game.levelsCompleted = levelsCompleted;
		KillAll();
		EnterPortal();
	}

	[Fact]
	public void KillingEveryEnemyOpensThePortalToTheNextLevel()
	{
		StartRun();
		// Captured before the level changes; the checks after the portal expect these same objects
		// to come back alive at level 2.
		EnemyBehaviour[] enemies = Enemies;
		// All but the first enemy die first, so the portal can be seen still closed while one is
		// left.
		foreach (EnemyBehaviour enemy in enemies.Skip(1))
			enemy.GetDamage(10000, 0);
		Assert.False(Portal.isActive);
		enemies[0].GetDamage(10000, 0);
		Assert.True(Portal.isActive);
		// Kept below maximum so the par-time heal shows: 50 becomes 60 here, while the over-par
		// test keeps 50.
		Player.health = 50;
		EnterPortal();
		Assert.True(Game.isControlDisabled());
		Do("wait 3.2");
		// 30 here against 20 in the over-par test, so the par-time bonus accounts for the extra
		// 10.
		Assert.Equal("+30", Text("NewExp"));
		Assert.Equal("30", Text("TotalExp"));
		Assert.True(Shown("ParTimeBonus"));
		Assert.Equal(60, Player.health);
		Assert.Contains(enemies, e => e.level == 2);
		Assert.Equal(2, Game.GetLevelNumber());
		Assert.False(Portal.isActive);
		Assert.All(enemies, e => Assert.False(e.isDead));
		Assert.True(GameObject.Find("Sunlight").activeSelf);
		// One line for the first level from StartRun and one for level 2.
		Assert.Equal(2, Log.Count(l => l.StartsWith("Level generated")));
		Assert.False(Game.isControlDisabled());
	}

	[Fact]
	public void LevelOverParTimeGivesNoBonusNorHeal()
	{
		StartRun();
		// A par time of -1 is passed before the level even starts, so this level always ends over
		// par.
		StageHelper.Instance.stages[0].parTime = -1;
		Player.health = 50;
		FinishLevel(0);
		Do("wait 3.2");
		Assert.Equal("+20", Text("NewExp"));
		Assert.False(Shown("ParTimeBonus"));
		Assert.Equal(50, Player.health);
	}

	[Fact]
	public void StageBoundaryPaysTheStageOnceNamesTheUnlockAndChangesTheLook()
	{
		StartRun();
		// With 1650 run exp and four levels done, the stage boundary leaves the save at level 4
		// with 80 exp.
		Game.expForThisRun = 1650;
		FinishLevel(4);
		Assert.Equal(4, Progress.save.level);
		Assert.Equal(80, Progress.save.exp);
		Assert.True(Logged("You've unlocked Squire, Iron Helm, Trapwise!"));
		Assert.Equal("Stage I", Text("StageCompletedNumber"));
		// The stage switch takes longer than a plain level change; by 6.2 s the second stage's
		// music and wall tiles are in place and Sunlight is gone.
		Do("wait 6.2");
		Assert.Equal("music_stage2", Music.clip.name);
		Assert.Equal(1, StageHelper.Instance.GetCurrentStageNumber());
		Assert.All(Object.FindObjectsOfType<LevelObjectBehaviour>(), w => Assert.Equal("tiles2_wall", w.GetComponent<SpriteRenderer>().sprite.name));
		Assert.False(GameObject.Find("Sunlight"));
		// The next level inside the same stage must not pay the stage again: save level and exp
		// stay put and "exp for this stage" is logged once.
		FinishLevel(5);
		Do("wait 2.5");
		Assert.Equal(4, Progress.save.level);
		Assert.Equal(80, Progress.save.exp);
		Assert.Equal(1, Log.Count(l => l.Contains("exp for this stage")));
	}

	[Fact]
	public void CollectibleOnLevelFiveIsPickedUpAndShownOnTheBoard()
	{
		StartRun();
		FinishLevel(3);
		Do("wait 3.2");
		CollectibleBehaviour collectible = Object.FindObjectOfType<CollectibleBehaviour>();
		Assert.Equal(5, Game.GetLevelNumber());
		Player.transform.position = collectible.transform.position;
		Do("wait 0.1");
		// Unity's bool operator reports the destroyed object as false, yet its collectible field
		// can still be read on the next line.
		Assert.False(collectible);
		Assert.Equal(collectible.collectible.name, Collectibles.GetUnlocked().Single().name);
		FinishLevel(4);
		Do("wait 2.2");
		Assert.True(Shown("CollectibleBonus"));
	}

	[Fact]
	public void NoCollectibleLevelWhenAllAreUnlocked()
	{
		// With every collectible already unlocked there is nothing to place, so level 5 is
		// generated without one.
		foreach (Collectible c in Collectibles.collectibles)
			Collectibles.Unlock(c);
		StartRun();
		FinishLevel(3);
		Do("wait 3.2");
		Assert.Equal(5, Game.GetLevelNumber());
		Assert.Null(Object.FindObjectOfType<CollectibleBehaviour>());
	}

	[Fact]
	public void GameOverNamesTheEnemyShowsTheRunAndSavesStatistics()
	{
		StartRun();
		// 300 exp is enough for the first unlock, which the game over seals then name as Squire.
		Game.expForThisRun = 300;
		Die("Orc");
		Assert.True(Shown("GameOver"));
		Assert.Equal("Killed by\nOrc.", Text("KillerText"));
		Assert.Equal("portrait_orc", Sprite("KillerPortrait"));
		Assert.StartsWith("\"", Text("FlavourText"));
		Assert.Equal("Squire", GameObject.Find("SealsBlock1").GetComponentInChildren<ShowTooltip>().text);
		Assert.Equal("Levels completed: 0", Text("LevelScore"));
		Assert.Equal("Spent time: 2 s", Text("TimeScore"));
		// The saved statistics string keeps the killer as "Killed by :" followed by the name.
		Assert.Contains("Killed by :Orc", PlayerPrefs.GetString("Statistics"));
		Assert.Equal("music_game_over", Music.clip.name);
		Do("click RestartButton", "wait 2.5");
		FinishLevel(4);
		Assert.False(Logged("You've unlocked"));
	}

	[Fact]
	public void GameOverByATrapOrByThePlayersOwnDustCloud()
	{
		StartRun();
		Die(Traps[1].GetComponent<TrapBehaviour>().displayName);
		Assert.Equal("portrait_spear_trap", Sprite("KillerPortrait"));
		Assert.Equal("\"It was waiting behind the wall all along.\"", Text("FlavourText"));
		Do("click RestartButton", "wait 2.5");
		// One health point and the hammer's dust cloud on the player: the cloud hurts its owner,
		// and the killer shown is Sir Bucket.
		Player.health = 1;
		Spawn<Transform>(Weapon(3).GetComponent<HammerWeaponController>().dustCloudObject, Player.transform.position);
		Do("wait 0.5");
		Assert.Equal("Killed by\nSir Bucket.", Text("KillerText"));
		Assert.Equal("portrait_sir_bucket", Sprite("KillerPortrait"));
	}

	[Fact]
	public void LastLevelShowsTheEndScreenAndGrantsTheRestOnce()
	{
		StartRun();
		Game.expForThisRun = 250;
		// Of 250 run exp, 200 count as already given, so the end screen adds only the rest; the
		// save reads 140, and is read again after 3 more seconds to show it is paid once.
		Game.givedExp = 200;
		FinishLevel(24);
		Do("wait 2.5");
		Assert.True(Shown("GameFinish"));
		Assert.False(Shown("GameOver"));
		Assert.Equal(140, Progress.save.exp);
		Assert.Equal("music_game_finish", Music.clip.name);
		Assert.Contains("Levels completed", PlayerPrefs.GetString("Statistics"));
		Do("wait 3");
		Assert.Equal(140, Progress.save.exp);
		Assert.True(Game.isControlDisabled());
	}
}
