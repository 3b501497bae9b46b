// Part of the plain stand-in for the Unity engine, not Unity itself.

namespace UnityEngine
{
	// Only a name: nothing is drawn.
	public class Sprite : Object
	{
		// Unity has no public constructor; the start program makes its sprites with this one.
		public Sprite(string name)
		{
			this.name = name;
		}
	}

	public class SpriteRenderer : Behaviour
	{
		public Sprite sprite;
		public Color color = Color.white;
		public string sortingLayerName = "Default";
	}
}
