using System.Linq;
using UnityEngine;
using Xunit;

public class ProgressTests : TestGame
{
	static AdviceHelper Advice => Singleton<AdviceHelper>.Instance;

	static Metric Metric(string name) => Stats.metrics.Single(m => m.name == name);

	[Fact]
	public void ProgressIsKeptBetweenLaunches()
	{
		StartRun();
		Game.expForThisRun = 300;
		Collectibles.Unlock(Collectibles.collectibles[2]);
		Die("Orc");
		Relaunch();
		Assert.Equal(2, Progress.save.level);
		Assert.True(Progress.unlocksInfo[0].isUnlocked());
		Assert.Equal(1, Metric("Runs started").summary);
		Assert.Equal(1, Metric("Killed by :Orc").summary);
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
	public void StatisticsFoldEachRunIntoAverageMaxAndTotals()
	{
		Stats.Reset();
		Stats.UpdateMetric("Runs started", 1, 1);
		Stats.SetMetric("Run time", 10, 0);
		Stats.Save(false);
		Stats.Reset();
		Stats.UpdateMetric("Runs started", 1, 1);
		Stats.SetMetric("Run time", 30, 0);
		Stats.UpdateMetric("Potions drank", 2, 0);
		Stats.UpdateMetric("Potions drank", 2, 0);
		Stats.Save(false);
		Relaunch();
		Assert.Equal(30, Stats.GetMetricValue("Run time"));
		Assert.Equal(20, Metric("Run time").GetAverage());
		Assert.Equal(30, Metric("Run time").max);
		Assert.Equal(2, Metric("Potions drank").GetAverage());
		Assert.Equal(2, Metric("Runs started").summary);
		Stats.Save(true);
		Relaunch();
		Assert.Empty(Stats.metrics);
	}

	[Fact]
	public void ExperienceRaisesLevelsAndReachesUnlocks()
	{
		Progress.AddExp(299);
		Assert.Equal(1, Progress.save.level);
		Assert.Equal(1, Progress.GetExpTillNextLevel());
		Assert.Equal("", Progress.GetUnlocksThisStage());
		Progress.AddExp(1);
		Assert.Equal(2, Progress.save.level);
		Assert.Equal("Squire", Progress.GetUnlocksThisStage());
		Assert.Equal("", Progress.GetUnlocksThisStage());
		Progress.AddExp(1400);
		Assert.Equal(4, Progress.save.level);
		Assert.Equal(100, Progress.save.exp);
		Assert.Equal("Iron Helm, Trapwise", Progress.GetUnlocksThisStage());
		Assert.Equal(new[] { 0, 1, 2 }, Progress.GetUnlocksThisRun());
		Assert.True(Progress.unlocksInfo[2].isUnlocked());
		Assert.False(Progress.unlocksInfo[3].isUnlocked());
		Assert.Equal(1100, Progress.GetExpTillNextLevel());
		Progress.Save(true);
		Relaunch();
		Assert.Equal(1, Progress.save.level);
		Assert.Equal(300, Progress.GetExpTillNextLevel());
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
		Advice.ShowAdvice("SecondLevel");
		Do("wait 0.1");
		Assert.False(Logged("Tip:"));
	}
}
