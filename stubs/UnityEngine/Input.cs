// Stand-in for UnityEngine.Input's touches, Touch, TouchPhase, EventType and TouchScreenKeyboard.
// The host plays the finger: Input.SetTouches gives the touches of the coming frames; the host types into TouchScreenKeyboard.current.
namespace UnityEngine
{
	public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }

	public enum EventType { MouseDown = 0, MouseUp = 1, MouseMove = 2, MouseDrag = 3, Repaint = 7, Layout = 8, Ignore = 11, Used = 12 }

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 deltaPosition { get; set; }
		public float deltaTime { get; set; }
		public int tapCount { get; set; }
		public TouchPhase phase { get; set; }
	}

	public static partial class Input
	{
		static Touch[] _touches = new Touch[0];

		public static int touchCount { get { return _touches.Length; } }
		public static Touch[] touches { get { return (Touch[])_touches.Clone(); } }
		public static Touch GetTouch(int index) { return _touches[index]; }

		/// <summary>Host side: the touches Input reports from now on (none: no finger on the screen).</summary>
		public static void SetTouches(params Touch[] touches) { _touches = (Touch[])touches.Clone(); }
	}

	public class TouchScreenKeyboard
	{
		/// <summary>Host side: the keyboard last opened, to type into.</summary>
		public static TouchScreenKeyboard current { get; private set; }

		public static TouchScreenKeyboard Open(string text)
		{
			current = new TouchScreenKeyboard { text = text, active = true };
			return current;
		}

		public string text { get; set; }
		public bool active { get; set; }
	}
}
