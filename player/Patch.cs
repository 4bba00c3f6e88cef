// The Patch UI scene: what the editor would have saved (a PatchResources prefab with an atlas, a font and strings,
// a root with a PatchController, a block of pieces), run for frames; prints the meshes the root draws and the laid-out text.
using System;
using System.Linq;
using UnityEngine;
using Frame = PatchBehaviour.Frame;

static partial class Program
{
	static void PatchScene()
	{
		Console.WriteLine("== Patch UI");
		var resources = new GameObject("PatchResources");
		Resources.Add("PatchResources", resources);
		var data = resources.AddComponent<PatchResources>();
		// maps: 0 a 32x16 sprite, 1 a 30x30 frame for 9-slice, 2 a 48x12 bar for 3-slice
		data._atlases = new[] { new PatchWorker.Atlas("ui", new Vector2(128, 64), new[] { new Rect(0, 0, 32, 16), new Rect(32, 0, 30, 30), new Rect(64, 0, 48, 12) }) }.ToList();
		data._localizedAtlases = new System.Collections.Generic.List<PatchWorker.Atlas>();
		data._atlasLocales = new System.Collections.Generic.List<int>();
		data._fonts = new[] { new PatchFont(16, 0, false, "Sans") { _bitmapWidth = 256, _bitmapHeight = 256 } }.ToList();
		data._stringKeys = new[] { "greeting" }.ToList();
		data._strings = new[] { "Hello" }.ToList();
		data._localizedStrings = new[] { "Konnichiwa" }.ToList();
		data._stringLocales = new[] { 0 << 16 | (int)SystemLanguage.Japanese }.ToList();
		PatchWorker.singleton = null;
		ULocale.currentLanguage = SystemLanguage.English;

		var root = new GameObject("Patch Controller");
		var controller = root.AddComponent<PatchController>();
		var fps = root.AddComponent<PatchFPS>();
		Console.WriteLine("bootstrap: PatchController.singleton " + (PatchController.singleton == controller ? "is" : "is not") + " the root, worker " + (PatchBehaviour._worker != null ? "ready" : "missing"));

		var blockObject = new GameObject("Block");
		blockObject.SetActive(false);
		blockObject.transform.SetParent(root.transform);
		var block = blockObject.AddComponent<PatchBlock>();
		block._cached = new[] { new PatchCache.Params { _shader = Shader.Find("Unlit/Transparent Colored"), _color = Color.white } };
		var button = AddPiece(block, new PatchBlock.Control(), "button", 0, -100);
		button._type = PatchBlock.Control.Type.Button;
		button._width = 64;
		button._height = 24;
		button._colors[0] = new Color32(255, 255, 255, 255);
		button._colors[1] = new Color32(255, 200, 0, 255);
		var progress = AddPiece(block, new PatchBlock.Control(), "progress", 0, -140);
		progress._type = PatchBlock.Control.Type.ProgressBar;
		progress._width = 96;
		progress._height = 12;
		progress._value = 0.25f;
		var sprite = AddPiece(block, new PatchBlock.Sprite(), "sprite", -100, 100);
		var stretched = AddPiece(block, new PatchBlock.Sprite { _fill = PatchBlock.Sprite.Fill.Stretch, _width = 64, _height = 40 }, "stretched", -40, 100);
		var tiled = AddPiece(block, new PatchBlock.Sprite { _fill = PatchBlock.Sprite.Fill.Tile, _width = 80, _height = 16 }, "tiled", 40, 100);
		var flipped = AddPiece(block, new PatchBlock.Sprite { _flip = Patch.Flip.X }, "flipped", 120, 100);
		var bar = AddPiece(block, new PatchBlock.Sprite3 { _map = 2, _cap = new Vector2(8, 8), _width = 120, _height = 12 }, "3-slice", 0, 60);
		var panel = AddPiece(block, new PatchBlock.Sprite9 { _map = 1, _edge = new Vector4(8, 8, 8, 8), _width = 100, _height = 60 }, "9-slice", 0, 0);
		var text = AddPiece(block, new PatchBlock.Text { _text = "A <b>bold</b> word, <c=red>red</c> and <h=20>big</h> words wrap here", _width = 120, _wordWrap = true, _lineLimit = 2 }, "text", 0, -40);
		var greeting = AddPiece(block, new PatchBlock.Text { _string = 0 }, "greeting", 0, -70);
		var drawn = AddPiece(block, new PatchBlock.Draw { _text = "Score 100", _fillColor = Color.yellow }, "drawn", 100, -70);
		var label = AddPiece(block, new PatchBlock.Sprite { _map = 0 }, "button face", 0, 0);
		label._frame._controller = "button";
		label._frame._states = Frame.State.Overlay;
		var fill = AddPiece(block, new PatchBlock.Sprite3 { _map = 2, _cap = new Vector2(4, 4), _width = 96, _height = 12 }, "progress fill", 0, 0);
		fill._frame._controller = "progress";
		blockObject.SetActive(true);

		for (int i = 0; i < 90; ++i) {
			PlayerLoop.Frame();
		}
		PrintRenderers(root);
		PrintText("text", text._patch);
		PrintText("greeting", greeting._patch);
		Console.WriteLine("draw: \"" + drawn.text + "\" printed into a " + drawn._atlas._size.x + "x" + drawn._atlas._size.y + " texture, shown " + drawn._width + "x" + drawn._height);

		block.controls.Invalidate("button", state: Frame.State.Highlighted);
		block.controls.Invalidate("progress", value: 0.75f);
		PlayerLoop.Frame();
		Console.WriteLine("button highlighted: face colour " + FirstColor(label._frame) + "; progress at 0.75: fill parts " + string.Join(", ", new[] { fill._patch._leftCap, fill._patch._middleStretch, fill._patch._rightCap }.Select(p => p._width)));

		ULocale.currentLanguage = SystemLanguage.Japanese;
		PatchWorker.Instantiate();
		block.Reset();
		PlayerLoop.Frame();
		PrintText("greeting (Japanese)", greeting._patch);
		Console.WriteLine("PatchFPS: " + fps._fps.ToString("0.0") + " fps");
		PlayerLoop.Clear();
		ULocale.currentLanguage = SystemLanguage.English;
	}

	static int _pieceIds;

	// A frame of the block's default group holding the piece, as the block's serialized lists keep them.
	static T AddPiece<T>(PatchBlock block, T piece, string name, float x, float y) where T : PatchBehaviour.Piece
	{
		var frame = new Frame(++_pieceIds) { _name = name, _position = new Vector3(x, y, 0), _piece = piece };
		piece._frame = frame;
		piece._pivot = TextAnchor.MiddleCenter;
		if (piece is PatchBlock.Control) { frame._type = PatchBehaviour.Type.Control; block._controls.Add(piece as PatchBlock.Control); }
		if (piece is PatchBlock.Sprite) { frame._type = PatchBehaviour.Type.Sprite; block._sprites.Add(piece as PatchBlock.Sprite); }
		if (piece is PatchBlock.Sprite3) { frame._type = PatchBehaviour.Type.Sprite3; block._sprite3s.Add(piece as PatchBlock.Sprite3); }
		if (piece is PatchBlock.Sprite9) { frame._type = PatchBehaviour.Type.Sprite9; block._sprite9s.Add(piece as PatchBlock.Sprite9); }
		if (piece is PatchBlock.Text) { frame._type = PatchBehaviour.Type.Text; block._texts.Add(piece as PatchBlock.Text); }
		if (piece is PatchBlock.Draw) { frame._type = PatchBehaviour.Type.Draw; block._draws.Add(piece as PatchBlock.Draw); }
		block._groupIds.Add(frame._id);
		block._alloc = _pieceIds;
		return piece;
	}

	static void PrintRenderers(GameObject root)
	{
		foreach (Transform child in root.transform) {
			var filter = child.GetComponent<MeshFilter>();
			if (filter == null || !child.gameObject.activeSelf) {
				continue;
			}
			var mesh = filter.mesh;
			var texture = child.GetComponent<MeshRenderer>().material.mainTexture;
			Console.WriteLine(child.name + ": " + mesh.vertexCount / 4 + " quads, " + mesh.triangles.Length / 3 + " triangles, texture " + texture.name + " " + texture.width + "x" + texture.height);
			var vertices = mesh.vertices;
			var uv = mesh.uv;
			for (int i = 0; i < Math.Min(4, vertices.Length); ++i) {
				Console.WriteLine("  v" + i + " " + vertices[i] + " uv " + uv[i].x.ToString("0.000") + "," + uv[i].y.ToString("0.000"));
			}
			Console.WriteLine("  colours: " + string.Join(", ", mesh.colors32.GroupBy(c => c.ToString()).Select(g => g.Key + " x" + g.Count())));
		}
	}

	static void PrintText(string name, StringPatch patch)
	{
		Console.WriteLine(name + ": " + patch._lineCount + " lines, extent " + patch._extent);
		for (int l = 0; l < patch._lineCount; ++l) {
			var line = patch._lines[l];
			var chars = line._letters.Take(line._count).Select(letter => (char)letter._mapped._character).ToArray();
			Console.WriteLine("  \"" + new string(chars) + "\" width " + line._rect.width + " fonts " + string.Join("", line._letters.Take(line._count).Select(letter => letter._word._font)));
		}
	}

	static Color32 FirstColor(Frame frame)
	{
		return frame._patched._colors[0];
	}
}
