// Unity の Random の代役.
namespace UnityEngine
{
	public static class Random
	{
		static readonly System.Random rng = new System.Random();

		public static float value => (float)rng.NextDouble();
		public static float Range(float min, float max) => min + (max - min) * value;
		// int 版は max を含まない (min >= max なら min)
		public static int Range(int min, int max) => min < max ? rng.Next(min, max) : min;
	}
}
