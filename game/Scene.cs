using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scene
{
	/// <summary>Builds the one scene the scripts expect: the world, the HUD and the menus.</summary>
	public static void Build()
	{
		sprites = new Dictionary<string, Sprite>();
		clips = new Dictionary<string, AudioClip>();
		AdviceHelper advice = BuildWorld();
		GameObject hud = BuildHud();
		advice.adviceText = hud.transform.Find("AdviceText").GetComponent<Text>();
		BuildMenus(hud);
	}
}
