// Part of the plain stand-in for the Unity engine, not Unity itself.

namespace UnityEngine
{
	public static class Random
	{
		static System.Random rng = new System.Random();

		public static void InitState(int seed)
		{
			rng = new System.Random(seed);
		}

		// max excluded; min when the range is empty.
		public static int Range(int min, int max)
		{
			if (max <= min)
				return min;
			return rng.Next(min, max);
		}

		// Both ends included.
		public static float Range(float min, float max)
		{
			return min + (max - min) * value;
		}

		// 0 to 1, both included.
		public static float value
		{
			get { return (float)(rng.Next() / (double)(int.MaxValue - 1)); }
		}

		public static Quaternion rotation
		{
			get
			{
				double u1 = rng.NextDouble(), u2 = rng.NextDouble(), u3 = rng.NextDouble();
				double a = System.Math.Sqrt(1 - u1), b = System.Math.Sqrt(u1);
				double t2 = 2 * System.Math.PI * u2, t3 = 2 * System.Math.PI * u3;
				return new Quaternion((float)(a * System.Math.Sin(t2)), (float)(a * System.Math.Cos(t2)),
					(float)(b * System.Math.Sin(t3)), (float)(b * System.Math.Cos(t3)));
			}
		}

		public static Vector2 insideUnitCircle
		{
			get
			{
				double r = System.Math.Sqrt(rng.NextDouble());
				double t = 2 * System.Math.PI * rng.NextDouble();
				return new Vector2((float)(r * System.Math.Cos(t)), (float)(r * System.Math.Sin(t)));
			}
		}
	}
}
