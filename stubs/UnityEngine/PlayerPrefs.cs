// Stand-in for UnityEngine.PlayerPrefs: the game's saved preferences, kept for the run.
using System.Collections.Generic;

namespace UnityEngine
{
	public static partial class PlayerPrefs
	{
		static Dictionary<string, object> _prefs = new Dictionary<string, object>();

		public static void SetInt(string key, int value) { _prefs[key] = value; }
	}
}
