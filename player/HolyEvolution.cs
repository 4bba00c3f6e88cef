// The holy evolution popup (UIHolyEvolution) played with taps: its prefabs and scene from tests/HolyEvolutionScene.cs,
// the loopback game server keeping the player's magic stones; prints the stones, the table, the quiz, the requests and answers, the result.
using System;
using System.Linq;
using UnityEngine;

static partial class Program
{
	static void HolyEvolutionScene()
	{
		Console.WriteLine("== Holy evolution");
		// A fixed seed keeps every Unity random value in the scene the same from one run to the
		// next.
		UnityEngine.Random.InitState(1);
		using (var scene = new HolyEvolutionScene("player1")) {
			var owned = scene.owned;
			var player = scene.server["player1"];
			// Stone number to count on the loopback server, set before the popup opens and asks
			// for them.
			player.stones = new System.Collections.Generic.Dictionary<ushort, ushort> { { 1, 4 }, { 2, 1 }, { 6, 2 }, { 8, 2 }, { 10, 1 } };
			// Registered before the popup opens, so the first answers are printed too.
			Answers();

			Console.WriteLine("open the popup for " + owned[1]._name + ":");
			UIHolyEvolution.instance.Show(owned[1]);
			// These frames let the popup's requests reach the server and the answers come back
			// before anything is printed.
			RunFrames();
			var popup = UIHolyEvolution.instance;
			PrintPopup(popup);

			Console.WriteLine("tap the table's first row:");
			scene.Tap(0, -125);
			PrintPopup(popup);

			Console.WriteLine("tap BtnHolyEvolution:");
			scene.Tap(0, -420);
			// Tapping BtnHolyEvolution leaves the CommonPopup up; its text is read before BtnLeft
			// is tapped.
			Console.WriteLine("  CommonPopup: \"" + CommonPopup.instance._block.FindPiece<PatchBlock.Text>("Text").text + "\"; tap BtnLeft:");
			scene.Tap(-100, -360);
			// Read before any frame runs, then read again after RunFrames has let the evolve
			// answer come in.
			Console.WriteLine("  UIHolyEvolutionPopup: \"" + PopupText() + "\"");
			RunFrames();
			PrintRequests(scene);
			Console.WriteLine("  UIHolyEvolutionPopup: \"" + PopupText() + "\"; tap BtnOk:");
			scene.Tap(0, -360);
			Console.WriteLine("  popup " + (popup.gameObject.activeSelf ? "open" : "closed") + ", bag opened " + scene.bagOpened.Count + ", map camera " + (scene.mapCamera.enabled ? "on" : "off"));
			// Checks the client side after BtnOk: whether instance 1 left the owned list, and the
			// status of habitat 50.
			Console.WriteLine("  game data: instance 1 " + (GameData.data._ownedWooparoos.ContainsKey(1) ? "kept" : "removed") + ", habitat status " + GameData.data._mapInfo._habitats[50]._productionStatus._status);
			// player.wooparoos maps instance number to serial number on the server, so this names
			// what instance 1 has become there.
			Console.WriteLine("  server: stones " + Counts(player.stones) + "; instance 1 is now " + MasterData.data.wooparoos[player.wooparoos[1]].name);
			Console.WriteLine("open the popup again and press the back key:");
			popup.Show(owned[1]);
			RunFrames();
			// Escape reaches whichever popup was shown last, through UIBasePopup.Update.
			BackKey();
			Console.WriteLine("  popup " + (popup.gameObject.activeSelf ? "open" : "closed") + ", map camera " + (scene.mapCamera.enabled ? "on" : "off"));
		}

		Console.WriteLine("-- second run: the stones are spent elsewhere before the evolve");
		using (var scene = new HolyEvolutionScene("player2")) {
			var owned = scene.owned;
			var player = scene.server["player2"];
			player.stones = new System.Collections.Generic.Dictionary<ushort, ushort> { { 1, 4 }, { 6, 2 }, { 8, 2 }, { 10, 1 } };
			UIHolyEvolution.instance.Show(owned[0]);
			RunFrames();
			PrintPopup(UIHolyEvolution.instance);
			// Locked, as PrintRequests does, while the server-side stone count changes after the
			// popup has already shown it.
			lock (scene.server) {
				player.stones[1] = 1;
			}
			Console.WriteLine("server stones now " + Counts(player.stones) + "; tap BtnHolyEvolution, then BtnLeft:");
			scene.Tap(0, -420);
			scene.Tap(-100, -360);
			// Lets the evolve request and its answer go through before the outcome is printed.
			RunFrames();
			PrintRequests(scene);
			// Prints the CommonPopup text, whether the popup stayed open, and whether instance 1
			// is still owned.
			Console.WriteLine("  CommonPopup: \"" + CommonPopup.instance._block.FindPiece<PatchBlock.Text>("Text").text + "\"; popup " + (UIHolyEvolution.instance.gameObject.activeSelf ? "open" : "closed") + ", instance 1 " + (GameData.data._ownedWooparoos.ContainsKey(1) ? "kept" : "removed"));
			Console.WriteLine("  server: stones " + Counts(player.stones));
		}
	}

	// Prints each answer as it arrives (a handler beside the popup's).
	static void Answers()
	{
		NetworkDispatcher.AddMessageHandler(typeof(WOOPAROOMT_RES_STAR2_LIST_MAGIC_ELEMENT), m => Console.WriteLine("  answer " + m.GetName() + ": error " + ((WOOPAROOMT_RES_STAR2_LIST_MAGIC_ELEMENT)m).unError + ", counts " + Counts(((WOOPAROOMT_RES_STAR2_LIST_MAGIC_ELEMENT)m).counts)), true);
		NetworkDispatcher.AddMessageHandler(typeof(WOOPAROOMT_RES_STAR2_EVOLVE), m => Console.WriteLine("  answer " + m.GetName() + ": error " + ((WOOPAROOMT_RES_STAR2_EVOLVE)m).unError), true);
	}

	/// <summary>
	/// Thirty frames with a 5 ms sleep after each, about 150 ms in all, leave time between frames
	/// for answers from the server.
	/// </summary>
	static void RunFrames()
	{
		for (int i = 0; i < 30; i++) {
			PlayerLoop.Frame();
			System.Threading.Thread.Sleep(5);
		}
	}

	static void BackKey()
	{
		// Escape is down for exactly one frame, then released so later frames don't see it
		// pressed.
		Input.SetKeysDown(KeyCode.Escape);
		PlayerLoop.Frame();
		Input.SetKeysDown();
	}

	static string Counts(System.Collections.Generic.IDictionary<ushort, ushort> counts)
	{
		// Sorts by key and joins "key:value" pairs with spaces; { 6: 2, 1: 4 } prints as "1:4
		// 6:2".
		return string.Join(" ", counts.OrderBy(c => c.Key).Select(c => c.Key + ":" + c.Value));
	}

	static string PopupText()
	{
		return UIHolyEvolutionPopup.instance._block.FindPiece<PatchBlock.Text>("Text").text;
	}

	static void PrintRequests(HolyEvolutionScene scene)
	{
		lock (scene.server) {
			foreach (var request in scene.server.requests) {
				var evolve = request as WOOPAROOMT_REQ_STAR2_EVOLVE;
				Console.WriteLine("  request " + request.GetName() + (evolve != null ? ": target " + evolve.targetinstanceNo + ", habitat mana " + evolve.dbHabitatMana : ""));
			}
			// Clearing after printing means each call shows only the requests sent since the
			// previous call.
			scene.server.requests.Clear();
		}
	}

	static void PrintPopup(UIHolyEvolution popup)
	{
		var main = popup._blockMainUI;
		// The ten counts come from BtnAttribute0_Count through BtnAttribute9_Count and are printed
		// as stones 1 to 10.
		Console.WriteLine("  stones 1..10: " + string.Join(" ", Enumerable.Range(0, 10).Select(i => main.FindPiece<PatchBlock.Text>("BtnAttribute" + i + "_Count").text)));
		var table = popup.GetComponentInChildren<PatchTableView>();
		// Cells are printed in row order; a row says "in the cave" when its MarkCave sprite is not
		// hidden.
		foreach (var cell in table._cells.Values.OrderBy(c => c._row)) {
			Func<string, string> text = name => table._blocks[0].FindPiece<PatchBlock.Text>(name, cell._groups[0]._frames).text;
			var mark = table._blocks[0].FindPiece<PatchBlock.Sprite>("MarkCave", cell._groups[0]._frames);
			Console.WriteLine("  row " + cell._row + ": " + text("NickNameText") + " (" + text("TypeNameText") + ") level " + text("LevelText") + (mark._frame._hidden ? "" : ", in the cave"));
		}
		Console.WriteLine("  selected: " + main.FindPiece<PatchBlock.Text>("Group_Slot1_WooparooName").text + " level " + main.FindPiece<PatchBlock.Text>("Group_Slot1_LevelText").text);
		// Only the quiz boards that are active are printed.
		foreach (var board in new[] { popup._blockStone3, popup._blockStone4 }.Where(b => b.gameObject.activeSelf)) {
			// Each stone prints as _map + 1, with x added when its control is disabled; _map 0
			// disabled gives "1x".
			var stones = board._sprites.Select(s => (s._map + 1) + (((PatchBlock.Control)s._frame._control)._state == PatchBehaviour.Frame.State.Disabled ? "x" : ""));
			Console.WriteLine("  quiz (" + board.name + ", x: not owned): " + string.Join(" ", stones));
		}
		Console.WriteLine("  BtnHolyEvolution " + main.FindPiece<PatchBlock.Control>("BtnHolyEvolution")._state);
	}
}
