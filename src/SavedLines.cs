using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Lines kept in PlayerPrefs under one key: how the helpers keep their data between launches.
/// </summary>
public static class SavedLines
{
	public static List<string> Load (string key)
	{
		List<string> lines = new List<string> ();
		if (PlayerPrefs.HasKey (key)) {
			foreach (string line in PlayerPrefs.GetString (key).Split ('\n')) {
				if (line != string.Empty)
					lines.Add (line);
			}
		}
		return lines;
	}

	public static void Store (string key, List<string> lines)
	{
		PlayerPrefs.SetString (key, string.Join ("\n", lines.ToArray ()));
		PlayerPrefs.Save ();
	}
}
