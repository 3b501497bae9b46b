/*
 * A serializable collectible record: its name, flavor text and sprite.
 */
using System;
using UnityEngine;

[Serializable]
public class Collectible
{
	public string name;
	public string flavorText;
	public Sprite sprite;
}
