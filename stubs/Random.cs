// A plain stand-in for the Unity engine's Random, written for this project.

namespace UnityEngine
{
	/// <summary>Engine random numbers; setting seed restarts a repeatable sequence.</summary>
	public static class Random
	{
		private static int s_seed;
		private static System.Random s_random = new System.Random(0);

		public static int seed
		{
			get { return s_seed; }
			set
			{
				s_seed = value;
				s_random = new System.Random(value);
			}
		}

		/// <summary>min (included) to max (excluded); min when the range is empty.</summary>
		public static int Range(int min, int max)
		{
			if (min == max)
				return min;
			if (min > max)
				return max + 1 + s_random.Next(min - max);
			return min + s_random.Next(max - min);
		}

		/// <summary>min to max, both included.</summary>
		public static float Range(float min, float max)
		{
			return min + (max - min) * (float)(s_random.Next(0x1000001) / (double)0x1000000);
		}
	}
}
