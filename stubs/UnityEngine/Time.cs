// Stand-in for the Unity engine (not Unity itself): game time, advanced one fixed step per frame.
namespace UnityEngine
{
	public static class Time
	{
		internal static double scaledTime;
		internal static int frames;

		public static float fixedDeltaTime = 0.02f;
		public static float timeScale = 1;

		public static float time
		{
			get { return (float)scaledTime; }
		}

		public static float deltaTime
		{
			get { return fixedDeltaTime * timeScale; }
		}

		public static int frameCount
		{
			get { return frames; }
		}

		// Time 0, frame 0, normal speed.
		internal static void Reset()
		{
			scaledTime = 0;
			frames = 0;
			timeScale = 1;
		}
	}
}
