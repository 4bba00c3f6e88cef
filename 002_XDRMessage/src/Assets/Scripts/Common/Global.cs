using UnityEngine;

/// <summary>
/// 여러 창이 쓰는 것들
/// </summary>
public static class Global
{
	/// <summary>
	/// 오류 번호를 공용 팝업으로 알린다.
	/// </summary>
	public static void ShowNetworkErrorPopup(uint error, bool bQuit)
	{
		ShowErrorPopup(string.Format(PatchBehaviour._worker.StringForKey("Error_Network"), error));
	}

	/// <summary>
	/// 다시 해 보라는 오류를 공용 팝업으로 알린다.
	/// </summary>
	public static void ShowReloadErrorPopup(string key)
	{
		ShowErrorPopup(PatchBehaviour._worker.StringForKey(key));
	}

	private static void ShowErrorPopup(string text)
	{
		PopupWindow popup = new PopupWindow();
		popup._buttonType = CommonPopup.BUTTON_TYPE.ONE;
		popup._text = text;
		CommonPopup.instance.Show(popup);
	}

	/// <summary>
	/// 글의 폭 (글자 진행 폭의 합)
	/// </summary>
	public static float GetTextWidth(PatchBlock.Text text, PatchBlock block)
	{
		PatchFont font = PatchBehaviour._worker.LoadFont(text._font);
		float width = 0f;
		foreach (char c in text.text)
		{
			width += font.MapChar(c)._horizontalAdvance + text._letterSpace;
		}
		return width;
	}

	/// <summary>
	/// 글이 maxWidth 를 넘으면 줄여서 맞춘다. bEnlarge 면 좁은 글은 늘려서 맞춘다.
	/// </summary>
	public static void SetSizeToFit(PatchBlock.Text text, PatchBlock block, float maxWidth, bool bEnlarge)
	{
		float width = GetTextWidth(text, block);
		float scale = (width > maxWidth || (bEnlarge && width > 0f)) ? maxWidth / width : 1f;
		text._frame._scale = new Vector3(scale, scale, 1f);
		block.InvalidateFrame(text._frame);
	}

	public static int GetDisplayWooparooLevel(GameData.Wooparoo wooparoo)
	{
		return wooparoo._level;
	}
}
