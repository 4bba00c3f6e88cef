// Stand-in for UnityEngine.Mathf: the members the code calls, handing on to System.Math.
using System;

namespace UnityEngine
{
	public static partial class Mathf
	{
		public static int Min(int a, int b) { return Math.Min(a, b); }
		public static int Max(int a, int b) { return Math.Max(a, b); }
	}
}
