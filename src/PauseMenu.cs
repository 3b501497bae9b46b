/*
 * Runs a menu with a pause variant and a stage-info variant, plus a row of seal images that show
 * progression unlocks. LaunchPause shows the pause variant and refreshes the seals at once.
 * LaunchStageInfo writes the stage number and schedules UpdateSeals with Invoke, after the sum of
 * the billboard's launch, update and unlock delays. Start must run before either launch method,
 * because it caches both variant objects.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PauseMenu : MonoBehaviour {

	// Variables
	private List<Image> seals;
	private GameObject pauseVariant;
	private GameObject stageInfoVariant;

	// Methods

	public void Start() {
		pauseVariant = transform.FindChild("PauseVersion").gameObject;
		stageInfoVariant = transform.FindChild("StageVersion").gameObject;
	}

	/// <summary>
	/// Seals sorted by name are paired with unlocksInfo by index. Unlocked entries get their seal
	/// sprite and tooltip, only the first locked entry gets a "Locked" tooltip with the experience
	/// still needed, and any later locked seals are left as they are.
	/// </summary>
	public void UpdateSeals() {
		// The list is rebuilt on every call, so seals added or removed under SealsPanel are picked
		// up.
		seals = new List<Image>();
		foreach (Transform seal in transform.FindChild("SealsPanel")) {
			seals.Add(seal.gameObject.GetComponent<Image>());
		}
		seals.Sort(delegate(Image x, Image y) {
			if (x.gameObject.name == null && y.gameObject.name == null) { return 0; }
			else if (x.gameObject.name == null) { return -1; }
			else if (y.gameObject.name == null) { return 1; }
			else { return x.gameObject.name.CompareTo(y.gameObject.name); }
		});

		int unlockId = 0;
		bool informedAboutNext = false;
		foreach (Image seal in seals) {
			// Recorded before the update so a sprite change can be detected.
			string oldName = seal.sprite.name;

			// Check whether it's unlocked.
			UnlockInfo info = ProgressionHelper.Instance.unlocksInfo[unlockId];
			if (info.isUnlocked()) {
				seal.sprite = ProgressionHelper.Instance.unlocksInfo[unlockId].seal;
				seal.gameObject.GetComponent<ShowTooltip>().text = info.name;
				seal.gameObject.GetComponent<ShowTooltip>().description = info.description;
			} else if (!informedAboutNext) {
				seal.gameObject.GetComponent<ShowTooltip>().text = "Locked";
				int expCount = ProgressionHelper.Instance.GetExpTillNextLevel();
				seal.gameObject.GetComponent<ShowTooltip>().description = "Earn " + expCount + " more experience points for next unlock.";
				informedAboutNext = true;
			}

			unlockId += 1;

			// Only unlocked seals get a new sprite here, so the animation and sound mark a newly
			// earned unlock; a seal already showing its sprite stays silent.
			if (seal.sprite.name != oldName) {
				seal.gameObject.GetComponent<Animator>().Play("BillboardElementChange");
				// The sound plays only while this menu object is active.
				if (gameObject.activeSelf) {
					GetComponent<AudioSource>().Play();
				}
			}
		}
	}

	public void LaunchPause() {
		pauseVariant.SetActive(true);
		stageInfoVariant.SetActive(false);
		UpdateSeals();
	}

	public void LaunchStageInfo() {
		pauseVariant.SetActive(false);
		stageInfoVariant.SetActive(true);

		// Update stage number
		string stageNumber = "Stage ";
		// Stages 1 to 5 become Roman numerals; any other number, for example 6, gives "Stage ???".
		switch (StageHelper.Instance.GetCurrentStageNumber()) {
			case 1: stageNumber += "I"; break;
			case 2: stageNumber += "II"; break;
			case 3: stageNumber += "III"; break;
			case 4: stageNumber += "IV"; break;
			case 5: stageNumber += "V"; break;
			default: stageNumber += "???"; break;
		}
		stageInfoVariant.transform.FindChild("StageCompletedNumber").GetComponent<Text>().text = stageNumber;

		// Delay seals update.
		Invoke("UpdateSeals", BillboardBehaviour.Instance.launchDelay + BillboardBehaviour.Instance.updateDelay + BillboardBehaviour.Instance.unlocksUpdateDelay);
	}
}
