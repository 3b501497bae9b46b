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
	float pauseEndTS;

	const string prefsKey = "AdvicesShown";
	bool isLoaded;

	void Start ()
	{
		Load ();
	}

	public void ShowAdvice (string key)
	{
		Load ();
		// A tip asked for during the pause is not marked shown, so it can show later.
		if (shownKeys.Contains (key) || Time.time < pauseEndTS)
			return;
		Advice advice = null;
		foreach (Advice a in advices) {
			if (a.key == key) {
				advice = a;
				break;
			}
		}
		if (advice == null)
			return;
		adviceText.text = advice.text;
		adviceText.gameObject.SetActive (true);
		Debug.Log ("Tip: " + advice.text);
		shownKeys.Add (key);
		Store ();
		// A newer tip gets its full duration.
		CancelInvoke ();
		Invoke ("HideAdvice", showDuration);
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
	}

	// The keys of the shown tips, one a line.
	void Load ()
	{
		if (isLoaded)
			return;
		isLoaded = true;
		if (!PlayerPrefs.HasKey (prefsKey))
			return;
		foreach (string shown in PlayerPrefs.GetString (prefsKey).Split ('\n')) {
			if (shown != string.Empty)
				shownKeys.Add (shown);
		}
	}

	void Store ()
	{
		PlayerPrefs.SetString (prefsKey, string.Join ("\n", shownKeys.ToArray ()));
		PlayerPrefs.Save ();
	}
}
