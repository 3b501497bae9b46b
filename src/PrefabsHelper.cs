/*
 * Holds shared prefabs for other scripts, reached through Singleton's Instance.
 */
using UnityEngine;

public class PrefabsHelper : Singleton<PrefabsHelper>
{

	public GameObject healthBar;
	public GameObject enemyActivator;
	public GameObject stunAnimation;
	public GameObject bag;
}
