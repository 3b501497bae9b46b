// Part of the plain stand-in for the Unity engine, not Unity itself.
using System.Collections.Generic;

namespace UnityEngine
{
	// Records what it is told; no animation runs.
	public class Animator : Behaviour
	{
		// Stand-in only: the last state played (null at first) and how many times Play was called.
		public string currentState;
		public int playCount;
		public float playedTime;

		[System.NonSerialized] Dictionary<string, bool> bools = new Dictionary<string, bool>();
		[System.NonSerialized] Dictionary<string, float> floats = new Dictionary<string, float>();
		[System.NonSerialized] Dictionary<string, int> ints = new Dictionary<string, int>();

		public void Play(string stateName)
		{
			Play(stateName, -1);
		}

		public void Play(string stateName, int layer)
		{
			currentState = stateName;
			playCount++;
			playedTime = Time.time;
		}

		public void SetBool(string name, bool value)
		{
			bools[name] = value;
		}

		public bool GetBool(string name)
		{
			bool value;
			return bools.TryGetValue(name, out value) && value;
		}

		// A trigger stays set, as no state machine consumes it.
		public void SetTrigger(string name)
		{
			bools[name] = true;
		}

		public void SetFloat(string name, float value)
		{
			floats[name] = value;
		}

		public void SetInteger(string name, int value)
		{
			ints[name] = value;
		}
	}
}
