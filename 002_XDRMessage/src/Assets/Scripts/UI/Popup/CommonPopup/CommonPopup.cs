/*
 * Created lazily from the UI/CommonPopup prefab, it shows a PopupWindow's text with either BtnOk
 * alone or BtnLeft and BtnRight, then reports the pressed button to the window's callback.
 * Destroying it clears the cached instance, so the next access builds a fresh one.
 */
using UnityEngine;

/// <summary>
/// 글과 버튼 하나(BtnOk) 또는 둘(BtnLeft, BtnRight)의 공용 팝업
/// </summary>
public class CommonPopup : UIBasePopup
{
	public enum BUTTON_TYPE
	{
		ONE,
		TWO,
	}

	public enum CLICK_BUTTON
	{
		LEFT,
		RIGHT,
	}

	public static CommonPopup instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = Create<CommonPopup>("UI/CommonPopup");
			}
			return _instance;
		}
	}

	public void Show(PopupWindow popup)
	{
		base.Show();
		_popup = popup;

		PatchBlock.Text text = _block.FindPiece<PatchBlock.Text>("Text");
		text.text = popup._text;
		_block.InvalidateText(text);

		bool two = popup._buttonType == BUTTON_TYPE.TWO;
		ShowButton("BtnOk", !two);
		ShowButton("BtnLeft", two);
		ShowButton("BtnRight", two);
	}

	private void ShowButton(string name, bool show)
	{
		PatchBlock.Control button = _block.FindPiece<PatchBlock.Control>(name);
		button._frame._hidden = !show;
		_block.InvalidateFrame(button._frame);
	}

	public void OnClick(PatchUI.EventArgs inputArg)
	{
		if (_state == STATE.HIDE)
		{
			return;
		}

		PatchUI.ControlArgs arg = inputArg as PatchUI.ControlArgs;
		// Any button but BtnRight, BtnOk included, counts as LEFT.
		CLICK_BUTTON clicked = (arg.name == "BtnRight") ? CLICK_BUTTON.RIGHT : CLICK_BUTTON.LEFT;
		// Hides before the callback, so a callback that shows the popup again with a new window
		// leaves it shown.
		Hide();
		if (_popup._onClickAction != null)
		{
			_popup._onClickAction(clicked);
		}
	}

	protected override void OnDestroy()
	{
		_instance = null;
		base.OnDestroy();
	}

	public PatchBlock _block;
	private PopupWindow _popup;

	private static CommonPopup _instance;
}
