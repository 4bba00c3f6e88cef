// Stand-in for UnityEngine.Input's keys: the host presses keys with Input.SetKeysDown (down in the frames until it sets none again);
// Android's back button arrives as KeyCode.Escape.
using System;

namespace UnityEngine
{
	public enum KeyCode { None = 0, Escape = 27 }

	public static partial class Input
	{
		static KeyCode[] _keysDown = new KeyCode[0];

		public static bool GetKeyDown(KeyCode key) { return Array.IndexOf(_keysDown, key) >= 0; }

		/// <summary>Host side: the keys that went down this frame (none: no key).</summary>
		public static void SetKeysDown(params KeyCode[] keys) { _keysDown = (KeyCode[])keys.Clone(); }
	}
}
