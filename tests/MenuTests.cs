/*
 * Clicks, hovers and key presses on the menus, checked through what the scene shows: starting a
 * run with or without the tutorial, the vault with its exhibits and portal, the statistics panel
 * with seals, metrics and reset, pausing, restarting, going back to the main menu, and tooltips.
 * Do runs a script of steps such as "click X", "press Escape", "hold D 0.2" and "wait 0.5" in
 * order while game time advances. Shown, Text, Selected and Tip then read the resulting UI by
 * object name or path.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MenuTests : TestGame
{
	/// <summary>
	/// Reads the tooltip component at path, whose text and description are what a seal or perk
	/// shows on hover.
	/// </summary>
	static ShowTooltip Tip(string path) => Get(path).GetComponent<ShowTooltip>();

	[Fact]
	public void StartGameShowsTheTutorialThenTheFirstLevel()
	{
		Do("click StartGameButton");
		Assert.True(Shown("TutorialPanel"));
		Assert.False(Shown("StartMenuPanel"));
		// The first level is not yet generated 0.5 s after the tutorial closes but is by 0.6 s,
		// and the HUD appears only about 2 s after that.
		Do("click TutorialPanel", "wait 0.5");
		Assert.False(Logged("Level generated"));
		Do("wait 0.1");
		Assert.True(Logged("Level generated"));
		Assert.False(Shown("HUDCanvas"));
		Do("wait 2");
		Assert.True(Shown("HUDCanvas"));
		Assert.NotEmpty(Text("MonsterInfo1/Name"));
		// With no exp yet, the first seal already tells the 300 still missing for the first
		// unlock.
		Assert.StartsWith("Earn 300 more", Tip("PauseMenuPanel/SealsPanel/Seal1").description);
		Assert.True(Shown("AdviceText"));
		Assert.Equal("music_start", Music.clip.name);
	}

	[Fact]
	public void StartGameIgnoresEarlyPressesAndSkipsTheTutorialPastLevelThree()
	{
		StartRun();
		// A start click right after returning to the main menu is ignored and the menu stays;
		// after a 0.1 s wait the same click starts a run.
		Do("press Escape", "click MainMenuButton", "click StartGameButton");
		Assert.True(Shown("StartMenuPanel"));
		// Save level 4 is past level three, so the tutorial is skipped and the run starts
		// directly.
		Progress.save.level = 4;
		Do("wait 0.1", "click StartGameButton");
		Assert.False(Shown("TutorialPanel"));
		Assert.False(Shown("StartMenuPanel"));
		Do("wait 2.5");
		Assert.True(Shown("HUDCanvas"));
	}

	[Fact]
	public void PolandRiftStartsARunWithoutTutorial()
	{
		Do("click PolandRift");
		Assert.False(Shown("TutorialPanel"));
		Do("wait 2.5");
		Assert.True(Logged("Level generated"));
		Assert.True(Shown("HUDCanvas"));
		Assert.NotNull(Player);
	}

	[Fact]
	public void VaultShowsTheUnlockedCollectiblesAndItsPortalStartsARun()
	{
		// Only collectibles[2] is unlocked, so the vault log counts one and its exhibit shows that
		// entry's name, flavour text and the collectible_3 sprite.
		Collectibles.Unlock(Collectibles.collectibles[2]);
		Do("click VaultButton", "wait 2.5");
		Assert.True(Logged("Vault generated: "));
		Assert.True(Logged(", 1 collectibles"));
		Assert.True(Portal.isActive);
		Assert.False(Shown("HUDCanvas"));
		Vector3 exhibit = Object.FindObjectOfType<CollectibleBehaviour>().transform.position;
		// Starting one unit left of the exhibit, holding D for 0.2 s walks into it and opens the
		// vault panel.
		Player.transform.position = exhibit + new Vector3(-1, 0, 0);
		Do("hold D 0.2");
		Assert.True(Shown("VaultPanel"));
		Assert.Equal(Collectibles.collectibles[2].name, Text("VaultPanel/CollectibleText"));
		Assert.Equal(Collectibles.collectibles[2].flavorText, Text("VaultPanel/CollectibleDescr"));
		Assert.Equal("collectible_3", Sprite("VaultPanel/CollectibleImage"));
		// The panel has a minimal display time; once 0.6 s have passed, Space closes it.
		Do("wait 0.6", "press Space");
		Assert.False(Shown("VaultPanel"));
		Player.transform.position = Portal.transform.position + new Vector3(-1, 0, 0);
		// Cleared so the "Level generated" below can only come from the portal, not from building
		// the vault.
		Log.Clear();
		Do("hold D 0.2", "wait 3");
		Assert.True(Logged("Level generated"));
		Assert.True(Shown("HUDCanvas"));
		Assert.False(Game.isEnteringTheVault);
		Assert.Equal("music_start", Music.clip.name);
	}

	[Fact]
	public void VaultPanelHidesOnMoveOnlyAfterItsMinimalTimeAndEscapeLeavesTheVault()
	{
		Collectibles.Unlock(Collectibles.collectibles[0]);
		Do("click VaultButton", "wait 2.5");
		Vector3 exhibit = Object.FindObjectOfType<CollectibleBehaviour>().transform.position;
		Player.transform.position = exhibit + new Vector3(-1, 0, 0);
		// Moving down right after the panel opened does not close it; after 0.5 s more, the same
		// move does.
		Do("hold D 0.2", "hold S 0.1");
		Assert.True(Shown("VaultPanel"));
		Do("wait 0.5", "hold S 0.1");
		Assert.False(Shown("VaultPanel"));
		Do("press Escape");
		Assert.True(Shown("StartMenuPanel"));
		// Escape from the vault goes straight to the start menu and removes the player.
		Assert.Null(Player);
	}

	[Fact]
	public void StatisticsShowsSealsAndMetricsAndResetWipesEverything()
	{
		StartRun();
		// 300 exp passes the first unlock, so Seal1 names it and Seal2 tells the 500 still missing
		// for the next.
		Progress.AddExp(300);
		Collectibles.Unlock(Collectibles.collectibles[0]);
		Stats.Save(false);
		Do("press Escape", "click MainMenuButton", "wait 0.1", "click StatisticsButton");
		Assert.True(Shown("StatisticsPanel"));
		Assert.Equal(Progress.unlocksInfo[0].name, Tip("StatisticsPanel/SealsPanel/Seal1").text);
		Assert.Equal("Earn 500 more experience points for next unlock.", Tip("StatisticsPanel/SealsPanel/Seal2").description);
		Assert.Contains(Engine.SceneObjects(), o => o.name == "MetricLine(Clone)" && o.activeInHierarchy && o.GetComponentInChildren<Text>().text == "Runs started");
		Do("press Escape");
		Assert.True(Shown("StartMenuPanel"));
		// Leaving statistics with Escape leaves StartGameButton selected.
		Assert.Equal("StartGameButton", Selected);
		Do("click StatisticsButton", "click ResetButton");
		// Reset asks first: its button hides until ReallyButton confirms the wipe.
		Assert.False(Shown("ResetButton"));
		Do("click ReallyButton");
		Assert.True(Shown("StartMenuPanel"));
		Assert.Equal(1, Progress.save.level);
		Assert.Empty(Stats.metrics);
		Assert.Equal(0, Collectibles.GetNumberOfUnlocked());
		Log.Clear();
		Do("wait 0.1");
		// After the wipe, tips count as never shown, so a new run logs one again.
		StartRun();
		Assert.True(Logged("Tip: "));
	}

	[Fact]
	public void MetricsTableIsSortedWithTotalsForCountersAndBackCancelsAReset()
	{
		// Run time is saved as 30, then 45.5, and shows 45.5 in the first and last columns with
		// the average 37.75 rounded to 37.8. Killed by :Ghoul, set with 1 as third argument, adds
		// its 1 on each of the two saves, totals 2 with empty average and last columns, and loses
		// its colon.
		Stats.SetMetric("Run time", 30, 0);
		Stats.SetMetric("Enemies killed", 3, 0);
		Stats.SetMetric("Killed by :Ghoul", 1, 1);
		Stats.Save(false);
		Stats.SetMetric("Run time", 45.5f, 0);
		Stats.Save(false);
		// Reset then Back cancels the wipe: reopening statistics still shows every row and the
		// reset button.
		Do("click StatisticsButton", "click ResetButton", "click BackButton", "click StatisticsButton");
		string[] rows = Engine.SceneObjects().Where(o => o.name == "MetricLine(Clone)").Select(o => string.Join("|", o.GetComponentsInChildren<Text>().Select(t => t.text))).ToArray();
		Assert.Equal(new[] { "Enemies killed|3|3.0|3", "Run time|45.5|37.8|45.5", "Killed by Ghoul|2||" }, rows);
		Assert.True(Shown("ResetButton"));
		// After a second cancel, pressing Reset again still keeps the statistics panel open.
		Do("click ResetButton", "click BackButton", "click StatisticsButton", "click ResetButton");
		Assert.True(Shown("StatisticsPanel"));
	}

	[Fact]
	public void EscapePausesTheRunAndResumes()
	{
		StartRun();
		AudioSource hourglass = Get("Hourglass").GetComponent<AudioSource>();
		// Started by hand so the pause can be seen pausing and resuming this sound.
		hourglass.Play();
		Do("press Escape");
		float time = Time.time;
		Assert.True(Shown("PauseMenuPanel"));
		Assert.True(Shown("Billboard"));
		Assert.Equal("GameButton", Selected);
		Assert.Equal("Locked", Tip("PauseMenuPanel/SealsPanel/Seal1").text);
		Assert.StartsWith("Earn 300 more", Tip("PauseMenuPanel/SealsPanel/Seal1").description);
		Assert.True(hourglass.isPaused);
		// Pause lowers the music to 0.3 and freezes Time.time, so one waited second leaves it
		// unchanged.
		Assert.Equal(0.3f, Music.volume, 3);
		Do("wait 1");
		Assert.Equal(time, Time.time);
		// Resuming takes a moment: by 0.6 s the panel and billboard are gone and the music is back
		// at full volume.
		Do("press Escape", "wait 0.6");
		Assert.False(Shown("PauseMenuPanel"));
		Assert.False(Shown("Billboard"));
		Assert.True(hourglass.isPlaying);
		Assert.Equal(1f, Music.volume);
		Assert.True(Time.time > time);
	}

	[Fact]
	public void PauseSealsNameTheUnlockedAndGameButtonResumes()
	{
		StartRun();
		Progress.AddExp(350);
		Do("press Escape");
		UnlockInfo first = Progress.unlocksInfo[0];
		Assert.Equal(first.name, Tip("PauseMenuPanel/SealsPanel/Seal1").text);
		Assert.Equal(first.seal, Get("PauseMenuPanel/SealsPanel/Seal1").GetComponent<Image>().sprite);
		// 350 exp passes only the first unlock; Seal2 shows the exp still missing and Seal3, two
		// unlocks away, has no description.
		Assert.Equal("Earn " + Progress.GetExpTillNextLevel() + " more experience points for next unlock.", Tip("PauseMenuPanel/SealsPanel/Seal2").description);
		Assert.Equal("", Tip("PauseMenuPanel/SealsPanel/Seal3").description);
		Do("click GameButton");
		Assert.False(MainMenu.Instance.isPaused);
		Assert.Equal(1, Time.timeScale);
	}

	[Fact]
	public void RestartFromPauseOrGameOverBeginsAFreshRun()
	{
		StartRun();
		Do("hold D 0.5", "press Escape", "click RestartGameButton");
		Assert.Equal(1, Time.timeScale);
		Assert.Null(Player);
		Log.Clear();
		Do("wait 3");
		Assert.True(Logged("Level generated"));
		// A fresh run puts the player back at x -7.5, not where holding D had moved him.
		Assert.Equal(-7.5f, Player.transform.position.x, 1);
		Player.Damage(1000, "Player");
		// After a self-inflicted death, Escape does not open the pause menu over the game over
		// panel.
		Do("press Escape");
		Assert.True(Shown("GameOverPanel"));
		Assert.False(Shown("PauseMenuPanel"));
		Do("click RestartButton");
		Assert.False(Shown("GameOverPanel"));
		Assert.False(Game.isGameOver);
		Log.Clear();
		Do("wait 3");
		Assert.True(Logged("Level generated"));
		Assert.Equal(100, Player.health);
		// A restart while the finished level's board waits to show: resuming a later pause does
		// not replay that board.
		KillAll();
		EnterPortal();
		Do("press Escape", "click RestartGameButton", "wait 3");
		AudioSource boardUpdate = Get("MonsterInfoPanel").GetComponent<AudioSource>();
		// Taken after the restart; pausing and resuming must leave this count unchanged.
		int plays = boardUpdate.playCount;
		Do("press Escape", "press Escape", "wait 0.1");
		Assert.Equal(plays, boardUpdate.playCount);
	}

	[Fact]
	public void PauseAndGameOverGoBackToTheMainMenu()
	{
		StartRun();
		Do("press Escape", "click MainMenuButton");
		Assert.True(Shown("StartMenuPanel"));
		Assert.False(Shown("HUDCanvas"));
		// Pause freezes time, so leaving through the main menu must set the time scale back to 1
		// for the next run.
		Assert.Equal(1, Time.timeScale);
		Assert.Equal("music_menu", Music.clip.name);
		Do("wait 0.1");
		StartRun();
		Player.Damage(1000, "Player");
		Do("click GoToMainMenuButton");
		Assert.True(Shown("StartMenuPanel"));
		Assert.Null(Player);
	}

	[Fact]
	public void HoverShowsTheRightTooltipAndSelectsButtons()
	{
		Do("hover StatisticsButton");
		Assert.Equal("StatisticsButton", Selected);
		Do("click StatisticsButton", "hover Seal1");
		Assert.True(Shown("MenuTooltip"));
		Assert.Equal("Locked", Text("MenuTooltip/TooltipText"));
		Do("unhover Seal1", "press Escape");
		Assert.False(Shown("MenuTooltip"));
		StartRun();
		GameObject perk = Get("MonsterInfo1/Perks/Perk1");
		perk.GetComponent<ShowTooltip>().text = "Rage";
		// During play a direct pointer enter on a perk shows no tooltip; only in the pause menu
		// does hovering Perk1 show its text.
		Engine.PointerEnter(perk, Vector2.zero);
		Assert.False(Shown("HUDTooltip"));
		Do("press Escape", "hover Perk1");
		Assert.Equal("Rage", Text("HUDTooltip/TooltipText"));
		// The same HUD tooltip also serves the pause panel's seals, and Escape hides it on
		// resuming.
		Do("hover Seal1");
		Assert.Equal("Locked", Text("HUDTooltip/TooltipText"));
		Do("press Escape");
		Assert.False(Shown("HUDTooltip"));
	}
}
