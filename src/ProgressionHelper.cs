using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class ProgressionSave
{
	public int level = 1;
	public int exp;
}

[Serializable]
public class UnlockInfo
{
	public Sprite seal;
	public string name;
	public string description;
	// The player's level that unlocks it.
	public int level;

	public bool isUnlocked ()
	{
		ProgressionHelper helper = ProgressionHelper.Instance;
		helper.Load ();
		return helper.save.level >= level;
	}
}

/// <summary>
/// The player's level and experience over runs, kept between launches in PlayerPrefs; unlocks come
/// with levels.
/// </summary>
public class ProgressionHelper : Singleton<ProgressionHelper>
{
	public ProgressionSave save = new ProgressionSave ();
	public float expBonusForParTime = 1.5f;
	// Experience needed to go from level i+1 to i+2; past the end the last value repeats.
	public int[] expForLevel;
	public UnlockInfo[] unlocksInfo;

	List<int> unlocksThisStage = new List<int> ();
	List<int> unlocksThisRun = new List<int> ();

	const string levelKey = "ProgressionLevel";
	const string expKey = "ProgressionExp";
	bool isLoaded;

	void Start ()
	{
		Load ();
	}

	public void AddExp (int exp)
	{
		Load ();
		save.exp += exp;
		while (save.exp >= GetExpForNextLevel ()) {
			save.exp -= GetExpForNextLevel ();
			save.level++;
			Debug.Log ("Level up! You are level " + save.level + " now.");
			for (int i = 0; i < unlocksInfo.Length; i++) {
				if (unlocksInfo [i].level == save.level) {
					unlocksThisStage.Add (i);
					unlocksThisRun.Add (i);
				}
			}
		}
		Store ();
	}

	public int GetExpTillNextLevel ()
	{
		Load ();
		return GetExpForNextLevel () - save.exp;
	}

	public string GetUnlocksThisStage ()
	{
		List<string> names = new List<string> ();
		foreach (int id in unlocksThisStage) {
			names.Add (unlocksInfo [id].name);
		}
		unlocksThisStage.Clear ();
		return string.Join (", ", names.ToArray ());
	}

	public List<int> GetUnlocksThisRun ()
	{
		List<int> ids = new List<int> (unlocksThisRun);
		unlocksThisRun.Clear ();
		unlocksThisStage.Clear ();
		return ids;
	}

	public void Save (bool reset)
	{
		Load ();
		if (reset) {
			save.level = 1;
			save.exp = 0;
		}
		Store ();
	}

	int GetExpForNextLevel ()
	{
		return expForLevel [Mathf.Min (save.level - 1, expForLevel.Length - 1)];
	}

	// Called before the first use, as other scripts may ask before Start.
	public void Load ()
	{
		if (isLoaded)
			return;
		isLoaded = true;
		if (PlayerPrefs.HasKey (levelKey))
			save.level = PlayerPrefs.GetInt (levelKey);
		if (PlayerPrefs.HasKey (expKey))
			save.exp = PlayerPrefs.GetInt (expKey);
	}

	void Store ()
	{
		PlayerPrefs.SetInt (levelKey, save.level);
		PlayerPrefs.SetInt (expKey, save.exp);
		PlayerPrefs.Save ();
	}
}
