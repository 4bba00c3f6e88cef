/*
 * Show opens the popup with the evolving text and BtnOk hidden, and drops any earlier callback.
 * ReceiveHolyEvolveData then switches to the result text, reveals BtnOk and stores the callback
 * that OnClick calls with LEFT. Clicks are ignored while the popup is hidden or before a result
 * has arrived, and OnClick itself does not hide the popup.
 */
using UnityEngine;
using System;

/// <summary>
/// 성좌 진화 연출창: 진화 중 글, 결과가 오면 진화한 우파루와 확인 버튼(BtnOk)
/// </summary>
public class UIHolyEvolutionPopup : UIBasePopup
{
	public static UIHolyEvolutionPopup instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = Create<UIHolyEvolutionPopup>("UI/UIHolyEvolutionPopup");
			}
			return _instance;
		}
	}

	public void Show(ushort serialNo)
	{
		base.Show();
		_onClickAction = null;
		SetText("HolyEvolution_Evolving", serialNo);
		PatchBlock.Control button = _block.FindPiece<PatchBlock.Control>("BtnOk");
		button._frame._hidden = true;
		_block.InvalidateFrame(button._frame);
	}

	public void ReceiveHolyEvolveData(ushort serialNo, Action<CommonPopup.CLICK_BUTTON> onClickAction)
	{
		_onClickAction = onClickAction;
		SetText("HolyEvolution_Result", serialNo);
		PatchBlock.Control button = _block.FindPiece<PatchBlock.Control>("BtnOk");
		button._frame._hidden = false;
		_block.InvalidateFrame(button._frame);
	}

	private void SetText(string key, ushort serialNo)
	{
		PatchBlock.Text text = _block.FindPiece<PatchBlock.Text>("Text");
		// Formats the string StringForKey returns for key with the name from MasterData.wooparoos;
		// a serialNo missing from that table throws KeyNotFoundException.
		text.text = string.Format(PatchBehaviour._worker.StringForKey(key), MasterData.data.wooparoos[serialNo].name);
		_block.InvalidateText(text);
	}

	public void Close()
	{
		Hide();
	}

	public void OnClick(PatchUI.EventArgs inputArg)
	{
		if (_state == STATE.HIDE || _onClickAction == null)
		{
			return;
		}
		_onClickAction(CommonPopup.CLICK_BUTTON.LEFT);
	}

	protected override void OnDestroy()
	{
		_instance = null;
		base.OnDestroy();
	}

	public PatchBlock _block;
	private Action<CommonPopup.CLICK_BUTTON> _onClickAction;

	private static UIHolyEvolutionPopup _instance;
}
