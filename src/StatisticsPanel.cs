/*
 * Statistics screen opened from another panel. Launch stores that panel, fills seal tooltips from
 * unlock progress and clones a hidden template line for each metric into a scroll container. Back,
 * also bound to Escape, destroys the clones, shows the stored panel again and selects
 * StartGameButton. Reset works in two presses: the first swaps ResetButton for ReallyButton, the
 * second saves four helpers with true and reloads the scene. Back relies on Launch having set
 * previousPanel first.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class StatisticsPanel : MonoBehaviour {

	// Variables
	private GameObject metricLine;
	private GameObject previousPanel;
	private GameObject EventSystem;
	/// <summary>
	/// Which step of the two-press reset comes next; Back sets it back to the first.
	/// </summary>
	private bool isFirstClick = true;

	// Methods

	// Sets lines and all.
	public void UpdateSeals() {
		// Seals sorted by name pair with unlocksInfo by index; unlocked ones get their sprite and
		// tooltip, and only the first locked one gets a "Locked" tooltip with the experience
		// needed.
		List<Image> seals = new List<Image>();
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
		}
	}

	void Update() {
		// Escape reads key-down once a frame, as key-down lasts one frame.
		if (Input.GetKeyDown(KeyCode.Escape)) { Back(); }
	}

	// Launch from the inventory panel.
	public void Launch(GameObject panel) {
		previousPanel = panel;
		// The template line is found and hidden once, then reused on later launches.
		if (!metricLine) {
			metricLine = transform.FindChild("ScrollView/MetricsContainer/MetricLine").gameObject;
			metricLine.SetActive(false);
		}
		UpdateSeals();
		PopulateMetrics();
	}

	// Return to the Inventory Panel.
	public void Back() {
		// Get rid of metric lines.
		foreach (Transform child in transform.FindChild("ScrollView/MetricsContainer")) {
			// Only the template and the header survive, so the next Launch does not stack new
			// clones on old ones.
			if (child.gameObject.name != "MetricLine" && child.gameObject.name != "HeaderLine") {
				Destroy(child.gameObject);
			}
		}

		// Back
		previousPanel.SetActive(true);
		gameObject.SetActive(false);
		
		// Restore listeners.
		EventSystem = GameObject.Find("EventSystem");
		// Selecting StartGameButton gives keyboard and gamepad navigation a target after this
		// panel hides.
		EventSystem.GetComponent<EventSystem>().SetSelectedGameObject(GameObject.Find("StartGameButton"));
		transform.FindChild("ResetButton").gameObject.SetActive(true);
		transform.FindChild("ReallyButton").gameObject.SetActive(false);
		isFirstClick = true;
	}

	public void Reset() {
		// The first press only arms the reset and selects ReallyButton, so a second press is
		// needed to confirm.
		if (isFirstClick) {
			transform.FindChild("ResetButton").gameObject.SetActive(false);
			transform.FindChild("ReallyButton").gameObject.SetActive(true);
			EventSystem = GameObject.Find("EventSystem");
			EventSystem.GetComponent<EventSystem>().SetSelectedGameObject(transform.FindChild("ReallyButton").gameObject);
			isFirstClick = false;
		} else {
			// Reset stat, progression and reload.
			StatisticsHelper.Instance.Save(true);
			ProgressionHelper.Instance.Save(true);
			CollectibleHelper.Instance.Save(true);
			AdviceHelper.Instance.Save(true);
			// Reloading the current scene follows the saves.
			Application.LoadLevel(Application.loadedLevel);
		}
	}

	void PopulateMetrics() {
		RectTransform container = transform.FindChild("ScrollView/MetricsContainer").gameObject.GetComponent<RectTransform>();
		List<Metric> metrics = StatisticsHelper.Instance.metrics;
		// Sorts the helper's own list in place, using Metric's comparison.
		metrics.Sort();
		int count = 0;
		foreach (Metric metric in metrics) {
			// Populate the line.
			GameObject line = Instantiate(metricLine, metricLine.transform.position, metricLine.transform.rotation) as GameObject;
			// Clones copy the template's inactive state, so each is switched on.
			line.SetActive(true);
			RectTransform rt = line.GetComponent<RectTransform>();
			rt.SetParent(container);
			// Each line sits 25 units below the one before, for example the third line moves down
			// 50.
			rt.Translate(new Vector2(0, count * -25));
			
			// Scale is reset after reparenting to the container.
			rt.localScale = new Vector3(1, 1, 1);
			count += 1;

			// Type 1 shows only the summary in Last, type 2 leaves a blank line that still takes a
			// row, and all other types show current, average and max.
			switch (metric.type) {
				case 1:
					line.transform.FindChild("Name").gameObject.GetComponent<Text>().text = metric.name.Replace(":", string.Empty);
					line.transform.FindChild("Last").gameObject.GetComponent<Text>().text = metric.summary.ToString();
					line.transform.FindChild("Average").gameObject.GetComponent<Text>().text = string.Empty;
					line.transform.FindChild("Max").gameObject.GetComponent<Text>().text = string.Empty;
					break;
				case 2:
					break;
				default:
					line.transform.FindChild("Name").gameObject.GetComponent<Text>().text = metric.name.Replace(":", string.Empty);
					// "n1" is used only for values with a fraction, so 3.0 shows "3" and 2.5 shows
					// "2.5".
					line.transform.FindChild("Last").gameObject.GetComponent<Text>().text = metric.current.ToString(metric.current != (int)metric.current ? "n1" : string.Empty);
					line.transform.FindChild("Average").gameObject.GetComponent<Text>().text = metric.GetAverage().ToString("n1");
					line.transform.FindChild("Max").gameObject.GetComponent<Text>().text = metric.max.ToString(metric.max != (int)metric.max ? "n1" : string.Empty);
					break;
			}
		}
	}
}
