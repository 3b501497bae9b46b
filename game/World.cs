/*
 * Writes a plain-text report of the running game into the given StringBuilder. It covers the run,
 * the player, each enemy, the portal, bags, weapon pick-ups, collectibles and traps, then a
 * character map of the room. Describe writes nothing when there is no GameController or the game
 * is not launched. Objects are found afresh on every call, by tag or by component type. Map takes
 * its bounds from the wall objects only and draws later kinds over earlier ones in the same cell.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;

/// <summary>The world part of `look`: the run, the player, the enemies and what lies in the level,
/// with a map of the room.</summary>
public static class World
{
	/// <summary>
	/// Shows only x and y with one decimal; z is dropped. Invariant culture keeps the decimal point
	/// a dot in any locale, so (2.46, -1.0) reads "(2.5, -1.0)".
	/// </summary>
	private static string P(Vector3 v)
	{
		return "(" + v.x.ToString("0.0", CultureInfo.InvariantCulture) + ", " + v.y.ToString("0.0", CultureInfo.InvariantCulture) + ")";
	}

	/// <summary>
	/// Shows at most one decimal and drops a trailing zero: 100 gives "100" and 37.46 gives "37.5".
	/// </summary>
	private static string N(float f)
	{
		return f.ToString("0.#", CultureInfo.InvariantCulture);
	}

	public static void Describe(StringBuilder s)
	{
		GameController game = GameController.Instance;
		// Before launch the report stays empty, and no later line needs a null check on the game.
		if (game == null || !game.isGameLaunched)
			return;
		StageHelper stages = StageHelper.Instance;
		// One is added to the stage number, so a value of 0 reads as stage 1. Level time is
		// floored to whole seconds.
		s.AppendLine("Run: level " + game.GetLevelNumber() + " of " + game.maxLevels + ", stage " + (stages.GetCurrentStageNumber() + 1)
			+ ", level time " + N(Mathf.Floor(game.GetLevelTime())) + " s (par " + stages.GetCurrentStage().parTime + " s), run exp " + game.expForThisRun
			+ (game.isEnteringTheVault ? ", in the vault" : "") + (game.isControlDisabled() ? ", controls off" : ""));

		// With no tagged player, the player line is skipped and Map gets null, so no '@' is drawn.
		GameObject playerObject = GameObject.FindWithTag("Player");
		PlayerController player = playerObject != null ? playerObject.GetComponent<PlayerController>() : null;
		if (player != null)
		{
			// A missing or destroyed weapon controller tests false and gives "none"; otherwise the
			// line shows the current and full resource.
			string weapon = player.weaponController ? player.weaponController.GetFullName() + " " + N(player.weaponController.currentResource) + "/" + N(player.weaponController.resource) : "none";
			// The active secondary shows its ammo. Failing that the backup shows its name only,
			// and with neither it reads "none".
			string secondary = player.secondaryWeapon ? player.secondaryWeaponController.displayName + " (" + player.secondaryWeaponController.currentAmmo + " " + player.secondaryWeaponController.ammoName + ")"
				: player.secondaryBackUp ? player.secondaryBackUp.GetComponent<SecondaryWeaponController>().displayName + " (backup)" : "none";
			s.AppendLine("Player at " + P(player.transform.position) + ": health " + N(player.health) + "/" + N(player.maxHealth)
				+ ", weapon " + weapon + ", secondary " + secondary + ", potions " + player.potions + "/" + player.maxPotions
				+ (player.isRolling ? ", rolling" : "") + (player.isDead ? ", DEAD" : ""));
		}
		// Enemies are numbered from 1 in the order the tag search returns them.
		int i = 0;
		foreach (GameObject go in GameObject.FindGameObjectsWithTag("Enemy"))
		{
			EnemyBehaviour enemy = go.GetComponent<EnemyBehaviour>();
			// Passing true also searches inactive children, so a hidden health bar still gives the
			// health. With no bar, health is left out.
			HealthBarBehaviour bar = go.GetComponentInChildren<HealthBarBehaviour>(true);
			string perks = enemy.activePerks == null ? "" : enemy.GetPerkList();
			// Health is clamped at 0, so an overkilled enemy never shows a negative value.
			s.AppendLine("Enemy " + (++i) + ": " + enemy.displayName + (enemy.className != "" ? " (" + enemy.className + ")" : "") + " level " + enemy.level
				+ " at " + P(go.transform.position) + (bar != null ? ", health " + N(Mathf.Max(bar.current, 0)) + "/" + N(bar.max) : "")
				+ (enemy.isDead ? ", dead" : ", alive") + (enemy.isPlayerSeen ? ", sees you" : "") + (perks != "" ? ", perks: " + perks : ""));
		}
		PortalBehaviour portal = PortalBehaviour.Instance;
		s.AppendLine("Portal at " + P(portal.transform.position) + (portal.isActive ? ": open" : ": closed"));
		foreach (GameObject bag in GameObject.FindGameObjectsWithTag("Bag"))
			s.AppendLine("Bag at " + P(bag.transform.position));
		foreach (WeaponPickUpBehaviour pickUp in Object.FindObjectsOfType<WeaponPickUpBehaviour>())
		{
			// The pick-up's name is read from the secondary controller or the primary controller,
			// as isSecondary says.
			string what = pickUp.isSecondary ? pickUp.weapon.GetComponent<SecondaryWeaponController>().displayName : pickUp.weapon.GetComponent<WeaponController>().displayName;
			s.AppendLine("Pick-up at " + P(pickUp.transform.position) + ": " + what + " (Space to take)");
		}
		foreach (CollectibleBehaviour collectible in Object.FindObjectsOfType<CollectibleBehaviour>())
			s.AppendLine("Collectible at " + P(collectible.transform.position) + ": " + collectible.collectible.name);
		foreach (TrapBehaviour trap in Object.FindObjectsOfType<TrapBehaviour>())
			s.AppendLine("Trap at " + P(trap.transform.position) + ": " + trap.displayName + (trap.isDamaging ? ", striking" : ""));
		Map(s, player);
	}

	// The room as characters: # wall, @ you, E enemy, x dead enemy, O open portal, o closed portal,
	// b bag, w weapon pick-up, * collectible, ^ trap.
	private static void Map(StringBuilder s, PlayerController player)
	{
		Dictionary<(int, int), char> cells = new Dictionary<(int, int), char>();
		// The bounds start inverted, so the first wall sets them outright.
		int minX = int.MaxValue, minY = int.MaxValue, maxX = int.MinValue, maxY = int.MinValue;
		foreach (LevelObjectBehaviour wall in Object.FindObjectsOfType<LevelObjectBehaviour>())
		{
			(int x, int y) c = Cell(wall.transform.position);
			cells[c] = '#';
			// Only walls widen the bounds. Anything outside the walls' box is stored but never
			// printed.
			minX = Mathf.Min(minX, c.x); maxX = Mathf.Max(maxX, c.x); minY = Mathf.Min(minY, c.y); maxY = Mathf.Max(maxY, c.y);
		}
		// With no walls the bounds stay inverted and no map is written.
		if (minX > maxX)
			return;
		// Later writes overwrite a shared cell, so the order below sets the priority. Traps come
		// lowest and the player highest, so '@' hides an enemy standing in the same cell.
		foreach (TrapBehaviour trap in Object.FindObjectsOfType<TrapBehaviour>())
			cells[Cell(trap.transform.position)] = '^';
		foreach (CollectibleBehaviour c in Object.FindObjectsOfType<CollectibleBehaviour>())
			cells[Cell(c.transform.position)] = '*';
		foreach (WeaponPickUpBehaviour w in Object.FindObjectsOfType<WeaponPickUpBehaviour>())
			cells[Cell(w.transform.position)] = 'w';
		foreach (GameObject bag in GameObject.FindGameObjectsWithTag("Bag"))
			cells[Cell(bag.transform.position)] = 'b';
		PortalBehaviour portal = PortalBehaviour.Instance;
		cells[Cell(portal.transform.position)] = portal.isActive ? 'O' : 'o';
		foreach (GameObject go in GameObject.FindGameObjectsWithTag("Enemy"))
			cells[Cell(go.transform.position)] = go.GetComponent<EnemyBehaviour>().isDead ? 'x' : 'E';
		if (player != null)
			cells[Cell(player.transform.position)] = '@';
		s.AppendLine("Map (x " + minX + ".." + maxX + " left to right, y " + maxY + ".." + minY + " top to bottom):");
		// Rows run from maxY down, so world up is up in the text.
		for (int y = maxY; y >= minY; y--)
		{
			StringBuilder row = new StringBuilder();
			for (int x = minX; x <= maxX; x++)
				row.Append(cells.TryGetValue((x, y), out char ch) ? ch : '.');
			s.AppendLine(row.ToString());
		}
	}

	/// <summary>
	/// Flooring puts negatives in the lower cell: (2.7, -0.3) falls in (2, -1).
	/// </summary>
	private static (int x, int y) Cell(Vector3 p)
	{
		return (Mathf.FloorToInt(p.x), Mathf.FloorToInt(p.y));
	}
}
