using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Builds the levels and the vault: a room of width x height cells of one unit, centred on the
/// origin, with border walls and a few inner wall blocks. The player starts at the left middle
/// cell.
/// </summary>
public class LevelGenerator : Singleton<LevelGenerator>
{
	public int width = 18;
	public int height = 12;
	public int wallBlocks = 5;
	public int torchesPerLevel = 6;
	public int trapsPerLevel = 3;
	public int pickUpsPerLevel = 1;
	public int wayPointSpacing = 3;
	// The portal and the enemies are placed at least this far from the start, traps at least
	// trapDistance, when the room has such free cells.
	public float farDistance = 8;
	public float trapDistance = 3;

	public GameObject wallPrefab;
	public GameObject torchPrefab;
	public GameObject wayPointPrefab;
	public GameObject playerPrefab;
	public GameObject collectiblePrefab;
	public GameObject[] trapPrefabs;
	public GameObject[] pickUpPrefabs;
	public GameObject[] enemyPrefabs;

	bool[,] walls;
	bool[,] used;
	Vector3 start;

	public void GenerateLevel (bool withCollectible)
	{
		ClearLevel ();
		ResetCells ();
		int blocks = BuildWalls ();
		PlaceTorches ();
		PlacePlayer ();
		PortalBehaviour.Instance.transform.position = TakeFreeCell (farDistance);

		// The enemies are created once a run and moved on later levels.
		GameObject[] enemies = GameObject.FindGameObjectsWithTag ("Enemy");
		if (enemies.Length == 0) {
			foreach (GameObject prefab in enemyPrefabs)
				Instantiate (prefab, TakeFreeCell (farDistance), Quaternion.identity);
		} else {
			foreach (GameObject enemy in enemies)
				enemy.transform.position = TakeFreeCell (farDistance);
		}

		if (withCollectible) {
			GameObject go = Spawn (collectiblePrefab, TakeFreeCell (0), "LevelObjects");
			go.GetComponent<CollectibleBehaviour> ().collectible = CollectibleHelper.Instance.GetRandomLocked ();
		}
		// Traps move under "Traps" themselves.
		for (int i = 0; i < trapsPerLevel; i++)
			Instantiate (trapPrefabs [Random.Range (0, trapPrefabs.Length)], TakeFreeCell (trapDistance), Quaternion.identity);
		for (int i = 0; i < pickUpsPerLevel; i++)
			Spawn (pickUpPrefabs [Random.Range (0, pickUpPrefabs.Length)], TakeFreeCell (0), "LevelObjects");

		for (int x = 2; x < width - 1; x += wayPointSpacing)
			for (int y = 2; y < height - 1; y += wayPointSpacing)
				if (!walls [x, y])
					Spawn (wayPointPrefab, CellPosition (x, y), "LevelObjects");

		Debug.Log ("Level generated: " + blocks + " wall blocks, " + trapsPerLevel + " traps, "
			+ (enemies.Length == 0 ? enemyPrefabs.Length : enemies.Length) + " enemies");
	}

	public void GenerateVault ()
	{
		ClearLevel ();
		ResetCells ();
		// The portal stays where the scene has it.
		Vector3 portal = PortalBehaviour.Instance.transform.position;
		used [Mathf.RoundToInt (portal.x + (width - 1) / 2f), Mathf.RoundToInt (portal.y + (height - 1) / 2f)] = true;

		// The exhibits stand two cells apart in a row near the top wall; a full row goes on two
		// cells lower.
		List<Collectible> unlocked = CollectibleHelper.Instance.GetUnlocked ();
		int perRow = (width - 4) / 2;
		List<Vector3> exhibits = new List<Vector3> ();
		for (int i = 0; i < unlocked.Count; i++) {
			int x = 3 + 2 * (i % perRow);
			int y = height - 3 - 2 * (i / perRow);
			used [x, y] = true;
			exhibits.Add (CellPosition (x, y));
		}
		int blocks = BuildWalls ();
		PlaceTorches ();
		PlacePlayer ();
		for (int i = 0; i < unlocked.Count; i++) {
			CollectibleBehaviour exhibit = Spawn (collectiblePrefab, exhibits [i], "LevelObjects").GetComponent<CollectibleBehaviour> ();
			exhibit.collectible = unlocked [i];
			exhibit.isInVault = true;
		}
		Debug.Log ("Vault generated: " + blocks + " wall blocks, " + unlocked.Count + " collectibles");
	}

	// Takes the level down at once: the next level is generated after the rebuild and must find
	// no enemies and no player of the lost run.
	public void RebuildLevel (Vector3 portalPosition, float duration)
	{
		ClearLevel ();
		foreach (GameObject enemy in GameObject.FindGameObjectsWithTag ("Enemy"))
			Destroy (enemy);
		foreach (GameObject player in GameObject.FindGameObjectsWithTag ("Player"))
			Destroy (player);
		PortalBehaviour.Instance.transform.position = portalPosition;
	}

	void ClearLevel ()
	{
		foreach (Transform child in GameObject.Find ("Objects").transform)
			Destroy (child.gameObject);
		foreach (Transform child in GameObject.Find ("LevelObjects").transform)
			Destroy (child.gameObject);
	}

	void ResetCells ()
	{
		walls = new bool[width, height];
		used = new bool[width, height];
		used [1, height / 2] = true;
		start = CellPosition (1, height / 2);
	}

	// Border walls, then inner blocks of 1 or 2 by 1 or 2 cells. Each block keeps a ring of
	// cells without walls around it, so the floor stays in one piece.
	int BuildWalls ()
	{
		for (int x = 0; x < width; x++)
			for (int y = 0; y < height; y++)
				if (x == 0 || y == 0 || x == width - 1 || y == height - 1)
					PlaceWall (x, y);

		int blocks = 0;
		for (int attempt = 0; attempt < wallBlocks * 20 && blocks < wallBlocks; attempt++) {
			int w = Random.Range (1, 3);
			int h = Random.Range (1, 3);
			int bx = Random.Range (2, width - 1 - w);
			int by = Random.Range (2, height - 1 - h);
			bool fits = true;
			for (int x = bx - 1; x <= bx + w; x++)
				for (int y = by - 1; y <= by + h; y++)
					if (walls [x, y] || (x >= bx && x < bx + w && y >= by && y < by + h && used [x, y]))
						fits = false;
			if (!fits)
				continue;
			for (int x = bx; x < bx + w; x++)
				for (int y = by; y < by + h; y++)
					PlaceWall (x, y);
			blocks++;
		}
		return blocks;
	}

	void PlaceWall (int x, int y)
	{
		walls [x, y] = true;
		Spawn (wallPrefab, CellPosition (x, y), "Objects");
	}

	// Torches hang on random cells of the top and bottom walls.
	void PlaceTorches ()
	{
		List<Vector3> spots = new List<Vector3> ();
		for (int x = 1; x < width - 1; x++) {
			spots.Add (CellPosition (x, 0));
			spots.Add (CellPosition (x, height - 1));
		}
		for (int i = 0; i < torchesPerLevel && spots.Count > 0; i++) {
			int n = Random.Range (0, spots.Count);
			Spawn (torchPrefab, spots [n], "LevelObjects");
			spots.RemoveAt (n);
		}
	}

	void PlacePlayer ()
	{
		GameObject player = GameObject.FindWithTag ("Player");
		if (!player)
			Instantiate (playerPrefab, start, Quaternion.identity);
		else
			player.transform.position = start;
	}

	// A random free cell at least minDistance from the start, or any free cell when none is that
	// far; the cell is then used.
	Vector3 TakeFreeCell (float minDistance)
	{
		List<int> far = new List<int> ();
		List<int> all = new List<int> ();
		for (int x = 1; x < width - 1; x++)
			for (int y = 1; y < height - 1; y++)
				if (!walls [x, y] && !used [x, y]) {
					all.Add (x * height + y);
					if (Vector3.Distance (CellPosition (x, y), start) >= minDistance)
						far.Add (x * height + y);
				}
		List<int> cells = far.Count > 0 ? far : all;
		int cell = cells [Random.Range (0, cells.Count)];
		used [cell / height, cell % height] = true;
		return CellPosition (cell / height, cell % height);
	}

	Vector3 CellPosition (int x, int y)
	{
		return new Vector3 (x - (width - 1) / 2f, y - (height - 1) / 2f, 0);
	}

	GameObject Spawn (GameObject prefab, Vector3 position, string parent)
	{
		GameObject go = (GameObject) Instantiate (prefab, position, Quaternion.identity);
		go.transform.SetParent (GameObject.Find (parent).transform);
		return go;
	}
}
