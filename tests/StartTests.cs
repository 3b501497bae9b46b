using UnityEngine;
using Xunit;

public class StartTests : TestGame
{
	[Fact]
	public void OpensOnTheMainMenu()
	{
		Assert.True(Shown("StartMenuPanel"));
		Assert.False(GameObject.Find("HUDCanvas"));
		Assert.Equal("StartGameButton", UnityEngine.Object.FindObjectOfType<UnityEngine.EventSystems.EventSystem>().currentSelectedGameObject.name);
		Assert.Equal("music_menu", Singleton<AmbientMusicPlayer>.Instance.GetComponent<AudioSource>().clip.name);
	}
}
