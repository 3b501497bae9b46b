/*
 * Builds the HUD canvas and the menu canvas. BuildHud returns the HUD, and BuildMenus looks up its
 * HUDTooltip in it, so the HUD must be built first. Object names are fixed here because Host finds
 * canvases with GameObject.Find, finds buttons and sliders by name, and reads panels by name in
 * Look. Panels with an Animator can be hidden by a SlideOut state, and many panels start inactive
 * until MainMenu fields or other scripts reach them.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>The scene's two canvases: the HUD and the menus, with every object the scripts look up.</summary>
public static partial class Scene
{
	/// <summary>
	/// Sets the number of seals in every seal row and in the largest game-over block.
	/// BuildProgression also sizes its unlock table with it.
	/// </summary>
	private const int Seals = 6;
	private const int MonsterSlots = 4;

	private static GameObject BuildHud()
	{
		GameObject hud = Ui("HUDCanvas", null);
		// RTInterface holds the sprite tables for the HUD. Host.Describe reads hearts and
		// topHearts from it.
		RTInterface rt = hud.AddComponent<RTInterface>();
		rt.hearts = Hearts("heart");
		rt.topHearts = Hearts("topheart");
		rt.stone = Spr("stone_icon");
		// Gives marks01 to marks25, and the Marks image starts on the first of these.
		rt.marks = Sprs("marks", 25, 1, "00");
		rt.sand = Sprs("sand", 7);
		rt.bottles = new BottleSprites[4];
		// For k = 0 to 3 this gives bottle2_ to bottle5_, with 3 to 6 sprites each. For example, k
		// = 0 gives bottle2_0 to bottle2_2, and PotionsImage starts on bottle2_0, which is the
		// same cached sprite.
		for (int k = 0; k < rt.bottles.Length; k++)
			rt.bottles[k] = new BottleSprites { sprites = Sprs("bottle" + (k + 2) + "_", k + 3) };

		// These two panel names are the ones Host.Describe prints as rows of hearts instead of
		// text. The rows have 5 and 20 hearts.
		HeartRow("HealthPanel", hud, 330, 5);
		HeartRow("HealthMorePanel", hud, 300, 20);

		Label("PotionsText", hud, "", -600, -300);
		Pic("PotionsImage", hud, "bottle2_0", -640, -300);
		Label("PrimaryWeaponName", hud, "", 400, -280);
		Label("PrimaryWeaponResource", hud, "", 400, -300);
		// Weapon images start with no sprite, and Host.Collect lists an image only once it has a
		// sprite.
		Pic("WeaponImage", hud, null, 360, -290);
		Label("SecondaryWeaponName", hud, "", 560, -280);
		Label("SecondaryWeaponAmmo", hud, "", 560, -300);
		Pic("SecondaryImage", hud, null, 520, -290);

		GameObject level = Ui("LevelPanel", hud, 600, 330);
		GameObject stone = Pic("Stone", level, "level_stone").gameObject;
		Pic("Marks", stone, "marks01");
		GameObject hourglass = Pic("Hourglass", level, "hourglass", -60, 0).gameObject;
		hourglass.Sound("hourglass_ticking").loop = true;
		Pic("Sand", hourglass, "sand0");
		Pic("FallingSand", hourglass, "falling_sand");

		// Every popup name ends in "Popup" and has an Animator. Host.Popup needs both to treat it
		// as a popup that shows for two seconds.
		foreach (string popup in new[] { "HeartsPopup", "PotionsPopup", "SecondaryPopup", "TimePopup", "UpgradePopup", "WeaponPopup" })
			Label(popup, hud, "", 0, 200).gameObject.Add<Animator>();

		BuildBillboard(hud);

		// Starts inactive. Scene.Build finds it by this name and passes it to AdviceHelper.
		Label("AdviceText", hud, "", 0, -200).gameObject.Off();
		// BuildMenus finds this tooltip by name to set MainMenu.HUDTooltip.
		Tooltip("HUDTooltip", hud);
		return hud;
	}

	// Heart sprites sort by name from full to empty, as RTInterface's animations expect.
	private static Sprite[] Hearts(string prefix)
	{
		string[] fills = { "full", "threequarters", "half", "quarter", "empty" };
		Sprite[] hearts = new Sprite[fills.Length];
		// The index is part of the name, from heart0_full to heart4_empty, so each array position
		// also matches the fill order that Host.Describe uses.
		for (int i = 0; i < fills.Length; i++)
			hearts[i] = Spr(prefix + i + "_" + fills[i]);
		return hearts;
	}

	private static void HeartRow(string name, GameObject hud, float y, int count)
	{
		GameObject row = Ui(name, hud, -600, y);
		for (int i = 1; i <= count; i++)
			Pic("Heart" + i.ToString("00"), row, "heart4_empty", i * 30, 0).gameObject.Add<Animator>();
	}

	private static void BuildBillboard(GameObject hud)
	{
		GameObject board = Ui("Billboard", hud, 0, 100);
		BillboardBehaviour bb = board.AddComponent<BillboardBehaviour>();
		bb.launchDelay = 1;
		bb.updateDelay = 1;
		bb.unlocksUpdateDelay = 2;
		bb.hideDelay = 2;
		// Playing a SlideOut state at once means Host.IsShown hides the board and everything under
		// it until another state plays.
		board.Add<Animator>().Play("BillboardSlideOut");
		board.Sound("board_slide");

		GameObject infos = Ui("MonsterInfoPanel", board);
		infos.Sound("board_update");
		for (int i = 1; i <= MonsterSlots; i++)
		{
			// With four slots, the x positions are -180, -60, 60 and 180.
			GameObject info = Ui("MonsterInfo" + i, infos, -300 + i * 120, 0);
			info.AddComponent<MonsterInfoBehaviour>();
			Pic("Portrait", info, null);
			Pic("Level", info, "shield_1").gameObject.Add<Animator>();
			Label("Name", info, "", 0, -40);
			Label("Class", info, "", 0, -60);
			GameObject perks = Ui("Perks", info, 0, -90);
			// Seven perk icons per slot start as perk_empty, each with an empty tooltip marked as
			// not in the menu.
			for (int p = 1; p <= 7; p++)
			{
				GameObject perk = Pic("Perk" + p, perks, "perk_empty", p * 16, 0).gameObject;
				perk.Add<Animator>();
				perk.Tip("", "", false);
			}
		}
		Label("NewExp", board, "+0", 0, -140).gameObject.Add<Animator>();
		Label("TotalExp", board, "0", 0, -170).gameObject.Add<Animator>();
		Label("ParTimeBonus", board, "Par time bonus!", -100, -200).gameObject.Add<Animator>();
		Label("CollectibleBonus", board, "Collectible found!", 100, -200).gameObject.Add<Animator>();
	}

	private static GameObject Tooltip(string name, GameObject canvas)
	{
		GameObject tip = Ui(name, canvas);
		tip.AddComponent<TooltipView>();
		Label("TooltipText", tip, "");
		Label("TooltipDescription", tip, "", 0, -20);
		// Off returns the object, so the tooltip is returned already inactive.
		return tip.Off();
	}

	private static GameObject SealsRow(string name, GameObject parent, bool isInMenu)
	{
		GameObject row = Ui(name, parent);
		for (int i = 1; i <= Seals; i++)
		{
			// Seal1 to Seal6 are placed 40 units apart and start locked. Each has a "Locked"
			// tooltip, and isInMenu tells which canvas the row belongs to.
			GameObject seal = Pic("Seal" + i, row, "seal_locked", i * 40, 0).gameObject;
			seal.Add<Animator>();
			seal.Tip("Locked", "", isInMenu);
		}
		return row;
	}

	private static void BuildMenus(GameObject hud)
	{
		// Made first and left active, so that PauseMenu.Start runs before MainMenu.Start hides it
		// (scripts start in the order their objects were made).
		GameObject pause = Ui("PauseMenuPanel", null);
		GameObject canvas = Ui("MainMenuCanvas", null);
		// The canvas has an Image and hosts MainMenu, and every panel field below is assigned on
		// that one script.
		canvas.AddComponent<Image>();
		MainMenu menu = canvas.AddComponent<MainMenu>();
		menu.music = Clip("music_menu");
		menu.startMusic = Clip("music_start");
		menu.vaultMusic = Clip("music_vault");

		GameObject start = Ui("StartMenuPanel", canvas);
		// The Animator lets a SlideOut state hide the start panel from Host.IsShown.
		start.Add<Animator>();
		menu.StartMenuPanel = start;
		Label("Title", start, "Main menu", 0, 200);
		Btn("StartGameButton", start, "Start game", menu.StartGame, menu, 0, 100);
		Btn("PolandRift", start, "Poland Rift", menu.StartPolandRift, menu, 0, 60);
		Btn("VaultButton", start, "The Vault", menu.EnterTheVault, menu, 0, 20);
		Btn("StatisticsButton", start, "Statistics", menu.ShowStatisticsPanel, menu, 0, -20);
		Btn("LevelEditorButton", start, "Level editor", menu.LevelEditor, menu, 0, -60);
		// The pause panel has a second ExitButton. The click command reaches whichever of the two
		// is shown first in scene order.
		Btn("ExitButton", start, "Exit", menu.ShowExitSplash, menu, 0, -100);
		GameObject volume = Ui("VolumeSlider", start, 0, -160);
		volume.Sound("volume_click");
		VolumeSlider volumeSlider = volume.AddComponent<VolumeSlider>();
		Slider slider = volume.AddComponent<Slider>();
		slider.value = 1;
		// The listener is added after the starting value, so building the slider does not route a
		// value to SetVolume.
		slider.onValueChanged.AddListener(volumeSlider.SetVolume);

		// Moving the pause panel under the canvas after the start panel places it after
		// StartMenuPanel among the canvas children, which is the order Host.Look lists panels in.
		pause.transform.SetParent(canvas.transform, false);
		pause.Add<Animator>();
		pause.Sound("seal_unlocked");
		pause.AddComponent<PauseMenu>();
		menu.PauseMenuPanel = pause;
		// PauseVersion and StageVersion are separate children holding the plain pause screen and
		// the stage-completed screen.
		GameObject pauseVersion = Ui("PauseVersion", pause);
		Label("PauseTitle", pauseVersion, "Paused", 0, 200);
		Btn("GameButton", pauseVersion, "Back to the game", menu.UnpauseGame, menu, 0, 100);
		Btn("RestartGameButton", pauseVersion, "Restart", menu.RestartGame, menu, 0, 60);
		Btn("MainMenuButton", pauseVersion, "Main menu", menu.BackToMainMenu, menu, 0, 20);
		Btn("ExitButton", pauseVersion, "Exit", menu.ShowExitSplash, menu, 0, -20);
		GameObject stageVersion = Ui("StageVersion", pause);
		Label("StageCompletedTitle", stageVersion, "Completed", 0, 200);
		Label("StageCompletedNumber", stageVersion, "Stage", 0, 160);
		SealsRow("SealsPanel", pause, false);

		BuildStatistics(canvas, menu);

		GameObject tutorial = Ui("TutorialPanel", canvas);
		// The button sits on the panel itself, so "click TutorialPanel" starts the game.
		// Host.Collect reads the panel's text instead of printing it as a button.
		tutorial.AddComponent<Button>().onClick.AddListener(menu.StartGame);
		Label("TutorialText", tutorial, "Move with WASD or the arrows, aim with the mouse. Hold the left button to charge your weapon and release it to strike; the right button throws. E rolls, F drinks a potion, Space picks up, Escape pauses. Kill every monster to open the portal. Press again to start.");
		menu.TutorialPanel = tutorial.Off();

		BuildGameOver(canvas, menu);

		GameObject vault = Ui("VaultPanel", canvas);
		vault.AddComponent<VaultPanelBehaviour>().minimalDuration = 0.5f;
		vault.Add<Animator>();
		vault.Sound("vault_panel");
		Label("CollectibleText", vault, "", 0, 100);
		Label("CollectibleDescr", vault, "", 0, 60);
		Pic("CollectibleImage", vault, null, 0, 0);
		menu.VaultPanel = vault.Off();

		GameObject splash = Ui("ExitSplashPanel", canvas);
		ExitSplashBehaviour exit = splash.AddComponent<ExitSplashBehaviour>();
		// The splash image starts with an alpha of 0, so Host.Collect leaves it out even though
		// its name contains Image.
		Pic("SplashImage", splash, "exit_splash").color = new Color(1, 1, 1, 0);
		Label("SplashText", splash, "Thanks for playing! Get the full game on the store page.", 0, 100);
		Btn("StoreButton", splash, "Store page", exit.GoToSteam, menu, 0, 0);
		Btn("QuitButton", splash, "Quit", menu.QuitGame, menu, 0, -40);
		menu.ExitSplashPanel = splash.Off();

		menu.MenuTooltip = Tooltip("MenuTooltip", canvas);
		menu.HUDTooltip = hud.transform.Find("HUDTooltip").gameObject;

		// The EventSystem is created at the root and last. Host.Look reads it through
		// EventSystem.current to report the selected object.
		GameObject events = Obj("EventSystem");
		events.AddComponent<EventSystem>();
	}

	private static void BuildStatistics(GameObject canvas, MainMenu menu)
	{
		GameObject panel = Ui("StatisticsPanel", canvas);
		StatisticsPanel stats = panel.AddComponent<StatisticsPanel>();
		menu.StatisticsPanel = panel;
		Label("StatisticsTitle", panel, "Statistics", 0, 250);
		// This seal row is marked as in the menu, while the pause panel's row is not.
		SealsRow("SealsPanel", panel, true);
		GameObject container = Ui("MetricsContainer", Ui("ScrollView", panel));
		MetricLine("HeaderLine", container, "Metric", "Last", "Average", "Max", 25);
		// Below the header sits one blank metric line with empty columns.
		MetricLine("MetricLine", container, "", "", "", "", 0);
		Btn("BackButton", panel, "Back", stats.Back, menu, -100, -250);
		Btn("ResetButton", panel, "Reset", stats.Reset, menu, 100, -250);
		// Reset and "Really reset?" share a position and both call stats.Reset. The second starts
		// inactive.
		Btn("ReallyButton", panel, "Really reset?", stats.Reset, menu, 100, -250).gameObject.Off();
		// The whole statistics panel starts inactive, and MainMenu reaches it through
		// StatisticsPanel.
		panel.Off();
	}

	private static void MetricLine(string name, GameObject container, string metric, string last, string average, string max, float y)
	{
		GameObject line = Ui(name, container, 0, y);
		Label("Name", line, metric);
		// The columns sit at x 0, 200, 280 and 360.
		Label("Last", line, last, 200, 0);
		Label("Average", line, average, 280, 0);
		Label("Max", line, max, 360, 0);
	}

	private static void BuildGameOver(GameObject canvas, MainMenu menu)
	{
		GameObject panel = Ui("GameOverPanel", canvas);
		GameOverView view = panel.AddComponent<GameOverView>();
		panel.Add<Animator>();
		// Each trap and the player have their own portrait and flavour line on the game-over view.
		view.spearPortrait = Spr("portrait_spear_trap");
		view.spearFlavour = "It was waiting behind the wall all along.";
		view.spikesPortrait = Spr("portrait_spikes_trap");
		view.spikesFlavour = "Watch your step.";
		view.dartPortrait = Spr("portrait_dart_trap");
		view.dartFlavour = "Pfft.";
		view.axePortrait = Spr("portrait_axe_trap");
		view.axeFlavour = "Swing low.";
		view.playerPortrait = Spr("portrait_sir_bucket");
		view.playerFlavour = "Who needs enemies?";
		menu.GameOverPanel = panel;

		GameObject info = Ui("GameOverInfoPanel", panel);
		GameObject over = Ui("GameOver", info);
		Label("GameOverTitle", over, "Game over", 0, 220);
		Label("KillerText", over, "", 0, 160);
		Pic("KillerPortrait", over, null, 0, 100);
		Label("FlavourText", over, "", 0, 40);
		GameObject finish = Ui("GameFinish", info);
		Label("GameFinishText", finish, "You have beaten every stage!", 0, 200);
		GameObject seals = Ui("SealsPanel", info, 0, -20);
		// SealsBlock1 to SealsBlock6 hold 1 to 6 seals each, which makes 21 seal images with empty
		// tooltips marked as in the menu.
		for (int count = 1; count <= Seals; count++)
		{
			GameObject block = Ui("SealsBlock" + count, seals);
			for (int i = 1; i <= count; i++)
				Pic("Seal" + i, block, "seal_locked", i * 40, 0).gameObject.Tip("", "", true);
		}
		Label("LevelScore", info, "", 0, -80);
		Label("TimeScore", info, "", 0, -110);
		// The restart and main-menu buttons call GameOverView rather than MainMenu, but still
		// report pointer entry to the menu.
		Btn("RestartButton", panel, "Restart", view.Restart, menu, -100, -200);
		Btn("GoToMainMenuButton", panel, "Main menu", view.GoToMainMenu, menu, 100, -200);
		panel.Off();
	}
}
