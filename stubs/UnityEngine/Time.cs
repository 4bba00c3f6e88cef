// Stand-in for UnityEngine.Time: advanced by the host once a frame (PlayerLoop.Frame).
namespace UnityEngine
{
	public static partial class Time
	{
		public static float time { get; private set; }
		public static float deltaTime { get; private set; }
		public static int frameCount { get; private set; }

		internal static void Advance(float delta)
		{
			deltaTime = delta;
			time += delta;
			++frameCount;
		}
	}
}
