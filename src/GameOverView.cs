/*
 * Fills in and shows the game-over or game-finish panel. For a death, it names the killer and
 * looks for a portrait and flavour text. It checks first among Enemy-tagged objects whose display
 * name matches, then among fixed trap and player cases, and hides the portrait when neither
 * matches. Both outcomes then show this run's unlock seals, run time and levels completed. Finally
 * it selects the restart button and hides the start menu.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class GameOverView : Singleton<GameOverView>
{
	public string killerName;	
	public Sprite spearPortrait;
	public string spearFlavour;	
	public Sprite spikesPortrait;
	public string spikesFlavour;	
	public Sprite dartPortrait;
	public string dartFlavour;	
	public Sprite axePortrait;
	public string axeFlavour;
	public Sprite playerPortrait;
	public string playerFlavour;

	public void Launch(bool isGameFinish = false)
	{
		GameObject infoPanel = GameObject.Find("GameOverInfoPanel");
		{
			Cursor.visible = true;
			Animator animator = GetComponent<Animator>();
			if (!isGameFinish)
			{
				infoPanel.transform.FindChild("GameOver").gameObject.SetActive(true);
				infoPanel.transform.FindChild("GameFinish").gameObject.SetActive(false);
				GameObject killerText = infoPanel.transform.FindChild("GameOver/KillerText").gameObject;
				Text killerTxt = killerText.GetComponent<Text>();
				// An empty killerName leaves the caption blank.
				if (killerName != string.Empty)
				{
					killerTxt.text = "Killed by\n" + killerName + ".";
				}
				else
				{
					killerTxt.text = string.Empty;
				}
				bool havePortrait = false;

				foreach(GameObject enemy in GameObject.FindGameObjectsWithTag("Enemy"))
				{
					EnemyBehaviour enemyComp = enemy.GetComponent<EnemyBehaviour>();
					if (enemyComp.displayName == killerName)
					{
						// menuPortrait is preferred; the in-game portrait is used only when no
						// menu portrait is assigned.
						Sprite portrait = !enemyComp.menuPortrait ? enemyComp.portrait : enemyComp.menuPortrait; 
						infoPanel.transform.FindChild("GameOver/KillerPortrait").GetComponent<Image>().sprite = portrait;
						infoPanel.transform.FindChild("GameOver/FlavourText").GetComponent<Text>().text = "\"" + enemyComp.GetFlavourText() +  "\"";
						havePortrait = true;
						break;
					}
				}
				if (!havePortrait)
				{
					Image killerSprite = infoPanel.transform.FindChild("GameOver/KillerPortrait").GetComponent<Image>();
					Text killerDescr = infoPanel.transform.FindChild("GameOver/FlavourText").GetComponent<Text>();

					// havePortrait is assumed true and is reset only by the default case, so every
					// named case below counts as a match.
					havePortrait = true;
					switch (killerName)
					{
						case "Dart Trap":
						{
							killerSprite.sprite = dartPortrait;
							killerDescr.text = "\"" + dartFlavour +  "\"";
							break;	
						}
						case "Spear Trap":
						{
							killerSprite.sprite = spearPortrait;
							killerDescr.text = "\"" + spearFlavour +  "\"";
							break;
						}
						case "Axe Trap":
						{
							killerSprite.sprite = axePortrait;
							killerDescr.text = "\"" + axeFlavour +  "\"";
							break;
						}
						case "Spikes Trap":
						{
							killerSprite.sprite = spikesPortrait;
							killerDescr.text = "\"" + spikesFlavour +  "\"";
							break;
						}
						case "Player":
						{
							killerText.GetComponent<Text>().text = "Killed by\nSir Bucket.";
							killerSprite.sprite = playerPortrait;
							killerDescr.text = "\"" + playerFlavour +  "\"";
							break;
						}
						default:
						{
							havePortrait = false;
							break;
						}
					}
				}

				if (!havePortrait)
				{
					// A fully transparent color hides the stale portrait without deactivating the
					// image. The else branch restores opaque white for a match.
					infoPanel.transform.FindChild("GameOver/KillerPortrait").GetComponent<Image>().color = new Color(0, 0, 0, 0);
					infoPanel.transform.FindChild("GameOver/FlavourText").GetComponent<Text>().text = string.Empty;
				}
				else 
				{
					infoPanel.transform.FindChild("GameOver/KillerPortrait").GetComponent<Image>().color = new Color(1, 1, 1, 1);
				}

				animator.Play("GameOverClip");
			}
			else
			{
				infoPanel.transform.FindChild("GameOver").gameObject.SetActive(false);
				infoPanel.transform.FindChild("GameFinish").gameObject.SetActive(true);
				animator.Play("GameOverFinishClip");
			}
			// All seal blocks are hidden first, so a block shown by an earlier launch does not
			// linger.
			foreach(Transform child in infoPanel.transform.FindChild("SealsPanel"))
				child.gameObject.SetActive(false);

			List<int> idsList =  ProgressionHelper.Instance.GetUnlocksThisRun();
			if (idsList.Count > 0)
			{
				// The block is picked by count, so three unlocks use SealsBlock3. Each of its
				// children takes and removes the front id, so the block must have no more children
				// than there are ids.
				GameObject unlocksBlock = infoPanel.transform.FindChild("SealsPanel/SealsBlock" + idsList.Count).gameObject;
				unlocksBlock.SetActive(true);
				foreach(Transform sealImage in unlocksBlock.transform)
				{
					UnlockInfo info = ProgressionHelper.Instance.unlocksInfo[idsList[0]];
					idsList.RemoveAt(0);

					sealImage.gameObject.GetComponent<Image>().sprite = info.seal;	
					sealImage.gameObject.GetComponent<ShowTooltip>().text = info.name;
					sealImage.gameObject.GetComponent<ShowTooltip>().description = info.description;	
				}				
			}

			Text levelScoreText = infoPanel.transform.FindChild("LevelScore").gameObject.GetComponent<Text>();
			Text timeScoreText = infoPanel.transform.FindChild("TimeScore").gameObject.GetComponent<Text>();
			float time = StatisticsHelper.Instance.GetMetricValue("Run time");
			// Times under a minute print raw seconds. Otherwise 125 s gives m = 2 and s = 5,
			// printed as minutes and seconds.
			if (time < 60)
			{
				timeScoreText.text = "Spent time: " + time + " s";
			}
			else
			{
				float m = Mathf.Floor(time/60);
				float s = Mathf.Floor(time % 60);
				timeScoreText.text = "Spent time: " + m + " m " + s + " s";
			}
			levelScoreText.text = "Levels completed: " + StatisticsHelper.Instance.GetMetricValue("Levels completed");

			MainMenu.Instance.EventSystem.GetComponent<EventSystem>().SetSelectedGameObject(GameObject.Find("RestartButton"));
			MainMenu.Instance.StartMenuPanel.SetActive(false);
		}
	}

	public void Restart()
	{
		GameController.Instance.Restart();
		gameObject.SetActive(false);
		Cursor.visible = false;
		// Clears the main menu's dimming overlay, which Start set to 0.7 alpha.
		MainMenu.Instance.gameObject.GetComponent<Image>().color = new Color(0, 0, 0, 0);
	}

	public void GoToMainMenu()
	{
		// Reloading the current scene returns to the main menu state that MainMenu.Start sets up.
		Application.LoadLevel(Application.loadedLevel);
		MainMenu.Instance.EventSystem.GetComponent<EventSystem>().SetSelectedGameObject(GameObject.Find("GameButton"));
	}
}
