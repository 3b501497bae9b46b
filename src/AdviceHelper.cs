using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class Advice
{
	public string key;
	public string text;
}

/// <summary>
/// Shows each tip once ever on the HUD (kept between launches in PlayerPrefs), none during a pause.
/// </summary>
public class AdviceHelper : Singleton<AdviceHelper>
{
	public Advice[] advices;
	public Text adviceText;
	public float showDuration = 4;

	List<string> shownKeys = new List<string> ();
	List<string> pendingKeys = new List<string> ();
	bool isShowing;
	float pauseEndTS;

	const string prefsKey = "AdvicesShown";
	bool isLoaded;

	// Tips wait in line: one shows at a time, none during the pause or while the HUD is hidden.
	public void ShowAdvice (string key)
	{
		Load ();
		if (shownKeys.Contains (key) || pendingKeys.Contains (key))
			return;
		pendingKeys.Add (key);
		ShowNext ();
	}

	void Update ()
	{
		ShowNext ();
	}

	void ShowNext ()
	{
		if (isShowing || Time.time < pauseEndTS || pendingKeys.Count == 0 || !adviceText.transform.parent.gameObject.activeInHierarchy)
			return;
		string key = pendingKeys [0];
		pendingKeys.RemoveAt (0);
		foreach (Advice advice in advices) {
			if (advice.key == key) {
				adviceText.text = advice.text;
				adviceText.gameObject.SetActive (true);
				Debug.Log ("Tip: " + advice.text);
				shownKeys.Add (key);
				Store ();
				isShowing = true;
				Invoke ("HideAdvice", showDuration);
				return;
			}
		}
	}

	public void SetPause (float seconds)
	{
		pauseEndTS = Time.time + seconds;
	}

	public void Save (bool reset)
	{
		Load ();
		if (reset)
			shownKeys.Clear ();
		Store ();
	}

	void HideAdvice ()
	{
		adviceText.gameObject.SetActive (false);
		isShowing = false;
	}

	// The keys of the shown tips, one a line.
	void Load ()
	{
		if (isLoaded)
			return;
		isLoaded = true;
		shownKeys.AddRange (SavedLines.Load (prefsKey));
	}

	void Store ()
	{
		SavedLines.Store (prefsKey, shownKeys);
	}
}
