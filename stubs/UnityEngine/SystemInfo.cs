// Stand-in for UnityEngine.SystemInfo: the device's model and operating system, from .NET.
using System;
using System.Runtime.InteropServices;

namespace UnityEngine
{
	public static partial class SystemInfo
	{
		public static string deviceModel { get { return Environment.MachineName; } }
		public static string operatingSystem { get { return RuntimeInformation.OSDescription; } }
	}
}
