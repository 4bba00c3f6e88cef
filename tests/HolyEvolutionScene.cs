/*
 * Builds in code the objects the holy evolution UI finds by name and Resources path. These are the
 * patch resources, two cameras, the action manager, the menu, the speaker, and three inactive UI
 * prefabs made of blocks of named pieces. Block creates a child with a PatchBlock and, when
 * handlers are given, a PatchUI wired through Bind. Add and Control append pieces, each with an id
 * from a counter shared by every block. Tap drives touch input one frame at a time through
 * PlayerLoop.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

// What the holy evolution's prefabs and scene hold, built as the editor would have saved them: the PatchResources prefab
// (atlases: 0 stones, 1 ui, 2 digits with maps 26..35, 3.. wooparoo photos; 14 fonts; the strings), /MapMountain with its
// camera, the UI camera, ActionManager pointed at the loopback game server, ObjectMenu with its bag button, EffectSpeaker,
// and the prefabs UI/UIHolyEvolution, UI/CommonPopup and UI/UIHolyEvolutionPopup with the named pieces the scripts look up.
// Shared by the player (player/HolyEvolution.cs) and the tests.
class HolyEvolutionScene : IDisposable
{
	/// <summary>
	/// The game server that the ActionManager's URL points at; it is disposed with the scene.
	/// </summary>
	public GameServer server = new GameServer();
	public Camera camera, mapCamera;
	/// <summary>
	/// Parameters passed to the bag button's click action, in click order.
	/// </summary>
	public List<string> bagOpened = new List<string>();
	/// <summary>
	/// The last frame id handed out by Add. Ids are unique across every block of the scene.
	/// </summary>
	int _ids;

	/// <summary>
	/// Field initializers run before the constructor body, so GameData is already reset and filled
	/// when the constructor reads owned.
	/// </summary>
	public GameData.Wooparoo[] owned = Owned();

	public HolyEvolutionScene(string player)
	{
		foreach (var w in owned) {
			// The server keys each of the player's creatures by instance id, with its serial
			// number as the value.
			server[player].wooparoos[w._instanceId] = w._serialNo;
		}
		var resources = new GameObject("PatchResources");
		Resources.Add("PatchResources", resources);
		var data = resources.AddComponent<PatchResources>();
		// Each atlas lists its cell rectangles. Ten 32-wide stones fill 320 x 32, and 36 digit
		// cells of 16 x 20 fill 576 x 20 (36 x 16 = 576).
		data._atlases = new List<PatchWorker.Atlas> {
			new PatchWorker.Atlas("stones", new Vector2(320, 32), Enumerable.Range(0, 10).Select(i => new Rect(i * 32, 0, 32, 32)).ToArray()),
			new PatchWorker.Atlas("ui", new Vector2(64, 64), new[] { new Rect(0, 0, 64, 64) }),
			new PatchWorker.Atlas("digits", new Vector2(576, 20), Enumerable.Range(0, 36).Select(i => new Rect(i * 16, 0, 16, 20)).ToArray()),
		};
		// One photo atlas per serial number in the master data, appended after the three fixed
		// atlases.
		foreach (var serialNo in MasterData.data.wooparoos.Keys) {
			data._atlases.Add(new PatchWorker.Atlas("Photo_" + serialNo, new Vector2(85, 76), new[] { new Rect(0, 0, 85, 76) }));
		}
		data._localizedAtlases = new List<PatchWorker.Atlas>();
		data._atlasLocales = new List<int>();
		data._fonts = Enumerable.Range(0, 14).Select(i => new PatchFont(16, 0, false, "Sans") { _bitmapWidth = 256, _bitmapHeight = 256 }).ToList();
		var strings = new Dictionary<string, string> {
			{ "HolyEvolution_UseJokerStone", "Use {0} joker stone(s)?" },
			{ "HolyEvolution_Evolving", "{0} is evolving..." },
			{ "HolyEvolution_Result", "{0} was born!" },
			{ "Error_Network", "Network error {0}" },
			{ "Error_Network_TryLater", "The network is busy. Please try later." },
			{ "Loading", "Loading..." },
		};
		// Keys and Values of one unchanged Dictionary enumerate in matching order, so each key's
		// list index is its string's index.
		data._stringKeys = strings.Keys.ToList();
		data._strings = strings.Values.ToList();
		data._localizedStrings = new List<string>();
		data._stringLocales = new List<int>();
		ULocale.currentLanguage = SystemLanguage.English;
		// Clears any PatchWorker left from an earlier scene before the new PatchController is
		// created.
		PatchWorker.singleton = null;
		new GameObject("Patch Controller").AddComponent<PatchController>();

		Screen.SetResolution(640, 960, false);
		camera = new GameObject("UI Camera").AddComponent<Camera>();
		// 480 is half the 960-pixel screen height, which for an orthographic view makes one world
		// unit one pixel.
		camera.orthographicSize = 480;
		camera.transform.localPosition = new Vector3(0, 0, -100);
		var map = new GameObject("MapMountain");
		mapCamera = new GameObject("Map Camera").AddComponent<Camera>();
		mapCamera.transform.SetParent(map.transform);
		mapCamera.cullingMask = 1 << 8;
		map.AddComponent<MapBase>()._mapCamera = mapCamera;

		// Requests go to the server's URL with the player name appended.
		new GameObject("ActionManager").AddComponent<ActionManager>()._serverUrl = server.url + player;
		var menu = new GameObject("ObjectMenu").AddComponent<ObjectMenu>();
		menu._buttons.Add(new ToolbarInfo { _name = "Toolbar_Bag", _paramObj = "bag", onClickAction = p => bagOpened.Add((string)p) });
		var speaker = new GameObject("EffectSpeaker");
		speaker.AddComponent<AudioSource>();
		speaker.AddComponent<EffectSpeaker>()._buttonSound = new AudioClip { name = "button", length = 0.2f };
		// One inactive object with a MeshRenderer is registered under every Wooparoo/<serial>
		// path, so all serials resolve to the same model.
		var model = new GameObject("Wooparoo model");
		model.SetActive(false);
		model.AddComponent<MeshRenderer>();
		foreach (var serialNo in MasterData.data.wooparoos.Keys) {
			Resources.Add("Wooparoo/" + serialNo, model);
		}

		BuildHolyEvolution();
		BuildCommonPopup();
		BuildHolyEvolutionPopup();
	}

	// The player's wooparoos: two in habitat 50, one that cannot evolve, one too young, one in the cave.
	static GameData.Wooparoo[] Owned()
	{
		GameData.data = new GameData();
		GameData.data._mapInfo._wooparooCave = new GameData.WooparooCave();
		var habitat = new GameData.Habitat { dProductionAmount = 120.5 };
		habitat._productionStatus._status = GameData.Habitat.ProductionStatus.Status.Producing;
		GameData.data._mapInfo._habitats[50] = habitat;
		var owned = new[] {
			new GameData.Wooparoo { _instanceId = 1, _serialNo = 1, _name = "Red", _level = 12, _buildingTypeNo = 3001, _buildingId = 50 },
			new GameData.Wooparoo { _instanceId = 2, _serialNo = 2, _name = "Blue", _level = 15, _buildingTypeNo = 3001, _buildingId = 50 },
			new GameData.Wooparoo { _instanceId = 3, _serialNo = 4, _name = "Zap", _level = 20, _buildingTypeNo = 3001, _buildingId = 50 },
			new GameData.Wooparoo { _instanceId = 4, _serialNo = 1, _name = "Tiny", _level = 5, _buildingTypeNo = 3001, _buildingId = 50, _youth = true },
			new GameData.Wooparoo { _instanceId = 5, _serialNo = 3, _name = "Green", _level = 10, _buildingTypeNo = 3002 },
		};
		foreach (var w in owned) {
			(w._buildingTypeNo == 3002 ? GameData.data._mapInfo._wooparooCave._wooparoos : GameData.data._ownedWooparoos)[w._instanceId] = w;
		}
		return owned;
	}

	void BuildHolyEvolution()
	{
		var root = Prefab("UI/UIHolyEvolution");
		var popup = root.AddComponent<UIHolyEvolution>();
		popup._3DObjectShader = Shader.Find("Unlit/Texture");
		// The main block's OnClick handler calls the popup's OnClick method. Its pieces carry the
		// names the popup looks up.
		popup._blockMainUI = Block("MainUI", root, popup, Handler("OnClick", "OnClick"));
		for (int i = 0; i < 10; i++) {
			// Ten count texts in a row at y 420, 60 apart: i = 0 sits at x -270 and i = 9 at x
			// 270.
			Add(popup._blockMainUI, new PatchBlock.Text(), string.Format("BtnAttribute{0}_Count", i), -270 + 60 * i, 420);
		}
		Control(popup._blockMainUI, "Group_Slot1", 0, 300, 300, 40);
		Add(popup._blockMainUI, new PatchBlock.Text(), "Group_Slot1_LevelText", 0, 300);
		Add(popup._blockMainUI, new PatchBlock.Sprite { _atlas = 1, _fill = PatchBlock.Sprite.Fill.Stretch, _width = 30, _height = 30 }, "Group_Slot1_LevelBG", 0, 300);
		Add(popup._blockMainUI, new PatchBlock.Text(), "Group_Slot1_WooparooName", 0, 300);
		// The evolve button sits at (0, -420), the point the tests tap.
		Control(popup._blockMainUI, "BtnHolyEvolution", 0, -420, 160, 50);
		Control(popup._blockMainUI, "BtnClose", 280, 440, 40, 40);
		popup._blockStone3 = Stones(root, popup, "Stone3", 3);
		popup._blockStone4 = Stones(root, popup, "Stone4", 4);

		var table = new GameObject("Table");
		table.transform.SetParent(root.transform);
		table.transform.localPosition = new Vector3(0, -200, 0);
		var tableUI = table.AddComponent<PatchUI>();
		tableUI._extent = new Vector2(600, 200);
		tableUI._clipChildren = true;
		// The table's OnUpdate handler calls the popup's OnCellUpdate.
		Bind(tableUI, popup, Handler("OnUpdate", "OnCellUpdate"));
		table.AddComponent<PatchScrollView>();
		var tableView = table.AddComponent<PatchTableView>();
		tableView._rowHeight = 50;
		tableView._colWidth = 600;
		tableView._colCount = 1;
		var cells = Block("Cells", table, popup, Handler("OnClick", "OnClickCell"));
		// Marked with the Cell usage; clicks in it call the popup's OnClickCell.
		cells.GetComponent<PatchUI>()._usage = PatchUI.Usage.Cell;
		Control(cells, "BtnControl", 0, 0, 600, 48);
		Add(cells, new PatchBlock.Sprite { _fill = PatchBlock.Sprite.Fill.Stretch }, "Picture", -250, 0);
		Add(cells, new PatchBlock.Text(), "NickNameText", -100, 0);
		Add(cells, new PatchBlock.Text(), "TypeNameText", 50, 0);
		Add(cells, new PatchBlock.Text(), "LevelText", 200, 0);
		Add(cells, new PatchBlock.Sprite { _atlas = 1 }, "MarkCave", 260, 0);

		var waiting = Block("Waiting", root, popup);
		Add(waiting, new PatchBlock.Text { _text = "Loading", _string = -1 }, "Text", 0, 0);
		// UIWaitingImage gets the Waiting block, whose text holds the Loading key.
		root.AddComponent<UIWaitingImage>()._block = waiting;
	}

	// The quiz board: size x size stones, each an image controlled by its button.
	PatchBlock Stones(GameObject root, MonoBehaviour popup, string name, int size)
	{
		var block = Block(name, root, popup);
		for (int i = 0; i < size * size; i++) {
			// Cells sit 50 apart around (0, 100), with the row from integer division i / size. For
			// size 3, i = 0 is at (-50, 150) and i = 8 at (50, 50).
			float x = (i % size - (size - 1) / 2f) * 50, y = 100 - (i / size - (size - 1) / 2f) * 50;
			Control(block, "Group" + i, x, y, 44, 44);
			// The image names its button as controller, which is how the tests read a stone's
			// state back from the image.
			Add(block, new PatchBlock.Sprite(), "Group" + i + "_Image", x, y)._frame._controller = "Group" + i;
		}
		return block;
	}

	void BuildCommonPopup()
	{
		var root = Prefab("UI/CommonPopup");
		var popup = root.AddComponent<CommonPopup>();
		popup._block = Block("Block", root, popup, Handler("OnClick", "OnClick"));
		Add(popup._block, new PatchBlock.Text(), "Text", 0, -330);
		Control(popup._block, "BtnOk", 0, -360, 100, 30);
		Control(popup._block, "BtnLeft", -100, -360, 100, 30);
		Control(popup._block, "BtnRight", 100, -360, 100, 30);
	}

	void BuildHolyEvolutionPopup()
	{
		var root = Prefab("UI/UIHolyEvolutionPopup");
		var popup = root.AddComponent<UIHolyEvolutionPopup>();
		popup._block = Block("Block", root, popup, Handler("OnClick", "OnClick"));
		Add(popup._block, new PatchBlock.Text(), "Text", 0, -330);
		Control(popup._block, "BtnOk", 0, -360, 100, 30);
	}

	static GameObject Prefab(string path)
	{
		// Substring(3) drops "UI/", so "UI/CommonPopup" gives the object name CommonPopup. The
		// prefab starts inactive.
		var root = new GameObject(path.Substring(3));
		root.SetActive(false);
		Resources.Add(path, root);
		return root;
	}

	static KeyValuePair<string, string> Handler(string handler, string method) { return new KeyValuePair<string, string>(handler, method); }

	static void Bind(PatchUI ui, MonoBehaviour target, params KeyValuePair<string, string>[] handlers)
	{
		foreach (var handler in handlers) {
			// The handler name must be a PatchUI.Handler member, or Enum.Parse throws. Its value
			// indexes both the target and method arrays.
			int index = (int)Enum.Parse(typeof(PatchUI.Handler), handler.Key);
			ui._targets[index] = target.gameObject;
			ui._methods[index] = handler.Value;
		}
	}

	PatchBlock Block(string name, GameObject parent, MonoBehaviour target, params KeyValuePair<string, string>[] handlers)
	{
		var blockObject = new GameObject(name);
		blockObject.transform.SetParent(parent.transform);
		// A PatchUI is added only when some handler is bound.
		if (handlers.Length > 0) {
			Bind(blockObject.AddComponent<PatchUI>(), target, handlers);
		}
		var block = blockObject.AddComponent<PatchBlock>();
		// One cached render setting: the Unlit/Transparent shader in white.
		block._cached = new[] { new PatchCache.Params { _shader = Shader.Find("Unlit/Transparent"), _color = Color.white } };
		return block;
	}

	T Add<T>(PatchBlock block, T piece, string name, float x, float y) where T : PatchBehaviour.Piece
	{
		// The piece's type name, such as Sprite, Text or Control, picks both its frame type and
		// the list it joins. PatchBlock therefore needs a field named _sprites, _texts or
		// _controls.
		string kind = typeof(T).Name;
		piece._frame = new PatchBehaviour.Frame(++_ids) { _name = name, _position = new Vector3(x, y, 0), _piece = piece, _type = (PatchBehaviour.Type)Enum.Parse(typeof(PatchBehaviour.Type), kind) };
		piece._pivot = TextAnchor.MiddleCenter;
		((IList)typeof(PatchBlock).GetField("_" + kind.ToLower() + "s").GetValue(block)).Add(piece);
		// Every piece's id joins the block's group, and _alloc follows the last id handed out.
		block._groupIds.Add(_ids);
		block._alloc = _ids;
		return piece;
	}

	PatchBlock.Control Control(PatchBlock block, string name, float x, float y, float width, float height)
	{
		return Add(block, new PatchBlock.Control { _type = PatchBlock.Control.Type.Button, _width = width, _height = height }, name, x, y);
	}

	// A tap of the finger at the world point: down, up, lifted, a frame each.
	public void Tap(float x, float y)
	{
		foreach (var phase in new[] { TouchPhase.Began, TouchPhase.Ended }) {
			// Touch positions are in screen pixels, so the world point goes through the UI camera.
			Input.SetTouches(new Touch { fingerId = 0, phase = phase, position = camera.WorldToScreenPoint(new Vector3(x, y, 0)) });
			PlayerLoop.Frame();
		}
		Input.SetTouches();
		PlayerLoop.Frame();
	}

	public void Dispose()
	{
		// Clears the frame callbacks before the server stops.
		PlayerLoop.Clear();
		server.Dispose();
	}
}
