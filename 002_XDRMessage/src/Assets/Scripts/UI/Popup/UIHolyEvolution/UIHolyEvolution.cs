/*
 * A popup where the player picks an eligible wooparoo, sees a grid quiz of attribute stones that
 * its holy evolution needs, and sends the evolution request. Show caches UI pieces, hides the main
 * block and asks the server for the player's stone counts. The reply handler fills the counts,
 * builds the sorted candidate list, and draws the model and quiz for the current selection.
 * Selecting a table cell repeats the model and quiz steps. FillQuiz records in _settingMagicStones
 * the stones each cell would use, and enables the evolve button only when every cell can be
 * covered. StartHolyEvolution deducts those stones locally, sends the request and starts a
 * ten-second timeout, and the reply handler passes the next-evolution serial to the result popup.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Singleton popup. _instance is set in Awake and cleared in OnDestroy, so the lazy getter and the
/// live object always point at the same component.
/// </summary>
public class UIHolyEvolution : UIBasePopup
{
	/// <summary>
	/// Local codes shown through the network error popup when master data has no quiz for the
	/// wooparoo, or the quiz size matches neither grid.
	/// </summary>
	private const int ERROR_NO_QUIZ = 101000;
	private const int ERROR_NO_MATCH_QUIZ_COUNT  = 102000;
	private const int HOLY_EVOLUTION_LIMIT_LEVEL = 14;
	private const byte CAN_HOLY_EVOLVE = 1;						// 성좌 진화 가능
	/// <summary>
	/// Stone id used in place of any missing stone. Its count appears in the last of the ten count
	/// frames, because frame i shows id i + 1.
	/// </summary>
	private const ushort JOKER_STONE_ID = 10;
	/// <summary>
	/// Cell counts of the 3x3 and 4x4 grids. A quiz's attribute count in master data must equal one
	/// of these, or RefreshQuiz reports ERROR_NO_MATCH_QUIZ_COUNT.
	/// </summary>
	private const int QUIZ_COUNT_3 = 3 * 3;
	private const int QUIZ_COUNT_4 = 4 * 4;
	
	/// <summary>
	/// Lazily instantiates the prefab from Resources. The new object's Awake also assigns
	/// _instance.
	/// </summary>
	public static UIHolyEvolution instance
	{
		get
		{
			if (_instance == null)
			{
				GameObject obj = Instantiate(Resources.Load("UI/UIHolyEvolution")) as GameObject;
				_instance = obj.GetComponent<UIHolyEvolution>();
			}

			return _instance;
		}
	}
		
	/// <summary>
	/// Runs on every enable and registers the digits '0' to '9' in the font, mapped to ten
	/// consecutive atlas maps starting at atlas_index.
	/// </summary>
	private void OnEnable()
	{
		// 폰트 출력에 필요한에 숫자 텍스쳐를 로딩해둔다.
		PatchFont font = PatchBehaviour._worker.LoadFont(13);
		PatchWorker.Atlas atlas = PatchBehaviour._worker.LoadAtlas(2);
		int texture = font.AddTexture(atlas, 0);
		const int atlas_index = 26;
		font.AddChar('0', texture, atlas._maps[atlas_index + 0]);
		font.AddChar('1', texture, atlas._maps[atlas_index + 1]);
		font.AddChar('2', texture, atlas._maps[atlas_index + 2]);
		font.AddChar('3', texture, atlas._maps[atlas_index + 3]);
		font.AddChar('4', texture, atlas._maps[atlas_index + 4]);
		font.AddChar('5', texture, atlas._maps[atlas_index + 5]);
		font.AddChar('6', texture, atlas._maps[atlas_index + 6]);
		font.AddChar('7', texture, atlas._maps[atlas_index + 7]);
		font.AddChar('8', texture, atlas._maps[atlas_index + 8]);
		font.AddChar('9', texture, atlas._maps[atlas_index + 9]);
	}

	/// <summary>
	/// Needs a MapMountain object at the scene root with a MapBase component, because its camera is
	/// read without a null check on the found object.
	/// </summary>
	protected override void Awake()
	{
		_instance = this;
		_tableView = GetComponentInChildren<PatchTableView>();
		_waitingImage = GetComponent<UIWaitingImage>();
		_mapCamera = GameObject.Find("/MapMountain").GetComponent<MapBase>()._mapCamera;
		
		// 카메라가 3개이상 나오면 NGUI 리소스 문제로 입력이 불가능
		if (_mapCamera != null)
		{
			StartCoroutine(DelayedCameraOff());
		}
	}
	
	/// <summary>
	/// Waits about one frame at 60 fps before turning the map camera off. Close turns it back on.
	/// </summary>
	private IEnumerator DelayedCameraOff()
	{
		yield return new WaitForSeconds(1.0f / 60.0f);

		// 껐다 켰다 해주는 이유는 카메라 순서가 바뀌는 문제 때문
		_mapCamera.enabled = false;
	}

	/// <summary>
	/// Removes both reply handlers and the timeout callback, so a reply or tick that arrives after
	/// destruction does not reach this object.
	/// </summary>
	protected override void OnDestroy()
	{
		_mapCamera = null;
		_instance = null;
		NetworkDispatcher.RemoveMessageHandler(163673802, OnWOOPAROOMT_RES_STAR2_EVOLVE);
		NetworkDispatcher.RemoveMessageHandler(134200250, OnWOOPAROOMT_RES_STAR2_LIST_MAGIC_ELEMENT);
		Timer.instance.onUpdate -= OnTimerUpdate;
		base.OnDestroy();
	}
	
	/// <summary>
	/// Called on every Show, so each list is cleared first. Image frame i of a grid is the piece
	/// "Group{i}_Image", which keeps frame order equal to shuffled quiz order in FillQuiz.
	/// </summary>
	private void FindPieces()
	{
		_myMagicStoneCountFrame.Clear();
		for (int i = 0; i < 10; i++)
		{
			string buttonPieceName = string.Format("BtnAttribute{0}_Count", i);
			PatchBlock.Text frame = _blockMainUI.FindPiece<PatchBlock.Text>(buttonPieceName);
			_myMagicStoneCountFrame.Add(frame);
		}
		
		_stone3ImageFrames.Clear();
		for (int i = 0; i < QUIZ_COUNT_3; i++) 
		{
			string imagePieceName = string.Format("Group{0}_Image", i);
			PatchBlock.Sprite imageFrame = _blockStone3.FindPiece<PatchBlock.Sprite>(imagePieceName);
			_stone3ImageFrames.Add(imageFrame);
		}
		
		_stone4ImageFrames.Clear();
		for (int i = 0; i < QUIZ_COUNT_4; i++) 
		{
			string imagePieceName = string.Format("Group{0}_Image", i);
			PatchBlock.Sprite imageFrame = _blockStone4.FindPiece<PatchBlock.Sprite>(imagePieceName);
			_stone4ImageFrames.Add(imageFrame);
		}
		
		_frameSlot = _blockMainUI.FindPiece<PatchBlock.Control>("Group_Slot1");
		_wooparooLevel = _blockMainUI.FindPiece<PatchBlock.Text>("Group_Slot1_LevelText");
		_wooparooLevelBG = _blockMainUI.FindPiece<PatchBlock.Sprite>("Group_Slot1_LevelBG");
		_wooparooName = _blockMainUI.FindPiece<PatchBlock.Text>("Group_Slot1_WooparooName");
		_btnHolyEvolution = _blockMainUI.FindPiece<PatchBlock.Control>("BtnHolyEvolution");
	}

	/// <summary>
	/// The main block stays hidden until the stone-list reply arrives. The selection stored here is
	/// what that reply handler uses to draw the model and quiz.
	/// </summary>
	public void Show(GameData.Wooparoo selectWooparooGameData = null)
	{
		base.Show();
		FindPieces();
		_blockMainUI.gameObject.SetActive(false);
		RequestMagicStoneInfo();
		_selectWooparooGameData = selectWooparooGameData;
	}
	
	private void RequestMagicStoneInfo() 
	{
		_waitingImage.ShowWaitingImage();	
		
		// The handler removes itself on the first reply, so each Show waits for one response.
		NetworkDispatcher.AddMessageHandler(typeof(WOOPAROOMT_RES_STAR2_LIST_MAGIC_ELEMENT), OnWOOPAROOMT_RES_STAR2_LIST_MAGIC_ELEMENT, true);
		
		WOOPAROOMT_REQ_STAR2_LIST_MAGIC_ELEMENT req = new WOOPAROOMT_REQ_STAR2_LIST_MAGIC_ELEMENT();
		req.unRequestTime = Timer.GetCurTime();
		ActionManager.instance.SendAccumulatedAction(req);
	}
	
	private void OnWOOPAROOMT_RES_STAR2_LIST_MAGIC_ELEMENT(XDR.IMessage msg)
	{
		NetworkDispatcher.RemoveMessageHandler(134200250, OnWOOPAROOMT_RES_STAR2_LIST_MAGIC_ELEMENT);
		
		WOOPAROOMT_RES_STAR2_LIST_MAGIC_ELEMENT res = msg as WOOPAROOMT_RES_STAR2_LIST_MAGIC_ELEMENT;
		
		// On a server error the main block remains hidden and nothing below runs.
		if (res.unError != 0)
		{
			Global.ShowNetworkErrorPopup(res.unError, false);
			return;
		}
		
		// Keys are stone ids and values are owned counts. ReduceMagicStone later decrements this
		// same dictionary.
		_magicStones = res.counts;
		RefreshMagicStoneInfo();
		
		_waitingImage.HideWaitingImage();
		_blockMainUI.gameObject.SetActive(true);
		// The list is rebuilt before the model and quiz are drawn, so the table reflects the new
		// counts and selection.
		UpdateDataFilter();
		Show3DWooparoo();
		RefreshQuiz();
	}
	
	/// <summary>
	/// Destroys any previous model first, so only one exists at a time. It then centres the level
	/// badge and name as one group. For example, nameWidth 100 and levelWidth 30 give offsetX 67:
	/// the badge sits at -67, the level text at -52 and the name at -35.
	/// </summary>
	private void Show3DWooparoo()
	{	
		if (_selectWooparooGameData == null)
		{
			return;
		}
		if (_3DObjectShader == null)
		{
			return;
		}
		
		if (_wooparooModel != null)
		{
			Destroy(_wooparooModel);
			_wooparooModel = null;
		}
		
		Vector3 offset = new Vector3(0f, -78f, -30f);
		_wooparooModel = UIStrengthen.Create3DWooparoo(_blockMainUI, _selectWooparooGameData, _3DObjectShader, offset);
		
		_frameSlot._state = PatchBlock.Frame.State.Normal;
		_blockMainUI.InvalidateControl(_frameSlot);
		_wooparooLevel.text = _selectWooparooGameData._level.ToString();
		_wooparooName.text = _selectWooparooGameData._name ?? string.Empty;
		float nameWidth = Global.GetTextWidth(_wooparooName, _blockMainUI) * _wooparooName._frame._scale.x;
		float levelWidth = _wooparooLevelBG._width;
		float offsetX = (nameWidth + levelWidth) / 2f + 2f;
		_wooparooLevelBG._frame._position.x = -offsetX;
		_wooparooLevel._frame._position.x = -offsetX + levelWidth / 2f;
		_wooparooName._frame._position.x = levelWidth + 2f - offsetX;
		_blockMainUI.InvalidateText(_wooparooLevel);
	}

	/// <summary>
	/// With no selection both grids are hidden. Otherwise the quiz size picks which grid to show
	/// and fill, and the other is hidden.
	/// </summary>
	private void RefreshQuiz() 
	{
		// 초기 상태
		if (_selectWooparooGameData == null) 
		{
			_blockStone3.gameObject.SetActive(false);
			_blockStone4.gameObject.SetActive(false);
			return;
		}
	
		// 퀴즈 관련 정보 가져오기
		ushort wooSerial = _selectWooparooGameData._serialNo;
		if (MasterData.data.starEvolveQuiz.ContainsKey(wooSerial) == false) 
		{
			Global.ShowNetworkErrorPopup(ERROR_NO_QUIZ, false);
			return;
		}
		int attrCount = MasterData.data.starEvolveQuiz[wooSerial].attributes.Count;

		switch (attrCount) 
		{
		case QUIZ_COUNT_3:
			_blockStone3.gameObject.SetActive(true);
			_blockStone4.gameObject.SetActive(false);
			FillQuiz(_blockStone3, _stone3ImageFrames, wooSerial);
			break;
		case QUIZ_COUNT_4:
			_blockStone3.gameObject.SetActive(false);
			_blockStone4.gameObject.SetActive(true);
			FillQuiz(_blockStone4, _stone4ImageFrames, wooSerial);
			break;
		default:
			// 퀴즈 갯수 에러
			Global.ShowNetworkErrorPopup(ERROR_NO_MATCH_QUIZ_COUNT, false);
			return;
		}
	}

	/// <summary>
	/// 문제를 출력하고, 가진 개수만 만든다.
	/// </summary>
	/// <param name="block">형성석 블럭</param>
	/// <param name="frameList">형성석 다각형들</param>
	/// <param name="wooSerial">우파루 종류</param>
	private void FillQuiz(PatchBlock block, List<PatchBlock.Sprite> frameList, ushort wooSerial) 
	{
		// The button starts disabled and is re-enabled only at the end when every cell is covered,
		// so an early return leaves it disabled.
		_btnHolyEvolution._state = PatchBlock.Frame.State.Disabled;
		_blockMainUI.InvalidateControl(_btnHolyEvolution);

		// 퀴즈 가져오기
		if (MasterData.data.starEvolveQuiz.ContainsKey(wooSerial) == false) 
		{
			Global.ShowNetworkErrorPopup(ERROR_NO_QUIZ, false);
			return;
		}
		List<uint> origianlQuiz = MasterData.data.starEvolveQuiz[wooSerial].attributes;
		
		// 퀴즈 섞기
		List<uint> mixQuiz = origianlQuiz.GetRange(0, origianlQuiz.Count);
		for (int i = 0; i < mixQuiz.Count; i++) 
		{
			int rand1 = UnityEngine.Random.Range(0, mixQuiz.Count);
			int rand2 = UnityEngine.Random.Range(0, mixQuiz.Count);
			if (mixQuiz.Count > rand1 && mixQuiz.Count > rand2) 
			{
				uint temp = mixQuiz[rand1];
				mixQuiz[rand1] = mixQuiz[rand2];
				mixQuiz[rand2] = temp;
			}
		}

		// 문제를 맞추며 차감할 속성석의 수
		_settingMagicStones.Clear();
		
		// 계산을 위한 원본 보유 속성석 뭉치
		Dictionary<ushort, ushort> myMagicStone = new Dictionary<ushort, ushort>(_magicStones);

		// 출력
		bool isSolvableQuiz = true;
		// Stops at the shorter of the quiz and the frame list.
		for (int i = 0; i < mixQuiz.Count && i < frameList.Count; i++) 
		{
			PatchBlock.Sprite frame = frameList[i];
			ushort quizMagicStoneIndex = (ushort)mixQuiz[i];
			
			// 다각형 변경
			frame._map = quizMagicStoneIndex - 1;
			block.InvalidateSprite(frame);
			PatchBlock.Control frameControl = frame._frame._control as PatchBlock.Control;
			// A cell whose frame has no Control is drawn but neither consumes a stone nor affects
			// solvability.
			if (frameControl != null) 
			{
				// 우선 일반석으로 시도
				if (myMagicStone.ContainsKey(quizMagicStoneIndex) && myMagicStone[quizMagicStoneIndex] > 0) 
				{
					// 보유석 처리
					myMagicStone[quizMagicStoneIndex]--;
					
					// 버튼 배경 변경
					frameControl._state = PatchBlock.Frame.State.Normal;

					// 차감할 속성석 개수 기록
					if (_settingMagicStones.ContainsKey(quizMagicStoneIndex)) 
					{
						_settingMagicStones[quizMagicStoneIndex]++;
					}
					else 
					{
						_settingMagicStones[quizMagicStoneIndex] = 1;
					}
				}
				// 없을 경우 조커로 시도
				else if (myMagicStone.ContainsKey(JOKER_STONE_ID) && myMagicStone[JOKER_STONE_ID] > 0) 
				{
					// 보유석 처리
					myMagicStone[JOKER_STONE_ID]--;
					
					// 버튼 배경 변경
					frameControl._state = PatchBlock.Frame.State.Normal;
					
					// 모양 변경 (조커석)
					frame._map = 9;

					// 차감할 속성석 개수 기록
					if (_settingMagicStones.ContainsKey(JOKER_STONE_ID)) 
					{
						_settingMagicStones[JOKER_STONE_ID]++;
					}
					else 
					{
						_settingMagicStones[JOKER_STONE_ID] = 1;
					}
				}
				// 조커도 없다면! 풀 수 없는 문제!
				else
				{
					// 버튼 배경 변경
					frameControl._state = PatchBlock.Frame.State.Disabled;

					// 퀴즈를 풀 수 없음 표시
					isSolvableQuiz = false;
				}
				block.InvalidateControl(frameControl);
			}
		}

		// True only if no cell fell through to the disabled branch.
		if (isSolvableQuiz == true) 
		{
			_btnHolyEvolution._state = PatchBlock.Frame.State.Normal;
			_blockMainUI.InvalidateControl(_btnHolyEvolution);	
		}
	}

	/// <summary>
	/// Frame i - 1 shows the count for stone id i. An id missing from the dictionary shows "0".
	/// </summary>
	private void RefreshMagicStoneInfo()
	{
		for (ushort i = 1; i <= _myMagicStoneCountFrame.Count; i++)
		{
			PatchBlock.Text frame = _myMagicStoneCountFrame[i - 1];
			if (_magicStones.ContainsKey(i) == false)
			{
				frame.text = "0";
			}
			else
			{
				ushort count = _magicStones[i];
				frame.text = count.ToString();
			}
			Global.SetSizeToFit(frame, _blockMainUI, 50, false);
			_blockMainUI.InvalidateText(frame);
		}
	}
	
	/// <summary>
	/// Combines owned and cave wooparoos that pass both filters. They are sorted by first master
	/// attribute, then level, then name, and finally by serial number in descending order.
	/// </summary>
	private void UpdateDataFilter()
	{
		_wooparooList.Clear();
		FillWooparooList(GameData.data._ownedWooparoos);

		if (GameData.data._mapInfo._wooparooCave != null)
		{
			FillWooparooList(GameData.data._mapInfo._wooparooCave._wooparoos);
		}
		
		_wooparooList.Sort(
			delegate (GameData.Wooparoo woo1, GameData.Wooparoo woo2)
			{
				int ret = 0;
				uint type1 = MasterData.data.wooparoos[woo1._serialNo].attributes[0];
				uint type2 = MasterData.data.wooparoos[woo2._serialNo].attributes[0];
				ret = type1.CompareTo(type2);
				if (ret != 0)
				{
					return ret;
				}
				ret = woo1._level.CompareTo(woo2._level);
				if (ret != 0)
				{
					return ret;
				}
				ret = woo1._name.CompareTo(woo2._name);			// 가나다순
				if (ret != 0)
				{
					return ret;
				}
				ret = woo2._serialNo.CompareTo(woo1._serialNo);	// 우파루 No순
				return ret;
			}
		);
		
		// The row count is set after sorting, so a table row index is an index into _wooparooList
		// for OnCellUpdate and OnClickCell.
		_tableView._rowCount = _wooparooList.Count;
		_tableView.Invalidate();
	}
	
	private void FillWooparooList(Dictionary<System.UInt16, GameData.Wooparoo> wooparooList)
	{
		foreach (GameData.Wooparoo wooparoo in wooparooList.Values)
		{
			// Both checks must pass. A wooparoo in either dictionary is added once per dictionary
			// it appears in.
			if( isPlaceInAvailableSpace(wooparoo) && IsHolyEvolutionWooparoo(wooparoo) )
			{				
				_wooparooList.Add(wooparoo);
			}
		}
	}
	
	/// <summary>
	/// True only for the two building type numbers read from typenoList. The second is the one
	/// OnCellUpdate marks with the cave icon.
	/// </summary>
	public static bool isPlaceInAvailableSpace(GameData.Wooparoo woo)
	{
		if( woo._buildingTypeNo == MasterData.data.typenoList[229785002] ||
			woo._buildingTypeNo == MasterData.data.typenoList[252893962] )
			return true;
		
		return false;
	}

	/// <summary>
	/// Eligible only when master data names a next evolution (nonzero) and the level is at least
	/// 10.
	/// </summary>
	public static bool IsHolyEvolutionWooparoo(GameData.Wooparoo woo) 
	{
		Master_Wooparoo masterWooparoo = MasterData.data.wooparoos[woo._serialNo];
		Master_WooparooAttribute attribute = MasterData.data.wooparooAttributes[masterWooparoo.attributes[0]];

		if (masterWooparoo.nextEvolve != 0 &&
			woo._level >= 10) 
		{
			return true;
		}

		return false;
	}
	
	/// <summary>
	/// Compares instance ids, so a matching entry counts as selected even if it is a different
	/// object.
	/// </summary>
	private bool isSelectedWooparoo(GameData.Wooparoo wooGameData)
	{
		if(_selectWooparooGameData != null && _selectWooparooGameData._instanceId == wooGameData._instanceId)
		{
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Rows past the end of the list are ignored. The selected wooparoo's button is drawn disabled,
	/// so it is marked as already chosen.
	/// </summary>
	public void OnCellUpdate(PatchUI.EventArgs inputArg)
	{
		PatchUI.CellArgs arg = inputArg as PatchUI.CellArgs;
		int idx = arg._cell._row;

		if (_wooparooList.Count <= idx)
			return;

		GameData.Wooparoo gameData = _wooparooList[idx];
		Master_Wooparoo masterData = MasterData.data.wooparoos[gameData._serialNo];
		
		PatchBlock.Sprite imageFrame = arg.FindPiece<PatchBlock.Sprite>("Picture");
		PatchBlock.Text nickNameText = arg.FindPiece<PatchBlock.Text>("NickNameText");
		PatchBlock.Text typeNameText = arg.FindPiece<PatchBlock.Text>("TypeNameText");
		PatchBlock.Text levelText = arg.FindPiece<PatchBlock.Text>("LevelText");
		PatchBlock.Control selectControl = arg.FindPiece<PatchBlock.Control>("BtnControl");
		PatchBlock.Sprite isCaveWooparoo = arg.FindPiece<PatchBlock.Sprite>("MarkCave");
		
		if( gameData._buildingTypeNo == MasterData.data.typenoList[252893962] )
		{
			isCaveWooparoo._frame._hidden = false;
		}
		else
		{
			isCaveWooparoo._frame._hidden = true;
		}
		
		arg.block.InvalidateFrame(isCaveWooparoo._frame);


		PhotoManager.instance.SetWooparooPhoto(imageFrame, gameData._serialNo, gameData._level, gameData._youth);
		imageFrame._width = 85f;
		imageFrame._height = 76.5f;

		levelText.text = Global.GetDisplayWooparooLevel(gameData).ToString();
		nickNameText.text = gameData._name;
		typeNameText.text = masterData.name;
		
		if (isSelectedWooparoo(gameData))
		{
			selectControl._state = PatchBlock.Frame.State.Disabled;
		}
		else
		{
			selectControl._state = PatchBlock.Frame.State.Normal;
		}

		arg.block.InvalidateText(levelText);
		arg.block.InvalidateText(nickNameText);
		arg.block.InvalidateText(typeNameText);
		arg.block.InvalidateSprite(imageFrame);
		arg.block.InvalidateControl(selectControl);
	}
	
	/// <summary>
	/// Clicks on the scroll control are ignored. The table is redrawn so the newly selected row
	/// shows its disabled state.
	/// </summary>
	public void OnClickCell(PatchUI.EventArgs inputArg)
	{
		PatchUI.ControlArgs arg = inputArg as PatchUI.ControlArgs;
		if (arg.name == "BtnForScrolling")
		{
			return;
		}
	
		int idx = arg.cell._row;

		EffectSpeaker.instance.PlayButton();

		_selectWooparooGameData = _wooparooList[idx];
		
		_tableView.Invalidate();
		Show3DWooparoo();
		RefreshQuiz();
	}

	protected override void OnBackKey()
	{
		Close();
	}
	
	/// <summary>
	/// Re-enables the map camera that Awake turned off, and drops the timeout callback before
	/// hiding.
	/// </summary>
	private void Close()
	{
		if (_mapCamera != null)
		{
			_mapCamera.enabled = true;
		}
		
		Timer.instance.onUpdate -= OnTimerUpdate;
		Hide();
	}
	
	/// <summary>
	/// Clicks are ignored while hidden. If the quiz would use any joker, the player must confirm in
	/// a two-button popup that shows the joker count.
	/// </summary>
	public void OnClick(PatchUI.EventArgs inputArg)
	{
		if (_state == STATE.HIDE)
		{
			return;
		}
		
		EffectSpeaker.instance.PlayButton();
		
		PatchUI.ControlArgs arg = inputArg as PatchUI.ControlArgs;		
		switch (arg.name) 
		{
		case "BtnClose":
			Close();
			break;
		case "BtnHolyEvolution":
			// 조커석 사용에 대한 경고
			if (_settingMagicStones.ContainsKey(JOKER_STONE_ID) && _settingMagicStones[JOKER_STONE_ID] > 0) 
			{
				PopupWindow popup = new PopupWindow();
				popup._buttonType = CommonPopup.BUTTON_TYPE.TWO;
				popup._onClickAction = OnClickUseJokerStone;
				string textFormat = PatchBehaviour._worker.StringForKey("HolyEvolution_UseJokerStone");
				popup._text = string.Format(textFormat, _settingMagicStones[JOKER_STONE_ID]);
				CommonPopup.instance.Show(popup);	
			}
			// 바로 성좌 진화 시작
			else 
			{
				StartHolyEvolution();
			}
			break;
		}
	}

	/// <summary>
	/// Only the left button starts the evolution. Any other button just closes the prompt.
	/// </summary>
	private void OnClickUseJokerStone(CommonPopup.CLICK_BUTTON clickedBtn) 
	{
		// 확인
		if (clickedBtn != CommonPopup.CLICK_BUTTON.LEFT) 
		{
			return;
		}
		
		StartHolyEvolution();
	}

	/// <summary>
	/// 문제 정답에 해당하는 개수 만큼 내 것에서 차감한다.
	/// </summary>
	private void ReduceMagicStone() 
	{
		// 진화로 차감할 속성석들
		Dictionary<ushort, ushort> reduceStones = _magicStones;

		foreach (KeyValuePair<ushort, ushort> settingMagicStone in _settingMagicStones) 
		{
			ushort magicStoneId = settingMagicStone.Key;
			ushort reduceCount = settingMagicStone.Value;
			if (reduceStones.ContainsKey(magicStoneId)) 
			{
				reduceStones[magicStoneId] -= reduceCount;
			}
		}

		// 보유 수 출력
		RefreshMagicStoneInfo();
	}

	/// <summary>
	/// 성좌진화
	/// </summary>
	private void StartHolyEvolution()
	{
		_btnHolyEvolution._state = PatchBlock.Frame.State.Disabled;
		_blockMainUI.InvalidateControl(_btnHolyEvolution);
		
		NetworkDispatcher.AddMessageHandler(typeof(WOOPAROOMT_RES_STAR2_EVOLVE), OnWOOPAROOMT_RES_STAR2_EVOLVE, true);
		
		System.Double habitatManaCount = 0.0;
		
		
		if( _selectWooparooGameData._buildingTypeNo == MasterData.data.typenoList[229785002] )
		{
			GameData.Habitat h = GameData.data._mapInfo._habitats[_selectWooparooGameData._buildingId];
			habitatManaCount = h.dProductionAmount;
			_habitatBeforeStatus = h._productionStatus._status;
			h._productionStatus._status = GameData.Habitat.ProductionStatus.Status.None;
		}
		
		
		// 반영
		ReduceMagicStone();

		WOOPAROOMT_REQ_STAR2_EVOLVE req = new WOOPAROOMT_REQ_STAR2_EVOLVE();
		req.unRequestTime 		= Timer.GetCurTime();
		req.targetinstanceNo 	= _selectWooparooGameData._instanceId;
		req.dbHabitatMana 		= habitatManaCount;
		
		ActionManager.instance.SendAccumulatedAction(req);

		// The result popup opens before the reply arrives. The reply handler later either fills it
		// or closes it.
		UIHolyEvolutionPopup.instance.Show(_selectWooparooGameData._serialNo);

		// Unsubscribing first keeps the timeout callback registered only once.
		Timer.instance.onUpdate -= OnTimerUpdate;
		Timer.instance.onUpdate += OnTimerUpdate;
		_prevSecondsTime = DateTime.UtcNow;
	}

	/// <summary>
	/// If more than ten seconds pass without a reply, a reload error is shown and both popups
	/// close.
	/// </summary>
	private void OnTimerUpdate()
	{
		DateTime current = DateTime.UtcNow;
		if ((current - _prevSecondsTime).TotalSeconds > 10.0)
		{
			Timer.instance.onUpdate -= OnTimerUpdate;
			Global.ShowReloadErrorPopup("Error_Network_TryLater");
			UIHolyEvolutionPopup.instance.Close();
			Close();
		}
	}

	/// <summary>
	/// Restores the habitat status before checking the error, so both the success and failure paths
	/// undo StartHolyEvolution's change.
	/// </summary>
	private void OnWOOPAROOMT_RES_STAR2_EVOLVE(XDR.IMessage msg)
	{
		NetworkDispatcher.RemoveMessageHandler(163673802, OnWOOPAROOMT_RES_STAR2_EVOLVE);
		Timer.instance.onUpdate -= OnTimerUpdate;

		WOOPAROOMT_RES_STAR2_EVOLVE res = msg as WOOPAROOMT_RES_STAR2_EVOLVE;
		
		if( _selectWooparooGameData._buildingTypeNo == MasterData.data.typenoList[229785002] )
		{
			GameData.Habitat h = GameData.data._mapInfo._habitats[_selectWooparooGameData._buildingId];
			h._productionStatus._status = _habitatBeforeStatus;
			_habitatBeforeStatus = GameData.Habitat.ProductionStatus.Status.None;
		}
		
		
		
		if (res.unError != 0)
		{
			Global.ShowNetworkErrorPopup(res.unError, false);
			UIHolyEvolutionPopup.instance.Close();
			Close();
			return;
		}

		// 기존 우파루 정보 삭제
		_selectWooparooGameData.OnRemove();
		
		// 맵 및 동굴에 어린 우파루 정보 삭제
		Wooparoo.RemoveMapWooparooModel(_selectWooparooGameData._instanceId);
		
		// 진화한 성좌 우파루 정보
		Master_Wooparoo master = MasterData.data.wooparoos[_selectWooparooGameData._serialNo];
		// Reads the next-evolution serial from the pre-evolution master entry.
		// _selectWooparooGameData still holds the old serial after OnRemove.
		ushort serialNo = (ushort)master.nextEvolve;

		// 연출창에 성좌 진화 후 데이터 전달
		UIHolyEvolutionPopup.instance.ReceiveHolyEvolveData(serialNo, OnClickResultWindow);
	}
	
	/// <summary>
	/// After the result is dismissed, both popups close and the toolbar bag button's action is
	/// invoked with its stored parameter.
	/// </summary>
	private void OnClickResultWindow(CommonPopup.CLICK_BUTTON clickedBtn)
	{
		UIHolyEvolutionPopup.instance.Close();
		Close();
		
		ToolbarInfo info = ObjectMenu.instance.GetButton("Toolbar_Bag");
		info.onClickAction.Invoke(info._paramObj);
	}
    
	// 속성석
	private Dictionary<ushort, ushort> _magicStones = new Dictionary<ushort, ushort>();
	
	// 문제 맞추기 위해 차감할 속성석들
	private Dictionary<ushort, ushort> _settingMagicStones = new Dictionary<ushort, ushort>();
	
	/// <summary>
	/// Candidate rows for the table, in sorted order.
	/// </summary>
	private List<GameData.Wooparoo> _wooparooList = new List<GameData.Wooparoo>();
	/// <summary>
	/// Count frame i shows stone id i + 1.
	/// </summary>
	List<PatchBlock.Text> _myMagicStoneCountFrame = new List<PatchBlock.Text>();
	List<PatchBlock.Sprite> _stone3ImageFrames = new List<PatchBlock.Sprite>();
	List<PatchBlock.Sprite> _stone4ImageFrames = new List<PatchBlock.Sprite>();
	public Shader _3DObjectShader;
	private PatchTableView _tableView;
	private UIWaitingImage _waitingImage;
	/// <summary>
	/// Habitat status saved by StartHolyEvolution and restored by the evolve reply.
	/// </summary>
	GameData.Habitat.ProductionStatus.Status _habitatBeforeStatus;
	
	GameObject _wooparooModel = null;
	
	GameData.Wooparoo _selectWooparooGameData = null;
	public PatchBlock _blockMainUI;
	
	public PatchBlock _blockStone3;
	public PatchBlock _blockStone4;
	
	PatchBlock.Control _frameSlot;

	/// <summary>
	/// Time the evolve request was sent, measured by OnTimerUpdate.
	/// </summary>
	DateTime _prevSecondsTime;
	PatchBlock.Text _wooparooLevel;
	PatchBlock.Text _wooparooName;
	PatchBlock.Sprite _wooparooLevelBG;
	PatchBlock.Control _btnHolyEvolution;
	
	/// <summary>
	/// Map camera that Awake disables and Close re-enables.
	/// </summary>
	Camera _mapCamera;
	
	public static UIHolyEvolution _instance;
}
