// Stand-in for UnityEngine.GUI (immediate-mode buttons): nothing is drawn; the host clicks a button by its label (Click),
// and GUI.Button with that label returns true during the next frame's OnGUI.
namespace UnityEngine
{
	public static partial class GUI
	{
		static string _clicked;
		static int _clickFrame;

		/// <summary>Host side: clicks the button with this label in the next frame.</summary>
		public static void Click(string label)
		{
			_clicked = label;
			_clickFrame = Time.frameCount + 1;
		}

		public static bool Button(Rect position, string text)
		{
			return text == _clicked && Time.frameCount == _clickFrame;
		}
	}
}
