/*
 * Shows one monster on an info card by writing its portrait, level shield, name, class and perk
 * icons into named child objects. SetMonster swaps in a monster and resets the perk state, then
 * calls UpdateInfo. UpdateInfo can be called again later, and then it only lights the perk slots
 * added since the last call, as counted by lastPerkCount. Both public methods call Start first if
 * Unity has not yet, so the icon list exists before it is used.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class MonsterInfoBehaviour : MonoBehaviour {

	// Variables
	private EnemyBehaviour monster;
	/// <summary>
	/// Perk slot objects sorted by name, so slot i shows activePerks[i].
	/// </summary>
	private List<GameObject> perkIcons;
	private bool isStarted;
	/// <summary>
	/// How many perk slots are already drawn; UpdateInfo fills only from this index upward.
	/// </summary>
	private int lastPerkCount;

	// Methods

	public void Start() {
		perkIcons = new List<GameObject>();
		isStarted = true;
		// A fresh icon list draws every perk again from the first slot, also when Unity's Start
		// follows a SetMonster.
		lastPerkCount = 0;
	}

	public void SetMonster(EnemyBehaviour newMonster) {
		if (!isStarted) { Start(); }

		monster = newMonster;
		// Setting the count to zero and emptying the list makes UpdateInfo collect and blank every
		// slot again, then draw the new monster's perks from slot 0.
		lastPerkCount = 0;

		// Clear out the current perks
		perkIcons.Clear();

		UpdateInfo();
	}

	public void UpdateInfo() {
		if (!isStarted) { Start(); }

		// Portrait.
		Sprite newPortrait = (!monster.menuPortrait) ? monster.portrait : monster.menuPortrait;
		// Uses menuPortrait when one is set, otherwise portrait.
		transform.FindChild("Portrait").GetComponent<Image>().sprite = newPortrait;
		
		// Level
		string oldLevelName = transform.FindChild("Level").GetComponent<Image>().sprite.name;
		transform.FindChild("Level").GetComponent<Image>().sprite = LevelHelper.Instance.GetShieldForLevel(monster.level);
		// Animates only when the shield sprite's name changes, so refreshing the same level plays
		// nothing.
		if (transform.FindChild("Level").GetComponent<Image>().sprite.name != oldLevelName) {
			transform.FindChild("Level").GetComponent<Animator>().Play("BillboardElementChange");
		}

		// Name
		transform.FindChild("Name").GetComponent<Text>().text = monster.displayName;

		// Class
		transform.FindChild("Class").GetComponent<Text>().text = monster.className;

		// Populate the Perk icon list, if needed.
		if (perkIcons.Count == 0) {
			// Enumerating a Transform yields its direct children, so each child of "Perks" becomes
			// one slot.
			foreach (Transform perk in transform.FindChild("Perks")) {
				perkIcons.Add(perk.gameObject);
				perk.GetComponent<Image>().color = Color.clear;
				perk.GetComponent<ShowTooltip>().text = string.Empty;
			}
			// Sorting by name fixes slot order no matter how the children are ordered in the
			// hierarchy; null names sort first.
			perkIcons.Sort(delegate(GameObject x, GameObject y) {
				if (x.name == null && y.name == null) { return 0; }
				else if (x.name == null) { return -1; }
				else if (y.name == null) { return 1; }
				else { return x.name.CompareTo(y.name); }
			});
		}
		
		// Perks.
		int perkCount = monster.activePerks.Count;
		if (lastPerkCount != perkCount) {
			// Example: lastPerkCount 2 and perkCount 4 light and animate slots 2 and 3 only.
			for (int i = lastPerkCount; i < perkCount; i += 1) {
				perkIcons[i].GetComponent<Image>().color = Color.white;
				perkIcons[i].GetComponent<Animator>().Play("BillboardElementChange");
				// perkInfo is looked up by the perk value stored in activePerks.
				PerkInfo info = PerkHelper.Instance.perkInfo[monster.activePerks[i]];
				perkIcons[i].GetComponent<ShowTooltip>().text = info.name;
				perkIcons[i].GetComponent<ShowTooltip>().description = info.description;
				// Without an icon the slot keeps its current sprite.
				if (info.icon) {
					perkIcons[i].GetComponent<Image>().sprite = info.icon;
				}
			}
			lastPerkCount = perkCount;
		}
	}
}
