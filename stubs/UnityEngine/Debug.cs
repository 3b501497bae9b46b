// Stand-in for the Unity engine (not Unity itself): the console, one line per message.
namespace UnityEngine
{
	public static class Debug
	{
		public static void Log(object message)
		{
			Engine.Log(message == null ? "Null" : message.ToString());
		}
	}
}
