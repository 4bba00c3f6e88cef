// Stand-in for UnityEngine.Time.realtimeSinceStartup: the wall clock since the program started.
using System.Diagnostics;

namespace UnityEngine
{
	public static partial class Time
	{
		static readonly Stopwatch _clock = Stopwatch.StartNew();

		public static float realtimeSinceStartup { get { return (float)_clock.Elapsed.TotalSeconds; } }
	}
}
