// Part of the plain stand-in for the Unity engine, not Unity itself.

namespace UnityEngine
{
	// Records the state it was told to play; no animation runs and parameters are not kept.
	public class Animator : Behaviour
	{
		// Stand-in only: the last state played (null at first) and when it was played.
		public string currentState;
		public float playedTime;

		public void Play(string stateName)
		{
			currentState = stateName;
			playedTime = Time.time;
		}

		public void SetBool(string name, bool value)
		{
		}

		public void SetTrigger(string name)
		{
		}
	}
}
