// Stand-in for Unity's Random (plain C#, written for this project): seeded System.Random, so runs repeat.
using System;

namespace UnityEngine
{
	public static class Random
	{
		static System.Random s_Rng = new System.Random(0);

		// Restarts the sequence (the host seeds 0 on reset)
		internal static void Seed(int seed)
		{
			s_Rng = new System.Random(seed);
		}

		// 0..1, both inclusive
		public static float value
		{
			get { return s_Rng.Next(0, 0x1000001) / (float)0x1000000; }
		}

		// min..max, both inclusive
		public static float Range(float min, float max)
		{
			return min + (max - min) * value;
		}

		// min inclusive, max exclusive; min when they are equal
		public static int Range(int min, int max)
		{
			if (min < max)
			{
				return (int)s_Rng.NextInt64(min, max);
			}
			if (min > max)
			{
				return (int)(min - s_Rng.NextInt64(0, (long)min - max));
			}
			return min;
		}

		public static Vector3 insideUnitSphere
		{
			get
			{
				while (true)
				{
					Vector3 p = new Vector3(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f));
					if (p.sqrMagnitude <= 1f)
					{
						return p;
					}
				}
			}
		}

		public static Vector2 insideUnitCircle
		{
			get
			{
				while (true)
				{
					Vector2 p = new Vector2(Range(-1f, 1f), Range(-1f, 1f));
					if (p.sqrMagnitude <= 1f)
					{
						return p;
					}
				}
			}
		}

		// Uniformly distributed rotation
		public static Quaternion rotationUniform
		{
			get
			{
				double u1 = value;
				double u2 = value * 2.0 * Math.PI;
				double u3 = value * 2.0 * Math.PI;
				double a = Math.Sqrt(1.0 - u1);
				double b = Math.Sqrt(u1);
				return Quaternion.Normalized(new Quaternion((float)(a * Math.Sin(u2)), (float)(a * Math.Cos(u2)), (float)(b * Math.Sin(u3)), (float)(b * Math.Cos(u3))));
			}
		}
	}
}
