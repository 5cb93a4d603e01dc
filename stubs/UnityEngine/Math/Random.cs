// Stand-in for Unity's Random (seedable with InitState; fixed seed 0 until then).
namespace UnityEngine
{
	public static class Random
	{
		static System.Random rng = new System.Random(0);

		public static void InitState(int seed) { rng = new System.Random(seed); }

		public static int Range(int min, int max) { return min + (int)(rng.NextDouble() * (max - min)); }

		public static float Range(float min, float max) { return min + (max - min) * (float)rng.NextDouble(); }
	}
}
