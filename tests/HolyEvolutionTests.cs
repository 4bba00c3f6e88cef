/*
 * Plays the holy evolution popup with taps and key presses on a scene built fresh for each test,
 * where the player owns stones 1, 6, 8 and 10. Open shows the popup and waits for the server's
 * stone list. Quiz, State and EvolveButton read the stone grid and button states back, and Evolve
 * taps through the joker prompt. The tests then check the request the server got, the game data
 * after the answer, and which popups close.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

// The holy evolution popup played with taps, against the loopback game server (tests/HolyEvolutionScene.cs).
public class HolyEvolutionTests : IDisposable
{
	readonly HolyEvolutionScene _scene = new HolyEvolutionScene("player1");
	readonly GameServer.Player _player;
	UIHolyEvolution _popup;

	public HolyEvolutionTests()
	{
		_player = _scene.server["player1"];
		// Maps stone serial number to count. Stone n is shown in BtnAttribute(n-1)_Count.
		_player.stones = new Dictionary<ushort, ushort> { { 1, 4 }, { 6, 2 }, { 8, 2 }, { 10, 1 } };
	}

	public void Dispose() { _scene.Dispose(); }

	// Opens the popup for a wooparoo and runs frames until the stone list has come.
	void Open(GameData.Wooparoo wooparoo)
	{
		_popup = UIHolyEvolution.instance;
		_popup.Show(wooparoo);
		var counts = _popup._blockMainUI.FindPiece<PatchBlock.Text>("BtnAttribute0_Count");
		// The counts fill in when the stone list arrives; until then the text is empty.
		Assert.True(PlayerLoop.FramesUntil(() => counts.text.Length > 0 && _popup._blockMainUI.gameObject.activeSelf));
		PlayerLoop.Frame();	// the shown blocks lay out their controls
	}

	/// <summary>
	/// Only one of the 3 x 3 and 4 x 4 boards is active, and its sprites are the stones.
	/// </summary>
	List<PatchBlock.Sprite> Quiz() { return (_popup._blockStone3.gameObject.activeSelf ? _popup._blockStone3 : _popup._blockStone4)._sprites; }

	static PatchBehaviour.Frame.State State(PatchBlock.Sprite stone) { return ((PatchBlock.Control)stone._frame._control)._state; }

	PatchBehaviour.Frame.State EvolveButton() { return _popup._blockMainUI.FindPiece<PatchBlock.Control>("BtnHolyEvolution")._state; }

	string CommonPopupText() { return CommonPopup.instance._block.FindPiece<PatchBlock.Text>("Text").text; }

	// Taps the evolve button and agrees to use the joker.
	void Evolve()
	{
		_scene.Tap(0, -420);
		Assert.Equal("Use 1 joker stone(s)?", CommonPopupText());
		// (-100, -360) is the common popup's left button.
		_scene.Tap(-100, -360);
	}

	[Fact]
	public void ShowsTheStoneListTheEvolvableWooparoosAndTheQuizFromOwnedStonesThenTheJoker()
	{
		Open(_scene.owned[1]);
		// Index i shows stone i + 1: 4 of stone 1, 2 of stone 6, 2 of stone 8 and 1 of stone 10.
		Assert.Equal("4 0 0 0 0 2 0 2 0 1", string.Join(" ", Enumerable.Range(0, 10).Select(i => _popup._blockMainUI.FindPiece<PatchBlock.Text>("BtnAttribute" + i + "_Count").text)));
		Assert.Equal(3, _popup.GetComponentInChildren<PatchTableView>()._rowCount);
		// wooparoo 2's quiz wants four 2, two 7, two 8 and a 6: the 8s and the 6 are owned, the joker takes one more, the rest cannot be solved
		Assert.Equal(4, Quiz().Count(s => State(s) == PatchBehaviour.Frame.State.Normal));
		Assert.Equal(PatchBehaviour.Frame.State.Disabled, EvolveButton());

		_scene.Tap(0, -125);	// the table's first row: Red, wooparoo 1
		Assert.Equal("Red", _popup._blockMainUI.FindPiece<PatchBlock.Text>("Group_Slot1_WooparooName").text);
		// Red's quiz needs stones 1, 1, 1, 1, 6, 6, 8, 8, 10, exactly the owned counts, so every
		// stone is enabled and so is the evolve button.
		Assert.Equal(new[] { 1, 1, 1, 1, 6, 6, 8, 8, 10 }, Quiz().Select(s => s._map + 1).OrderBy(n => n));
		Assert.All(Quiz(), s => Assert.Equal(PatchBehaviour.Frame.State.Normal, State(s)));
		Assert.Equal(PatchBehaviour.Frame.State.Normal, EvolveButton());
	}

	[Fact]
	public void EvolveSendsTheRequestAndAppliesTheAnswer()
	{
		var model = new GameObject("Red on the map").AddComponent<Wooparoo>();
		model._instanceId = 1;
		Open(_scene.owned[0]);
		Evolve();
		var result = UIHolyEvolutionPopup.instance._block.FindPiece<PatchBlock.Text>("Text");
		Assert.True(PlayerLoop.FramesUntil(() => result.text == "Holy Firaroo was born!"));

		var request = Assert.IsType<WOOPAROOMT_REQ_STAR2_EVOLVE>(_scene.server.requests.Last());
		Assert.Equal(1, request.targetinstanceNo);
		// The habitat production amount set in the scene travels in the request.
		Assert.Equal(120.5, request.dbHabitatMana);
		// The server now records serial 101 for instance 1, and the one stone 10 is used up.
		Assert.Equal(101, _player.wooparoos[1]);
		Assert.Equal("0", _popup._blockMainUI.FindPiece<PatchBlock.Text>("BtnAttribute9_Count").text);
		Assert.False(GameData.data._ownedWooparoos.ContainsKey(1));
		// The map object for instance 1 is gone; Unity's == reports destroyed objects as null.
		Assert.True(model == null);
		Assert.Equal(GameData.Habitat.ProductionStatus.Status.Producing, GameData.data._mapInfo._habitats[50]._productionStatus._status);

		PlayerLoop.Frame();
		// (0, -360) is the result popup's OK button. It opens the bag through the menu and closes
		// the evolution popup.
		_scene.Tap(0, -360);
		Assert.Equal(new[] { "bag" }, _scene.bagOpened);
		Assert.False(_popup.gameObject.activeSelf);
		Assert.True(_scene.mapCamera.enabled);
	}

	[Fact]
	public void AnErrorAnswerShowsTheErrorAndKeepsTheWooparoo()
	{
		Open(_scene.owned[0]);
		lock (_scene.server) {
			// Red needs four of stone 1, so with one left the server answers with its not-enough
			// error. The change is made under the server object's lock.
			_player.stones[1] = 1;	// spent elsewhere since the list
		}
		Evolve();
		Assert.True(PlayerLoop.FramesUntil(() => !_popup.gameObject.activeSelf));
		Assert.Equal("Network error " + GameServer.ERROR_NOT_ENOUGH_MAGIC_ELEMENT, CommonPopupText());
		Assert.False(UIHolyEvolutionPopup.instance.gameObject.activeSelf);
		Assert.True(GameData.data._ownedWooparoos.ContainsKey(1));
		Assert.Equal(GameData.Habitat.ProductionStatus.Status.Producing, GameData.data._mapInfo._habitats[50]._productionStatus._status);
	}

	[Fact]
	public void TheBackKeyClosesTheTopPopupOnly()
	{
		Open(_scene.owned[0]);
		_scene.Tap(0, -420);
		Input.SetKeysDown(KeyCode.Escape);
		// The first frame with Escape closes only the common popup on top. The key is still down,
		// so the next frame closes the evolution popup.
		PlayerLoop.Frame();
		Assert.False(CommonPopup.instance.gameObject.activeSelf);
		Assert.True(_popup.gameObject.activeSelf);
		PlayerLoop.Frame();
		Input.SetKeysDown();
		Assert.False(_popup.gameObject.activeSelf);
		Assert.True(_scene.mapCamera.enabled);
	}

	[Fact]
	public void NoAnswerInTenSecondsShowsTryLaterAndCloses()
	{
		Open(_scene.owned[0]);
		_scene.server.Dispose();	// the server goes away: the evolve request gets no answer
		Evolve();
		Assert.True(UIHolyEvolutionPopup.instance.gameObject.activeSelf);
		var sent = typeof(UIHolyEvolution).GetField("_prevSecondsTime", BindingFlags.Instance | BindingFlags.NonPublic);
		// Moves the popup's reference time 9 seconds back, and it still waits after a frame. At 11
		// seconds back it gives up.
		sent.SetValue(_popup, DateTime.UtcNow.AddSeconds(-9));
		PlayerLoop.Frame();
		Assert.True(_popup.gameObject.activeSelf);
		sent.SetValue(_popup, DateTime.UtcNow.AddSeconds(-11));
		PlayerLoop.Frame();
		Assert.False(_popup.gameObject.activeSelf);
		Assert.False(UIHolyEvolutionPopup.instance.gameObject.activeSelf);
		Assert.Equal("The network is busy. Please try later.", CommonPopupText());
	}
}
