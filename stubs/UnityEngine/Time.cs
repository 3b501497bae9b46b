// Stand-in for the Unity engine (not Unity itself): game time, advanced one fixed step per frame.
namespace UnityEngine
{
	public static class Time
	{
		internal static double scaledTime;
		internal static double unscaled;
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

		public static float unscaledTime
		{
			get { return (float)unscaled; }
		}

		public static float unscaledDeltaTime
		{
			get { return fixedDeltaTime; }
		}

		public static int frameCount
		{
			get { return frames; }
		}
	}
}
