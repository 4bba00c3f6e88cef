using System;

/// <summary>
/// CommonPopup 에 띄울 내용
/// </summary>
public class PopupWindow
{
	public CommonPopup.BUTTON_TYPE _buttonType = CommonPopup.BUTTON_TYPE.ONE;
	public Action<CommonPopup.CLICK_BUTTON> _onClickAction;
	public string _text;
}
