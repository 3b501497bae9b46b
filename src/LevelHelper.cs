using UnityEngine;

public class LevelHelper : Singleton<LevelHelper>
{

	public Sprite[] shields;

	// Level 1 takes the first shield; levels past the table keep the last one.
	public Sprite GetShieldForLevel (int level)
	{
		return shields [Mathf.Clamp (level - 1, 0, shields.Length - 1)];
	}
}
