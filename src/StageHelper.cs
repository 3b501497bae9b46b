using UnityEngine;

[System.Serializable]
public class Stage
{
	public int levels;
	public int bagChance;
	public int doubleBagChance;
	public int expPerLevel;
	public int parTime;
	public int tileSetId;
	public AudioClip music;
}

/// <summary>
/// The stages of a run, each a number of levels with its own chances, experience, par time, tile
/// set and music.
/// </summary>
public class StageHelper : Singleton<StageHelper>
{
	public Stage[] stages;

	// The number of stages completed: 0 during the first stage, 1 once its levels are done, and so
	// on, but never past the last stage.
	public int GetCurrentStageNumber ()
	{
		int levels = GameController.Instance.levelsCompleted;
		int number = 0;
		while (number < stages.Length - 1 && levels >= stages [number].levels) {
			levels -= stages [number].levels;
			number++;
		}
		return number;
	}

	public Stage GetCurrentStage ()
	{
		return stages [GetCurrentStageNumber ()];
	}

	public void ChangeMusic ()
	{
		AmbientMusicPlayer.Instance.SetMusic (GetCurrentStage ().music);
	}
}
