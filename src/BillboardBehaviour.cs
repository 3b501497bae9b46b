/*
 * Shows an end-of-level panel that slides in, fills in monster info, new and total experience and
 * bonus markers, then slides out. Launch either plays the slide-in at once or schedules three
 * timestamps. FixedUpdate then fires each step once Time.time passes it and clears that step's
 * flag, so each step runs once. LoadBillboard caches the child objects on first use and binds each
 * monster info to an enemy. isLoaded tells Launch and Hide whether that loading was done.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class BillboardBehaviour : Singleton<BillboardBehaviour>
{
	public float launchDelay;
	public float updateDelay;
	public float unlocksUpdateDelay;
	public float hideDelay;

	public bool parTimeThisLevel;
	public bool collectibleThisLevel;
	public bool isBetweenStages;
	
	private bool isLoaded;

	private MonsterInfoBehaviour[] monsterInfos;

	private bool isNeedLaunch;
	private float launchAtTS;

	private bool isNeedUpdate;
	private float updateAtTS;

	private bool isNeedHide;
	private float hideAtTS;

	private GameObject newExpText;
	private GameObject totalExpText;
	private GameObject parTimeBonus;
	private GameObject collectibleBonus;

	public void Launch(bool delayed = false)
	{
		gameObject.SetActive(true);
		if (!isLoaded) // Правильно не менять состояние у неактивных панелей, а загружать данные перед показом
		{
			LoadBillboard();
			isLoaded = true;
		}

		if (delayed)
		{
			collectibleBonus.SetActive(false);
			parTimeBonus.SetActive(false);

			isNeedLaunch = true;
			// The timeline chains from now. With launchDelay 1, updateDelay 2 and hideDelay 3 at
			// Time.time 10, the slide-in is at 11, the update at 13 and the hide at 16. Between
			// stages, with unlocksUpdateDelay 4, the hide moves to 20. Clearing isBetweenStages
			// makes the extra wait apply to one launch only.
			launchAtTS = Time.time + launchDelay;

			isNeedUpdate = true;
			updateAtTS = launchAtTS + updateDelay;
			
			isNeedHide = true;
			hideAtTS = updateAtTS + hideDelay;
			if (isBetweenStages)
			{
				hideAtTS += unlocksUpdateDelay;
				isBetweenStages = false;
			}
		}
		else
		{
			GetComponent<Animator>().Play("BillboardSlideIn");
			GetComponent<AudioSource>().Play();
		}
	}

	void FixedUpdate()
	{
		if (isNeedLaunch && Time.time >= launchAtTS)
		{
			GetComponent<Animator>().Play("BillboardSlideIn");
			GetComponent<AudioSource>().Play();
			isNeedLaunch = false;
		}

		if (isNeedUpdate && Time.time >= updateAtTS)
		{
			foreach (MonsterInfoBehaviour info in monsterInfos)
				info.UpdateInfo();

			newExpText.GetComponent<Text>().text = "+" + GameController.Instance.expForLastLevel;
			newExpText.GetComponent<Animator>().Play("BillboardExpCounterClip");
			// Invoke delays the total by one second, so it changes after the new-experience
			// counter clip has started.
			Invoke("UpdateTotalExp", 1f);

			if (collectibleThisLevel)
			{
				collectibleBonus.SetActive(true);
				collectibleBonus.GetComponent<Animator>().Play("BillboardElementChange");
				// Each bonus flag is cleared after it is shown, so the marker appears only for the
				// level that set it.
				collectibleThisLevel = false;
			}
			if (parTimeThisLevel)
			{
				parTimeBonus.SetActive(true);
				parTimeBonus.GetComponent<Animator>().Play("BillboardElementChange");
				parTimeThisLevel = false;
			}

			isNeedUpdate = false;
			transform.FindChild("MonsterInfoPanel").gameObject.GetComponent<AudioSource>().Play();
		}

		if (isNeedHide && Time.time >= hideAtTS)
		{
			Hide();
			isNeedHide = false;
		}
	}

	private void UpdateTotalExp()
	{
		totalExpText.GetComponent<Text>().text = GameController.Instance.expForThisRun.ToString();
		totalExpText.GetComponent<Animator>().Play("BillboardElementChange");
	}

	public void Hide(bool forced = false)
	{
		// Hide does nothing before the board has been loaded; a forced hide also clears isLoaded
		// so the next Launch reloads the data, and drops a pending delayed launch.
		if (!isLoaded)
			return;
		if (forced)
		{
			gameObject.SetActive(false);
			isLoaded = false;
			isNeedLaunch = isNeedUpdate = isNeedHide = false;
		}
		else
		{
			GetComponent<Animator>().Play("BillboardSlideOut");
			GetComponent<AudioSource>().Play();
		}		
	}

	public void LoadBillboard()
	{
		if (!totalExpText)
		{
		// These lookups run only while totalExpText is unset. GameObject.Find returns only active
		// objects, so the bonus markers are hidden after being found and stay cached.
		totalExpText = GameObject.Find("TotalExp");
		newExpText = GameObject.Find("NewExp");
		parTimeBonus = GameObject.Find("ParTimeBonus");
		collectibleBonus = GameObject.Find("CollectibleBonus");
		collectibleBonus.SetActive(false);
		parTimeBonus.SetActive(false);

		monsterInfos = new MonsterInfoBehaviour[0];			
		}
		
		totalExpText.GetComponent<Text>().text = "0";
		isLoaded = true;

		// Monster infos are collected from children once. The loop below needs at least as many
		// Enemy-tagged objects as infos. It pairs them in the order the tag query returns, taking
		// the front of the list each time.
		if (monsterInfos.Length == 0)
			monsterInfos = GetComponentsInChildren<MonsterInfoBehaviour>();

		List<GameObject> monstersList = new List<GameObject>(GameObject.FindGameObjectsWithTag("Enemy"));
		foreach (MonsterInfoBehaviour info in monsterInfos)
		{
			info.SetMonster(monstersList[0].GetComponent<EnemyBehaviour>());
			monstersList.RemoveAt(0);
		}
	}
}
