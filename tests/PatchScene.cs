using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

// What a Patch UI scene holds, built as the player builds it: a PatchResources prefab (atlas "ui" 128x64 with maps
// 0: 32x16 at 0,0, 1: 30x30 at 32,0, 2: 48x12 at 64,0; font 0 of height 16; strings), a root with a PatchController and one block.
class PatchScene : IDisposable
{
	public PatchResources resources;
	public GameObject root;
	public PatchBlock block;
	int _ids;

	public PatchScene()
	{
		var prefab = new GameObject("PatchResources");
		// The resources are read from the "PatchResources" prefab, which must exist before the
		// controller is created.
		Resources.Add("PatchResources", prefab);
		resources = prefab.AddComponent<PatchResources>();
		// Map 0 is 32 / 128 = 0.25 wide and 16 / 64 = 0.25 high in UV; the sprite tests rely on
		// these sizes.
		resources._atlases = new List<PatchWorker.Atlas> { new PatchWorker.Atlas("ui", new Vector2(128, 64), new[] { new Rect(0, 0, 32, 16), new Rect(32, 0, 30, 30), new Rect(64, 0, 48, 12) }) };
		resources._localizedAtlases = new List<PatchWorker.Atlas>();
		resources._atlasLocales = new List<int>();
		resources._fonts = new List<PatchFont> { new PatchFont(16, 0, false, "Sans") { _bitmapWidth = 256, _bitmapHeight = 256 } };
		resources._stringKeys = new List<string> { "greeting" };
		resources._strings = new List<string> { "Hello" };
		resources._localizedStrings = new List<string> { "Konnichiwa" };
		// Packs string index 0 into the upper 16 bits and the language into the lower ones.
		resources._stringLocales = new List<int> { 0 << 16 | (int)SystemLanguage.Japanese };
		ULocale.currentLanguage = SystemLanguage.English;
		// Cleared before the controller is made; tests then read PatchWorker.singleton and expect
		// it to hold this scene's atlases.
		PatchWorker.singleton = null;
		root = new GameObject("Patch Controller");
		root.AddComponent<PatchController>();
		block = Block("Block", root.transform);
	}

	// A block on an inactive object under the parent, with the components before it (PatchUI, views), for the test to fill and wake.
	public PatchBlock Block(string name, Transform parent, params Type[] components)
	{
		var blockObject = new GameObject(name);
		// Components added to an inactive object don't wake until it is activated, so the test can
		// fill the block first.
		blockObject.SetActive(false);
		blockObject.transform.SetParent(parent);
		foreach (var type in components) {
			blockObject.AddComponent(type);
		}
		var added = blockObject.AddComponent<PatchBlock>();
		// One cached draw parameter with an unlit transparent shader and white colour.
		added._cached = new[] { new PatchCache.Params { _shader = Shader.Find("Unlit/Transparent"), _color = Color.white } };
		return added;
	}

	// A piece in the (default) block's serialized lists (_sprites, _sprite3s, ... by its class), its frame centred at x, y.
	public T Add<T>(T piece, string name, float x = 0, float y = 0, PatchBlock into = null) where T : PatchBehaviour.Piece
	{
		into = into ?? block;
		// The class name picks both the serialized list ("_" + lower-case name + "s", e.g. Sprite9
		// goes to _sprite9s) and the PatchBehaviour.Type member. A piece class with no matching
		// member makes Enum.Parse throw.
		string kind = typeof(T).Name;
		// Ids come from one counter for the whole scene, so they stay unique across blocks.
		piece._frame = new PatchBehaviour.Frame(++_ids) { _name = name, _position = new Vector3(x, y, 0), _piece = piece, _type = (PatchBehaviour.Type)Enum.Parse(typeof(PatchBehaviour.Type), kind) };
		piece._pivot = TextAnchor.MiddleCenter;
		((IList)typeof(PatchBlock).GetField("_" + kind.ToLower() + "s").GetValue(into)).Add(piece);
		into._groupIds.Add(_ids);
		into._alloc = _ids;
		return piece;
	}

	// Wakes the block and runs a frame; the meshes of the root's active renderer children.
	public Mesh[] Run()
	{
		block.gameObject.SetActive(true);
		PlayerLoop.Frame();
		return Meshes();
	}

	public Mesh[] Meshes()
	{
		// Enumerating a Transform yields its direct children only.
		return root.transform.Select(t => t.GetComponent<MeshFilter>()).Where(f => f != null && f.gameObject.activeSelf).Select(f => f.mesh).ToArray();
	}

	public static IEnumerable<Vector3[]> Quads(Mesh mesh)
	{
		var vertices = mesh.vertices;
		// The mesh is built of quads of 4 vertices each.
		for (int i = 0; i < vertices.Length; i += 4) {
			yield return vertices.Skip(i).Take(4).ToArray();
		}
	}

	public void Dispose()
	{
		// The player loop is cleared so objects from this scene don't run in the next test.
		PlayerLoop.Clear();
		ULocale.currentLanguage = SystemLanguage.English;
	}
}

// The interactive part of a scene: the camera (1 pixel a world unit on a 640x960 screen), a finger fed to Input
// frame by frame, and the handler object whose methods PatchUI binds by name; it records what they receive.
class PatchInputScene : PatchScene
{
	public Camera camera;
	public PatchEvents events;

	public PatchInputScene()
	{
		Screen.SetResolution(640, 960, false);
		camera = new GameObject("Camera").AddComponent<Camera>();
		// Half of the 960-pixel height: one world unit per pixel, with world (0, 0) at the screen
		// centre.
		camera.orthographicSize = 480;
		camera.transform.localPosition = new Vector3(0, 0, -100);
		events = new GameObject("Events").AddComponent<PatchEvents>();
	}

	public void Bind(PatchUI ui, params PatchUI.Handler[] handlers)
	{
		foreach (var handler in handlers) {
			// The handler's enum value is the slot; its name is the method looked up, so
			// PatchEvents needs a method of each bound handler's name.
			ui._targets[(int)handler] = events.gameObject;
			ui._methods[(int)handler] = handler.ToString();
		}
	}

	// One frame per point: the finger goes down on the first, moves through the others and lifts on the last; then a frame without it.
	public void Finger(params Vector3[] path)
	{
		for (int i = 0; i < path.Length; ++i) {
			Touch(i == 0 ? TouchPhase.Began : i == path.Length - 1 ? TouchPhase.Ended : TouchPhase.Moved, path[i]);
		}
		// The extra empty frame lets the lift be handled before the next touch begins.
		Input.SetTouches();
		PlayerLoop.Frame();
	}

	public void Touch(TouchPhase phase, Vector3 point)
	{
		Input.SetTouches(new Touch { fingerId = 0, phase = phase, position = camera.WorldToScreenPoint(point) });
		PlayerLoop.Frame();
	}

	// Down at from, moves in equal steps to to, lifts there.
	public static Vector3[] Line(Vector3 from, Vector3 to, int moves)
	{
		// moves + 2 points, with the fraction clamped at 1, so the last two are both at to. With 3
		// moves: from, 1/3, 2/3, to, to.
		return Enumerable.Range(0, moves + 2).Select(i => from + (to - from) * Mathf.Min((float)i / moves, 1)).ToArray();
	}
}

public class PatchEvents : MonoBehaviour
{
	public List<string> fired = new List<string>();

	public void OnClick(PatchUI.EventArgs e) { Record(e); }
	public void OnChange(PatchUI.EventArgs e) { Record(e); }
	public void OnUpdate(PatchUI.EventArgs e) { Record(e); }
	public void OnReuseCell(PatchUI.EventArgs e) { Record(e); }
	public void OnTransit(PatchUI.EventArgs e) { Record(e); }

	void Record(PatchUI.EventArgs e)
	{
		var control = e as PatchUI.ControlArgs;
		var cell = e as PatchUI.CellArgs;
		var transit = e as PatchUI.TransitArgs;
		// ContentArgs is tested first and records only the handler name. Control events add name
		// and value, cells their row, transits their value.
		fired.Add(e._handler + (e is PatchUI.ContentArgs ? "" : control != null ? " " + control.name + " " + control.value : cell != null ? " " + cell._cell._row : transit != null ? " " + transit._value : ""));
	}
}
