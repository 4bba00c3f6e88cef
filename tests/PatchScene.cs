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
		Resources.Add("PatchResources", prefab);
		resources = prefab.AddComponent<PatchResources>();
		resources._atlases = new List<PatchWorker.Atlas> { new PatchWorker.Atlas("ui", new Vector2(128, 64), new[] { new Rect(0, 0, 32, 16), new Rect(32, 0, 30, 30), new Rect(64, 0, 48, 12) }) };
		resources._localizedAtlases = new List<PatchWorker.Atlas>();
		resources._atlasLocales = new List<int>();
		resources._fonts = new List<PatchFont> { new PatchFont(16, 0, false, "Sans") { _bitmapWidth = 256, _bitmapHeight = 256 } };
		resources._stringKeys = new List<string> { "greeting" };
		resources._strings = new List<string> { "Hello" };
		resources._localizedStrings = new List<string> { "Konnichiwa" };
		resources._stringLocales = new List<int> { 0 << 16 | (int)SystemLanguage.Japanese };
		ULocale.currentLanguage = SystemLanguage.English;
		PatchWorker.singleton = null;
		root = new GameObject("Patch Controller");
		root.AddComponent<PatchController>();
		var blockObject = new GameObject("Block");
		blockObject.SetActive(false);
		blockObject.transform.SetParent(root.transform);
		block = blockObject.AddComponent<PatchBlock>();
		block._cached = new[] { new PatchCache.Params { _shader = Shader.Find("Unlit/Transparent"), _color = Color.white } };
	}

	// A piece in the block's serialized lists (_sprites, _sprite3s, ... by its class), its frame centred at x, y.
	public T Add<T>(T piece, string name, float x = 0, float y = 0) where T : PatchBehaviour.Piece
	{
		string kind = typeof(T).Name;
		piece._frame = new PatchBehaviour.Frame(++_ids) { _name = name, _position = new Vector3(x, y, 0), _piece = piece, _type = (PatchBehaviour.Type)Enum.Parse(typeof(PatchBehaviour.Type), kind) };
		piece._pivot = TextAnchor.MiddleCenter;
		((IList)typeof(PatchBlock).GetField("_" + kind.ToLower() + "s").GetValue(block)).Add(piece);
		block._groupIds.Add(_ids);
		block._alloc = _ids;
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
		return root.transform.Select(t => t.GetComponent<MeshFilter>()).Where(f => f != null && f.gameObject.activeSelf).Select(f => f.mesh).ToArray();
	}

	public static IEnumerable<Vector3[]> Quads(Mesh mesh)
	{
		var vertices = mesh.vertices;
		for (int i = 0; i < vertices.Length; i += 4) {
			yield return vertices.Skip(i).Take(4).ToArray();
		}
	}

	public void Dispose()
	{
		PlayerLoop.Clear();
		ULocale.currentLanguage = SystemLanguage.English;
	}
}
