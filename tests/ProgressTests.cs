/*
 * Checks what survives a relaunch (save level, unlocks, metrics, unlocked collectibles and tips
 * already shown) and how tips are queued one at a time and held back by a pause.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class ProgressTests : TestGame
{
	static AdviceHelper Advice => AdviceHelper.Instance;

	static Metric Metric(string name) => Stats.metrics.Single(m => m.name == name);

	[Fact]
	public void ProgressIsKeptBetweenLaunches()
	{
		StartRun();
		Game.expForThisRun = 300;
		Collectibles.Unlock(Collectibles.collectibles[2]);
		KillAll();
		Die("Orc");
		Relaunch();
		Assert.Equal(2, Progress.save.level);
		Assert.True(Progress.unlocksInfo[0].isUnlocked());
		Assert.Equal(1, Metric("Runs started").summary);
		Assert.Equal(1, Metric("Killed by :Orc").summary);
		// Counts the enemies removed by KillAll before the death, saved with the run.
		Assert.Equal(4, Metric("Enemies killed").summary);
		Do("click StatisticsButton");
		Assert.Contains("(Seal1: Squire)", Host.Look());
		Do("click BackButton", "click VaultButton", "wait 2");
		Assert.Equal(Collectibles.collectibles[2].name, Object.FindObjectOfType<CollectibleBehaviour>().collectible.name);
		Relaunch();
		Log.Clear();
		StartRun();
		Assert.True(Logged("Tip: Hold Left Shift"));
		Assert.False(Logged("Tip: Kill every monster"));
	}

	[Fact]
	public void TipsShowOneAtATimeOnceEverAndNoneDuringAPause()
	{
		Do("click VaultButton", "wait 2");
		Assert.False(Logged("Tip:"));
		Do("press Escape", "wait 0.1");
		Log.Clear();
		StartRun();
		Assert.True(Logged("Tip: Kill every monster"));
		KillAll();
		Do("wait 4.1");
		Assert.True(Logged("Tip: Hold Left Shift"));
		Do("wait 4");
		Log.Clear();
		// A 2 s pause holds both tips: the first appears just after it, the second about 4 s
		// later.
		Advice.SetPause(2);
		Advice.ShowAdvice("SecondLevel");
		Advice.ShowAdvice("BagOnLevel");
		Do("wait 1.9");
		Assert.False(Logged("Tip:"));
		Do("wait 0.2");
		Assert.True(Logged("Tip: The monsters you left alive"));
		Assert.False(Logged("Tip: A monster on this level carries a bag"));
		Do("wait 4");
		Assert.True(Logged("Tip: A monster on this level carries a bag"));
		Relaunch();
		Log.Clear();
		// Already shown before the relaunch, so it stays silent.
		Advice.ShowAdvice("SecondLevel");
		Do("wait 0.1");
		Assert.False(Logged("Tip:"));
	}
}
