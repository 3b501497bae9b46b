/*
 * Tracks which entries in the collectibles array are unlocked by matching names, and saves those
 * names through SavedLines under one key. Each public method loads the saved names on first use
 * and then works from the list in memory. Unlock and Save write the whole list back. Counts and
 * the random pick come from filtering the array against that list.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The collectibles table; which ones are unlocked is kept between launches in PlayerPrefs, by name.
/// </summary>
public class CollectibleHelper : Singleton<CollectibleHelper>
{
	public Collectible[] collectibles;

	List<string> unlockedNames = new List<string> ();

	const string prefsKey = "CollectiblesUnlocked";
	bool isLoaded;

	public int GetNumberOfLocked ()
	{
		// An array entry counts as unlocked when its name is in the list, so two entries sharing a
		// name unlock together.
		return collectibles.Length - GetNumberOfUnlocked ();
	}

	public int GetNumberOfUnlocked ()
	{
		return GetUnlocked ().Count;
	}

	public Collectible GetRandomLocked ()
	{
		Load ();
		List<Collectible> locked = new List<Collectible> ();
		foreach (Collectible collectible in collectibles) {
			if (!unlockedNames.Contains (collectible.name))
				locked.Add (collectible);
		}
		// Null once nothing is locked, for example 5 entries with 5 names unlocked.
		if (locked.Count == 0)
			return null;
		return locked [Random.Range (0, locked.Count)];
	}

	public List<Collectible> GetUnlocked ()
	{
		Load ();
		List<Collectible> unlocked = new List<Collectible> ();
		foreach (Collectible collectible in collectibles) {
			if (unlockedNames.Contains (collectible.name))
				unlocked.Add (collectible);
		}
		return unlocked;
	}

	public void Unlock (Collectible collectible)
	{
		Load ();
		// Unlocking twice adds no duplicate name, but the list is still stored.
		if (!unlockedNames.Contains (collectible.name))
			unlockedNames.Add (collectible.name);
		Store ();
	}

	public void Save (bool reset)
	{
		Load ();
		// A reset clears the names and then stores the empty list.
		if (reset)
			unlockedNames.Clear ();
		Store ();
	}

	// The unlocked names, one a line.
	void Load ()
	{
		// Loading only once keeps a second AddRange from doubling the names.
		if (isLoaded)
			return;
		isLoaded = true;
		unlockedNames.AddRange (SavedLines.Load (prefsKey));
	}

	void Store ()
	{
		SavedLines.Store (prefsKey, unlockedNames);
	}
}
