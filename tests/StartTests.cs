/*
 * Tests the start menu by driving the scene the way a player would, using TestGame's commands with
 * a fresh save folder per test. They check what shows at launch, the exit splash fade and its
 * store button, exiting from pause, the log line from the level editor button, and the volume
 * slider.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class StartTests : TestGame
{
	[Fact]
	public void OpensOnTheMainMenu()
	{
		Assert.True(Shown("StartMenuPanel"));
		Assert.False(GameObject.Find("HUDCanvas"));
		Assert.Equal("StartGameButton", Selected);
		Assert.Equal("music_menu", Music.clip.name);
	}

	[Fact]
	public void ExitSplashFadesInAndItsButtonsQuit()
	{
		Do("click ExitButton");
		Image splash = GameObject.Find("SplashImage").GetComponent<Image>();
		Assert.True(splash.color.a < 1);
		Assert.True(Game.forceControlDisabling);
		// Right after the click the splash is still partly transparent; 1.1 seconds of waiting
		// lets it reach full alpha.
		Do("wait 1.1");
		Assert.Equal(1f, splash.color.a);
		Assert.False(Shown("StartMenuPanel"));
		Do("click StoreButton");
		Assert.Contains("store.steampowered.com", Engine.OpenedUrls[0]);
		Assert.True(Engine.QuitRequested);
		// Relaunching keeps the same save folder, so the second exit splash starts from whatever
		// the first launch saved.
		Relaunch();
		Do("click ExitButton");
		Assert.False(Host.Execute("click QuitButton"));
	}

	[Fact]
	public void ExitFromPauseRunsTimeAndHidesTheHud()
	{
		StartRun();
		Do("press Escape", "click ExitButton");
		Assert.Equal(1, Time.timeScale);
		Assert.True(Shown("ExitSplashPanel"));
		Assert.False(Shown("HUDCanvas"));
		Assert.True(Game.isControlDisabled());
	}

	[Fact]
	public void LevelEditorSaysItsSceneIsMissing()
	{
		Log.Clear();
		Do("click LevelEditorButton");
		// Assert.Single fails unless the click logged exactly one line after the clear.
		Assert.Equal("Level '2' (-1) couldn't be loaded because it has not been added to the build settings.", Assert.Single(Log));
		Assert.True(Shown("StartMenuPanel"));
	}

	[Fact]
	public void VolumeSliderSetsItsSourceVolume()
	{
		Do("slide VolumeSlider 0.4");
		Assert.Equal(0.4f, GameObject.Find("VolumeSlider").GetComponent<AudioSource>().volume);
	}
}
