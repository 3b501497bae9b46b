using System;
using UnityEngine;

/// <summary>
/// The perk table, indexed by perk id (see PerkType).
/// </summary>
public class PerkHelper : Singleton<PerkHelper>
{

	public PerkInfo[] perkInfo;

	public string GetPerkName (int id)
	{
		return perkInfo [id].name;
	}
}

[Serializable]
public class PerkInfo
{
	public string name;
	public string description;
	public Sprite icon;
}
