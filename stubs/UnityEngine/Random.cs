// Stand-in for UnityEngine.Random: Range over System.Random (max excluded); InitState seeds it.
namespace UnityEngine
{
	public static partial class Random
	{
		static System.Random _random = new System.Random();

		public static void InitState(int seed) { _random = new System.Random(seed); }

		public static int Range(int min, int max) { return max <= min ? min : _random.Next(min, max); }
	}
}
