// Stand-in for UnityEngine.RuntimePlatform (Unity's numbers for the platforms the code names) and Application.platform (this machine's player).
using System;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		OSXPlayer = 1,
		WindowsPlayer = 2,
		IPhonePlayer = 8,
		Android = 11,
		LinuxPlayer = 13
	}

	public static partial class Application
	{
		public static RuntimePlatform platform {
			get { return OperatingSystem.IsWindows() ? RuntimePlatform.WindowsPlayer : OperatingSystem.IsMacOS() ? RuntimePlatform.OSXPlayer : RuntimePlatform.LinuxPlayer; }
		}
	}
}
