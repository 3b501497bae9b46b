/*
 * Drives a run from launch to game over as timed phases that are checked each frame, all measured
 * against Time.time. FixedUpdate waits about 0.55 s after launch, then generates the first level
 * or the vault. Update ends the rebuild, finish and restart phases once their durations pass, and
 * NextLevel clears the old level objects and generates the next level. FinishLevel tallies exp per
 * level and grants the pending part (expForThisRun minus givedExp) at stage changes, on the final
 * level, at the end screen and on death. The flags isRebuildingLevel, isFinishingLevel and
 * forceControlDisabling are the shared state that isControlDisabled reads.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GameController : Singleton<GameController>
{

	/// <summary>
	/// When levelsCompleted reaches this count, FinishLevel schedules a music change.
	/// </summary>
	public int noobLevels = 2;
	/// <summary>
	/// Once levelsCompleted reaches this, FinishLevel and NextLevel end the run instead of building
	/// more levels.
	/// </summary>
	public int maxLevels = 25;

	/// <summary>
	/// Captured at Start and passed to RebuildLevel on every Restart.
	/// </summary>
	Vector3 defaultPortalPosition;

	public int enemyCount;
	public int enemyDeadCount;
	public int levelsCompleted;
	/// <summary>
	/// 0 means no collectible level has been chosen yet, so NextLevel fills it in lazily through
	/// GetNextCollectibleLevel.
	/// </summary>
	int nextCollectibleLevel = 0;
	/// <summary>
	/// Stage number seen at the last stage check; a mismatch in FinishLevel counts as a stage
	/// change. Restart sets it back to 0.
	/// </summary>
	int lastStageID;

	/// <summary>
	/// Stays 0 until the first launched Update stamps it, and FixedUpdate waits on that stamp
	/// before the first generation.
	/// </summary>
	float runStartedTS;
	public int expForThisRun;
	public int expForLastLevel;
	/// <summary>
	/// The part of expForThisRun already passed to AddExp, so each later grant adds only the
	/// difference.
	/// </summary>
	public int givedExp;

	float levelStartedTS;


	public bool isGameLaunched;
	bool isGameInitialized;
	bool isGameStarted;
	public bool forceControlDisabling;
	public bool isEnteringTheVault;

	bool isRestartingLevel;

	public bool isRebuildingLevel;
	public float rebuildDuration;
	float rebuildingStartedTS;

	public bool isFinishingLevel;
	public float levelFinishedTS;
	public float levelFinishingDuration;
	public float regularFinishingDuration;
	public float stageFinishingDuration;


	public bool isGameOver;
	public AudioClip gameOverMusic;

	public AudioClip gameFinishMusic;

	GameObject sunlight;
	private bool gameFinished;
	/// <summary>
	/// Starts far in the past so ClicksDisabled is false until a pause sets it.
	/// </summary>
	public float pauseLaunchedTS = -100;

	// Use this for initialization
	void Start ()
	{
		defaultPortalPosition = PortalBehaviour.Instance.transform.position;
		sunlight = GameObject.Find("Sunlight");
		
	}


	void FixedUpdate ()
	{
		if (!isGameLaunched)
			return;
		// First generation happens once, 0.55 s after runStartedTS is set; isGameStarted stops it
		// repeating and Restart never clears it, so later levels come from NextLevel.
		if (runStartedTS != 0 && !isGameStarted && Time.time - runStartedTS > 0.55f) {
			isGameStarted = true;
			// Starting the rebuild phase here lets Update end it after rebuildDuration.
			isRebuildingLevel = true;
			rebuildingStartedTS = Time.time;
			if (!isEnteringTheVault) {
				LevelGenerator.Instance.GenerateLevel (false);
			} else {
				LevelGenerator.Instance.GenerateVault ();
			}
		}
	}

	void Update ()
	{
		if (!isGameLaunched)
			return;
		if (runStartedTS == 0) {
			runStartedTS = Time.time;
			levelStartedTS = Time.time;
		}
		if (isGameLaunched && !isGameInitialized) {
			StatisticsHelper.Instance.Reset ();
			StatisticsHelper.Instance.UpdateMetric ("Runs started", 1, 1);
			isGameInitialized = true;
		}
		// Holding Left Shift zooms out and releasing it zooms back in; the gamepad helpers map to
		// the same two calls.
		if (Input.GetKeyDown (KeyCode.LeftShift) || GamepadHelper.ZoomOut ()) {
			CameraBehaviour.Instance.SetZoom (false, 0);
		}
		if (Input.GetKeyUp (KeyCode.LeftShift) || GamepadHelper.ZoomIn ()) {
			CameraBehaviour.Instance.SetZoom (true, 0);
		}

		// The N key forces tile set 1 onto every level object.
		if (Input.GetKeyDown (KeyCode.N))
			UpdateTileSet (1);

		// While restarting, every other phase check is skipped. After rebuildDuration, NextLevel
		// builds a new first level and resets rebuildingStartedTS with isRebuildingLevel still
		// set, so a second rebuild wait follows before play.
		if (isRestartingLevel) {
			if (Time.time - rebuildingStartedTS >= rebuildDuration) {
				isRestartingLevel = false;
				rebuildingStartedTS = Time.time;
				NextLevel ();
			}
			return;
		}
		// The finish phase lasts levelFinishingDuration, which FinishLevel sets to the regular or
		// the stage length.
		if (isFinishingLevel && Time.time - levelFinishedTS >= levelFinishingDuration) {
			isFinishingLevel = false;
			NextLevel ();
		}
		// When the rebuild ends, the camera zooms in, the level clock restarts and enemies and
		// bags are set up.
		if (isRebuildingLevel && Time.time - rebuildingStartedTS >= rebuildDuration) {
			isRebuildingLevel = false;

			CameraBehaviour.Instance.SetZoom (true, 1f);
			levelStartedTS = Time.time;
			// On the first level, enemies are neither revived nor given bags.
			if (levelsCompleted > 0) {
				List<GameObject> enemies = new List<GameObject> ();
				enemies.AddRange (GameObject.FindGameObjectsWithTag ("Enemy"));
				foreach (GameObject en in enemies) {
					en.GetComponent<EnemyBehaviour> ().Revive (true);
				}

				AdviceHelper.Instance.SetPause (2);
				AdviceHelper.Instance.ShowAdvice ("SecondLevel");

				// With bagChance 30, the rolls 0–29 from Random.Range(0, 100) give a bag.
				if (Random.Range (0, 100) < StageHelper.Instance.GetCurrentStage ().bagChance) {
					AdviceHelper.Instance.ShowAdvice ("BagOnLevel");

					// A roll above doubleBagChance gives one bag. Otherwise two different enemies
					// each get one, because the first is removed from the list before the second
					// pick.
					if (Random.Range (0, 100) > StageHelper.Instance.GetCurrentStage ().doubleBagChance)
						enemies [Random.Range (0, enemies.Count)].GetComponent<EnemyBehaviour> ().CarryBag ();
					else {
						int rnd = Random.Range (0, enemies.Count);
						enemies [rnd].GetComponent<EnemyBehaviour> ().CarryBag ();
						enemies.RemoveAt (rnd);
						enemies [Random.Range (0, enemies.Count)].GetComponent<EnemyBehaviour> ().CarryBag ();
					}
				}
				
			}
			// In the vault the portal opens at once; on normal levels it stays closed until
			// EnemyDead counts every enemy dead.
			if (isEnteringTheVault) {
				PortalBehaviour.Instance.Activate ();
			} else {
				PortalBehaviour.Instance.Deactivate ();
				// The interface, the billboard and the seals are shown only on the first level.
				if (levelsCompleted == 0) {
					MainMenu.Instance.ShowInterface ();
					BillboardBehaviour.Instance.LoadBillboard ();
                    MainMenu.Instance.PauseMenuPanel.GetComponent<PauseMenu>().UpdateSeals();
                }
			}
			AdviceHelper.Instance.ShowAdvice ("HelloWorld");
			AdviceHelper.Instance.ShowAdvice ("LookAround");
		}
	}

	/// <summary>
	/// The portal opens only when the dead count equals enemyCount exactly; EnemyRevived lowers the
	/// count again.
	/// </summary>
	public void EnemyDead ()
	{
		StatisticsHelper.Instance.UpdateMetric ("Enemies killed", 1, 0);
		enemyDeadCount++;
		if (enemyDeadCount == enemyCount) {
			PortalBehaviour.Instance.Activate ();
		}
	}

	public void EnemyRevived ()
	{
		enemyDeadCount--;
	}

	/// <summary>
	/// Resets the run counters and starts both the rebuild and the restart phase, so Update calls
	/// NextLevel after the same rebuildDuration that is passed to RebuildLevel.
	/// nextCollectibleLevel and expForLastLevel are left as they were.
	/// </summary>
	public void Restart ()
	{
		LevelGenerator.Instance.RebuildLevel (defaultPortalPosition, rebuildDuration);
		CameraBehaviour.Instance.SetZoom (false, 0.2f);
		isRebuildingLevel = true;
		rebuildingStartedTS = Time.time;
		isRestartingLevel = true;
		runStartedTS = Time.time;
		isFinishingLevel = false;
		levelStartedTS = Time.time;
		levelsCompleted = 0;
		expForThisRun = 0;
		givedExp = 0;
		lastStageID = 0;
		enemyCount = 0;
		forceControlDisabling = false;
		gameFinished = false;
		StatisticsHelper.Instance.Reset ();
		StatisticsHelper.Instance.UpdateMetric ("Runs started", 1, 1);
		PortalBehaviour.Instance.Deactivate ();
		MainMenu.Instance.HUD.SetLevel (-1);
		// The billboard is hidden only when a HUDCanvas object exists.
		if (GameObject.Find ("HUDCanvas")) {
			BillboardBehaviour.Instance.Hide (true);
		}
		AmbientMusicPlayer.Instance.SetMusic (MainMenu.Instance.startMusic);
		isGameOver = false;
	}

	public void FinishLevel ()
	{
		// Finishing the vault ends the run through Restart instead of counting a level.
		if (isEnteringTheVault) {
			isEnteringTheVault = false;
			AmbientMusicPlayer.Instance.SetMusic (MainMenu.Instance.startMusic);
			Restart ();
			return;
		} else {
			StatisticsHelper.Instance.UpdateMetric ("Levels completed", 1, 0);
			// With expPerLevel 100 and expBonusForParTime 1.5, a par-time finish gives
			// FloorToInt(150) = 150. The heal waits for the billboard's launch and update delays.
			expForLastLevel = StageHelper.Instance.GetCurrentStage ().expPerLevel;
			if (GetLevelTime () <= StageHelper.Instance.GetCurrentStage ().parTime) {
				expForLastLevel = Mathf.FloorToInt (expForLastLevel * ProgressionHelper.Instance.expBonusForParTime);
				Debug.Log ("Par time!");
				BillboardBehaviour bb = BillboardBehaviour.Instance;
				bb.parTimeThisLevel = true;
				Invoke ("ParTimeHeal", bb.launchDelay + bb.updateDelay);
				
			}
			Debug.Log ("Exp for this level: " + expForLastLevel);
			expForThisRun += expForLastLevel;
			levelFinishedTS = Time.time;
			isFinishingLevel = true;
			levelsCompleted++;
			MainMenu.Instance.HUD.SetLevel (levelsCompleted);

			if (levelsCompleted >= maxLevels) {
				// On the final level, only the exp not already granted at stage changes is added,
				// and givedExp records it so that NextLevel adds nothing more.
				int addexp = expForThisRun - givedExp;

				Debug.Log ("You've got " + addexp + " exp for this stage!");
				ProgressionHelper.Instance.AddExp (addexp);
				givedExp = expForThisRun;
			} else {
				CameraBehaviour.Instance.SetZoom (false, 0);
				TorchBehaviour[] torches = GameObject.Find ("LevelObjects").GetComponentsInChildren<TorchBehaviour> ();
				foreach (TorchBehaviour tb in torches) {
					tb.Clean ();
				}
				if (levelsCompleted == noobLevels) {
					Invoke ("ChangeMusic", levelFinishingDuration);
				}

				// On a stage change with expForThisRun 300 and givedExp 120, AddExp receives 180
				// and givedExp becomes 300. The finish phase then uses stageFinishingDuration.
				if (lastStageID != StageHelper.Instance.GetCurrentStageNumber ()) {
					int addexp = expForThisRun - givedExp;
					Debug.Log ("You've got " + addexp + " exp for this stage!");
					ProgressionHelper.Instance.AddExp (addexp);
					givedExp = expForThisRun;

					string newUnlock = ProgressionHelper.Instance.GetUnlocksThisStage ();

					if (newUnlock != string.Empty) {
						Debug.Log ("You've unlocked " + newUnlock + "!");
					}

					lastStageID = StageHelper.Instance.GetCurrentStageNumber ();
					BillboardBehaviour.Instance.isBetweenStages = true;
					MainMenu.Instance.ChangeStages ();
					levelFinishingDuration = stageFinishingDuration;
					Invoke ("ChangeMusic", levelFinishingDuration);
				}
				else
					levelFinishingDuration = regularFinishingDuration;
				BillboardBehaviour.Instance.Launch (true);
				// Every Enemy-tagged object is levelled up after each finished level except the
				// last.
				GameObject[] enemies = GameObject.FindGameObjectsWithTag ("Enemy");
				foreach (GameObject en in enemies) {
					en.GetComponent<EnemyBehaviour> ().LevelUp ();
				}
				
			}
		}
	}

	public void ChangeMusic(){
		StageHelper.Instance.ChangeMusic ();
	}

	/// <summary>
	/// Called by name through Invoke after a par-time finish.
	/// </summary>
	public void ParTimeHeal(){
		GameObject.FindWithTag ("Player").GetComponent<PlayerController> ().HealPercent (10);
	}

	public void NextLevel ()
	{
		// After the final level, the first call shows the end screen; the remaining exp was granted
		// by FinishLevel, so addexp is 0 here. Later calls only keep isFinishingLevel set, which
		// keeps controls disabled.
		if (levelsCompleted >= maxLevels) {
			if (gameFinished) {
				isFinishingLevel = true;
				return;
			}
			forceControlDisabling = true;
			StatisticsHelper.Instance.SetMetric ("Run time", GetRunTime(), 0);
			int addexp = expForThisRun - givedExp;
			ProgressionHelper.Instance.AddExp (addexp);
			MainMenu.Instance.GameOverPanel.SetActive (true);
			GameOverView.Instance.Launch (true);

			StatisticsHelper.Instance.Save (false);
			isFinishingLevel = true;
			gameFinished = true;
			AmbientMusicPlayer.Instance.SetMusic (gameFinishMusic);
			return;
		}
		// Clears the previous level: splashes are cleaned, traps, torches and bags are destroyed,
		// and the dead count is reset.
		List<GameObject> splashes = new List<GameObject> ();
		splashes.AddRange (GameObject.FindGameObjectsWithTag ("Splash"));
		foreach (GameObject splash in splashes) {
			splash.GetComponent<SplashBehaviour> ().Clean ();
		}
		TrapBehaviour[] traps = GameObject.Find ("Traps").GetComponentsInChildren<TrapBehaviour> ();
		foreach (TrapBehaviour trap in traps) {
			Destroy (trap.transform.gameObject);
		}
		TorchBehaviour[] torches = GameObject.Find ("LevelObjects").GetComponentsInChildren<TorchBehaviour> ();
		foreach (TorchBehaviour tb in torches) {
			Destroy (tb.transform.gameObject);
		}
		GameObject[] bags = GameObject.FindGameObjectsWithTag ("Bag");
		foreach (GameObject bag in bags) {
			Destroy (bag);
		}
		enemyDeadCount = 0;
		isRebuildingLevel = true;
		rebuildingStartedTS = Time.time;


		// With no collectibles unlocked, the first target is level 5. If any collectible is still
		// locked on level 5, that level gets one and the target moves to level 10, 11 or 12.
		if (nextCollectibleLevel == 0)
			GetNextCollectibleLevel ();
		bool withCollectible = GetLevelNumber () == nextCollectibleLevel && CollectibleHelper.Instance.GetNumberOfLocked () > 0;
		if (withCollectible)
			GetNextCollectibleLevel ();
		LevelGenerator.Instance.GenerateLevel (withCollectible);
		UpdateTileSet ();
	}
	/// <summary>
	/// The integer Random.Range excludes its upper bound, so each gap between collectible levels is
	/// 5, 6 or 7 levels.
	/// </summary>
	private void GetNextCollectibleLevel(){
		if (nextCollectibleLevel == 0) {
		    if (CollectibleHelper.Instance.GetNumberOfUnlocked() == 0)
		        nextCollectibleLevel = 5;
		    else
		        nextCollectibleLevel = Random.Range(5, 8);
		} else
		    nextCollectibleLevel += Random.Range(5, 8);
		Debug.Log("Next collectible level: " + nextCollectibleLevel);
	}

	/// <summary>
	/// Grants the pending exp, records the run time, shows the game over view with the killer's
	/// name and saves the statistics before setting isGameOver.
	/// </summary>
	public void PlayerDead (string killer)
	{
		GetComponent<AudioSource> ().Play ();
		int addexp = expForThisRun - givedExp;
		StatisticsHelper.Instance.SetMetric ("Run time", GetRunTime (), 0);
		ProgressionHelper.Instance.AddExp (addexp);
		MainMenu.Instance.GameOverPanel.SetActive (true);
		GameOverView.Instance.killerName = killer;
		GameOverView.Instance.Launch (false);
		AmbientMusicPlayer.Instance.SetMusic (gameOverMusic);
		StatisticsHelper.Instance.Save (false);
		isGameOver = true;
	}

	/// <summary>
	/// Keyed on enemies still alive: 3 left gives 140, while 0, a negative count or 6 and more give
	/// 80.
	/// </summary>
	public int GetExpForDeath ()
	{
		switch (enemyCount - enemyDeadCount) {
		case 1:
			return 200;
		case 2:
			return 180;
		case 3:
			return 140;
		case 4:
			return 90;
		case 5:
			return 90;
		default:
			return 80;
		}
	}

	/// <summary>
	/// Input stays disabled during the rebuild or finish phases, or while forceControlDisabling is
	/// set.
	/// </summary>
	public bool isControlDisabled ()
	{
		return forceControlDisabling || isRebuildingLevel || isFinishingLevel;
	}

	public int GetLevelNumber ()
	{
		return levelsCompleted + 1;
	}

	public float GetLevelTime ()
	{
		return Time.time - levelStartedTS;
	}

	/// <summary>
	/// True for 0.1 s after pauseLaunchedTS is set.
	/// </summary>
	public bool ClicksDisabled ()
	{
		return Time.time - pauseLaunchedTS < 0.1f;
	}

	/// <summary>
	/// n of 0 uses the current stage's tile set, and the sunlight is on only for levels 1 to 5.
	/// </summary>
	void UpdateTileSet (int n = 0)
	{
		if (GetLevelNumber () <= 5)
			sunlight.SetActive (true);
		else
			sunlight.SetActive (false);
		LevelObjectBehaviour[] objects = GameObject.Find ("Objects").GetComponentsInChildren<LevelObjectBehaviour> ();
		foreach (LevelObjectBehaviour obj in objects) {
			obj.ChangeTileSet (n != 0 ? n : StageHelper.Instance.GetCurrentStage ().tileSetId);
		}
	}

	/// <summary>
	/// Rounded to whole seconds.
	/// </summary>
	public float GetRunTime ()
	{
		return Mathf.Round (Time.time - runStartedTS);
	}
}
