// Stand-in for the Unity engine (not Unity itself): scene loading, quitting and links.
namespace UnityEngine
{
	public static class Application
	{
		public static int loadedLevel
		{
			get { return Engine.loadedScene; }
		}

		// Loads at the end of the frame the scene the start registered under this index.
		public static void LoadLevel(int index)
		{
			Engine.RequestLoad(index);
		}

		public static void Quit()
		{
			Engine.Log("Application.Quit");
			Engine.QuitRequested = true;
		}

		public static void OpenURL(string url)
		{
			Engine.Log("Application.OpenURL " + url);
			Engine.OpenedUrls.Add(url);
		}
	}

	public static class Cursor
	{
		public static bool visible = true;
	}
}
