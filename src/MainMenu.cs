/*
 * Drives the menu panels, pause and the HUD canvas. It forwards game start, vault entry, restart
 * and exit to the game controller, the music player and the other panels. Start caches the
 * animators and HUD, dims the screen and hides the HUD. Update toggles pause on Escape or the
 * gamepad start button. Pausing freezes time scale and shows the billboard with the pause menu,
 * and unpausing reverses both. Several entry points ignore calls in the first 0.1 s after Start.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class MainMenu : Singleton<MainMenu>
{
	public GameObject StartMenuPanel;
	public GameObject PauseMenuPanel;
	public GameObject StatisticsPanel;
	public GameObject TutorialPanel;
	public GameObject GameOverPanel;
	public GameObject VaultPanel;
	public GameObject ExitSplashPanel;
	public GameObject MenuTooltip;
	public GameObject HUDTooltip;

	private Animator startAnim;
	private Animator pauseAnim;
	private Animator vaultAnim;

	public bool isPaused;
	private bool isInMainMenu;
	private Text gameText;
	private GameObject HUDCanvas;

	public GameObject EventSystem;
	

	public AudioClip music;
	public AudioClip startMusic;
	public AudioClip vaultMusic;

	[Header("Do not touch")]
	public RTInterface HUD;

	private bool isTutorialShown;
	private float loadedTS;

	void Start()
	{
		startAnim = StartMenuPanel.GetComponent<Animator>();
		pauseAnim = PauseMenuPanel.GetComponent<Animator>();

		// Disabled animators do not update, so the panels keep their laid-out pose until a slide
		// clip is needed.
		startAnim.enabled = false;
		pauseAnim.enabled = false;
		StartMenuPanel.SetActive(true);
		PauseMenuPanel.SetActive(false);

		HUDCanvas = GameObject.Find("HUDCanvas");
		HUD = HUDCanvas.GetComponent<RTInterface>();

		GetComponent<Image>().color = new Color(0, 0, 0, 0.7f);

		EventSystem = GameObject.Find("EventSystem");
		EventSystem.GetComponent<EventSystem>().SetSelectedGameObject(GameObject.Find("StartGameButton"));

		vaultAnim = VaultPanel.GetComponent<Animator>();

		HideInterface();
		isInMainMenu = true;
		AmbientMusicPlayer.Instance.SetMusic(music);
		Cursor.visible = true;

		loadedTS = Time.time;
	}

	public void Update()
	{
		if (Input.GetKeyUp(KeyCode.Escape) || GamepadHelper.Start())
		{
			// Pausing is allowed only during play, outside the main menu and outside game over.
			// During vault entry, Escape reloads the scene instead of pausing.
			if (!isPaused && !isInMainMenu && !GameController.Instance.isGameOver)
			{
				if (GameController.Instance.isEnteringTheVault)
				{
					Application.LoadLevel(Application.loadedLevel);
					return;
				}
				if (GameObject.Find("HUDCanvas"))
				{
					BillboardBehaviour.Instance.Launch();
				}
				PauseGame();
				// Returning here keeps the check below from unpausing in the same frame that the
				// pause began, since PauseGame has just set isPaused.
				return;
			}
		}
		if (Input.GetKeyUp(KeyCode.Escape) || GamepadHelper.Start())
		{
			if (isPaused)
				UnpauseGame();
		}
	}

	public void StartGame()
	{
		// Calls within 0.1 s of Start are ignored, so a press arriving right after the scene loads
		// does not act.
		if (Time.time - loadedTS < 0.1f)
			return; 

		// The first call with a saved level of 3 or less shows the tutorial and returns. Because
		// isTutorialShown is then set, the next call goes on to start the game.
		if (!isTutorialShown && ProgressionHelper.Instance.save.level <= 3)
		{
			TutorialPanel.SetActive(true);
			StartMenuPanel.SetActive(false);
			isTutorialShown = true;
			EventSystem.GetComponent<EventSystem>().SetSelectedGameObject(TutorialPanel);
			return;
		}
		if (GameObject.Find("PolandRift"))
			GameObject.Find("PolandRift").SetActive(false);

		isInMainMenu = false;
		startAnim.enabled = true;

		isPaused = false;
		GetComponent<Image>().color = new Color(0, 0, 0, 0);

		startAnim.Play("MainMenuSlideOut");

		Cursor.visible = false;

		GameController.Instance.isEnteringTheVault = false;
		GameController.Instance.isGameLaunched = true;

		TutorialPanel.SetActive(false);
		StartMenuPanel.SetActive(false);
		AmbientMusicPlayer.Instance.SetMusic(startMusic);
	}

	public void StartPolandRift()
	{
		if (Time.time - loadedTS < 0.1f)
			return; 

		isInMainMenu = false;
		startAnim.enabled = true;

		isPaused = false;
		GetComponent<Image>().color = new Color(0, 0, 0, 0);

		startAnim.Play("MainMenuSlideOut");

		Cursor.visible = false;

		GameController.Instance.isEnteringTheVault = false;
		GameController.Instance.isGameLaunched = true;

		StartMenuPanel.SetActive(false);
		AmbientMusicPlayer.Instance.SetMusic(startMusic);
	}

	public void EnterTheVault()
	{
		if (Time.time - loadedTS < 0.1f)
			return; 

		if (GameObject.Find("PolandRift"))
			GameObject.Find("PolandRift").SetActive(false);

		isInMainMenu = false;

		startAnim.enabled = true;

		isPaused = false;
		GetComponent<Image>().color = new Color(0, 0, 0, 0);

		startAnim.Play("MainMenuSlideOut");

		GameController.Instance.isEnteringTheVault = true;
		GameController.Instance.isGameLaunched = true;
		StartMenuPanel.SetActive(false);			
		AmbientMusicPlayer.Instance.SetMusic(vaultMusic);

		Cursor.visible = false;
	}

	private bool vaultPanelShowed;
	public void ShowVaultPanel(Collectible collectible)
	{
		// vaultPanelShowed blocks a second show until HideVaultPanel clears it.
		if (vaultPanelShowed)
			return;
		
		VaultPanel.SetActive(true);
		VaultPanel.transform.FindChild("CollectibleText").GetComponent<Text>().text = collectible.name;
		VaultPanel.transform.FindChild("CollectibleDescr").GetComponent<Text>().text = collectible.flavorText;
		VaultPanel.transform.FindChild("CollectibleImage").GetComponent<Image>().sprite = collectible.sprite;

		VaultPanel.GetComponent<VaultPanelBehaviour>().Launch();

		vaultAnim.Play("VaultPanelSlideIn");

		vaultPanelShowed = true;
		VaultPanel.GetComponent<AudioSource>().Play();
	}

	public void HideVaultPanel()
	{
		vaultAnim.Play("VaultPanelSlideOut");		
		vaultPanelShowed = false;
		VaultPanel.GetComponent<AudioSource>().Play();

	}

	// Запуск редактора уровней
	public void LevelEditor()
	{
		Application.LoadLevel(2);
	}

	public void ShowStatisticsPanel()
	{
		if (Time.time - loadedTS < 0.1f)
			return; 

		this.StatisticsPanel.SetActive(true);
		this.StatisticsPanel.GetComponent<StatisticsPanel>().Launch(StartMenuPanel);
		StartMenuPanel.SetActive(false);
		GetComponent<Image>().color = new Color(0, 0, 0, 0.7f);
		EventSystem.GetComponent<EventSystem>().SetSelectedGameObject(GameObject.Find("BackButton"));
	}


	public void HideInterface()
	{
		HUDCanvas.SetActive(false);
	}

	public void ShowInterface()
	{
		HUDCanvas.SetActive(true);
	}

	public void RestartGame()
	{
		GameController.Instance.Restart();
		UnpauseGame();		
	}

	public void BackToMainMenu()
	{
		Cursor.visible = true;
		// Time scale is reset before the reload, so the reloaded scene does not start frozen after
		// a pause.
		Time.timeScale = 1;
		if (GameObject.Find("HUDCanvas"))
		{
			BillboardBehaviour.Instance.Hide(true);
		}

		Application.LoadLevel(Application.loadedLevel);

		EventSystem.GetComponent<EventSystem>().SetSelectedGameObject(GameObject.Find("StartGameButton"));
	}

	public void ShowExitSplash()
	{
		if (Time.time - loadedTS < 0.1f)
			return; 
		
		ExitSplashPanel.SetActive(true);
		ExitSplashPanel.GetComponent<ExitSplashBehaviour>().Launch();

		// The splash fade runs on Time.time, which stands still at zero time scale, so the scale
		// is restored here.
		Time.timeScale = 1;

		GameController.Instance.forceControlDisabling = true;
		HideInterface();
		EventSystem.GetComponent<EventSystem>().SetSelectedGameObject(ExitSplashPanel);
	}

	public void QuitGame()
	{
		Debug.Log("Quitting!");
		Application.Quit();
	}

	public void PauseGame()
	{
		PauseMenuPanel.SetActive(true);
		// Zero time scale stops Time.time and FixedUpdate, so the billboard timers and the traps
		// halt while paused.
		Time.timeScale = 0;

		pauseAnim.enabled = true;
		pauseAnim.Play("PauseMenuSlideIn");
		isPaused = true;

		Cursor.visible = true;


		GameController.Instance.pauseLaunchedTS = Time.time;
		PauseMenuPanel.GetComponent<PauseMenu>().LaunchPause();
		EventSystem.GetComponent<EventSystem>().SetSelectedGameObject(GameObject.Find("GameButton"));

		GameObject.Find("LevelPanel").transform.FindChild("Hourglass").GetComponent<AudioSource>().Pause();
		AmbientMusicPlayer.Instance.Quieter();
	}

	public void ChangeStages()
	{
		PauseMenuPanel.SetActive(true);

		pauseAnim.enabled = true;
		PauseMenuPanel.GetComponent<PauseMenu>().LaunchStageInfo();		
		// The pause menu follows the billboard's between-stages timeline. It slides in after
		// launchDelay and slides out after updateDelay + unlocksUpdateDelay + hideDelay more. That
		// matches the hide time Launch(true) computes when isBetweenStages is set: with 1, 2, 4
		// and 3, both end 10 s after starting together.
		Invoke("ShowPause", BillboardBehaviour.Instance.launchDelay);
	}

	void ShowPause()
	{
		pauseAnim.Play("PauseMenuSlideIn");
		Invoke("HidePause", BillboardBehaviour.Instance.updateDelay 
			+ BillboardBehaviour.Instance.unlocksUpdateDelay 
			+ BillboardBehaviour.Instance.hideDelay);
	}

	void HidePause()
	{
		pauseAnim.Play("PauseMenuSlideOut");
	}

	public void SetActiveButton(GameObject button)
	{
		EventSystem.GetComponent<EventSystem>().SetSelectedGameObject(button);
	}

	void PauseMenuFade()
	{
		PauseMenuPanel.SetActive(false);
	}

	public void UnpauseGame()
	{
		if (GameObject.Find("HUDCanvas"))
		{
			// A non-forced Hide only plays the slide-out, so the billboard keeps its loaded data.
			BillboardBehaviour.Instance.Hide();
		}
		isInMainMenu = false;
		pauseAnim.enabled = true;

		isPaused = false;
		pauseAnim.Play("PauseMenuSlideOut");
		// Time scale returns to 1 before the Invoke, because Invoke waits in scaled time and would
		// never fire at 0. PauseMenuFade then deactivates the panel after the 0.5 s slide-out.
		Time.timeScale = 1;


		Cursor.visible = false;
		Invoke("PauseMenuFade", 0.5f);
		GetTooltip(false).HideTooltip();
		GameObject.Find("LevelPanel").transform.FindChild("Hourglass").GetComponent<AudioSource>().UnPause();		
	}

	public TooltipView GetTooltip(bool inMenu)
	{
		return inMenu ? MenuTooltip.GetComponent<TooltipView>() : HUDTooltip.GetComponent<TooltipView>();
	}
}
