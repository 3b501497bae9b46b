/*
 * Four icon sprites set in the inspector and reached through the Singleton base.
 */
using UnityEngine;

public class AdditionalSpritesHelper : Singleton<AdditionalSpritesHelper>
{

	public Sprite icon_slow;
	public Sprite icon_acid;
	public Sprite icon_bleed;
	public Sprite icon_rage;
}
