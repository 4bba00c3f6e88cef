/*
 * These are xUnit tests that build blocks into a PatchScene, run it, and check the resulting mesh
 * quads, UVs, vertex colours, text lines and atlases. Tests that check later changes call
 * Invalidate or Reset and then PlayerLoop.Frame, so the change is applied before the assertions
 * run. Box and Text turn quads and text lines into plain values that can be compared. Several
 * tests also use static state: the worker and controller singletons, PatchBehaviour._preupdaters,
 * PatchUI._lateUpdated, ULocale.currentLanguage and CultureInfo.CurrentCulture.
 */
using System.Collections;
using System.Linq;
using UnityEngine;
using Xunit;
using State = PatchBehaviour.Frame.State;

public class PatchTests
{
	// x min, x max, y min, y max of a quad
	static float[] Box(Vector3[] quad)
	{
		// Tests find a quad by index 0 (its left edge) or index 2 (its bottom edge), so this order
		// must not change.
		return new[] { quad.Min(v => v.x), quad.Max(v => v.x), quad.Min(v => v.y), quad.Max(v => v.y) };
	}

	static string Text(StringPatch patch, int line)
	{
		var l = patch._lines[line];
		// Only the first _count letters belong to the line. Each letter is turned back into the
		// character its map entry stores.
		return new string(l._letters.Take(l._count).Select(letter => (char)letter._mapped._character).ToArray());
	}

	[Fact]
	public void SpritesAreDrawnAsQuadsOfTheirMapStretchedTiledAndFlipped()
	{
		using (var scene = new PatchScene()) {
			// The plain sprite at (10,20) ends up with the box -6..26 by 12..28, which is 32 wide
			// and 16 tall around its position.
			scene.Add(new PatchBlock.Sprite(), "plain", 10, 20);
			scene.Add(new PatchBlock.Sprite { _fill = PatchBlock.Sprite.Fill.Stretch, _width = 64, _height = 40 }, "stretched", 100, 100);
			scene.Add(new PatchBlock.Sprite { _flip = Patch.Flip.X }, "flipped", 200, 0);
			scene.Add(new PatchBlock.Sprite { _fill = PatchBlock.Sprite.Fill.Tile, _width = 80, _height = 16 }, "tiled", 0, -50);
			var mesh = scene.Run().Single();
			var quads = PatchScene.Quads(mesh).ToList();
			var uv = mesh.uv;
			// There are six quads: the plain, stretched and flipped sprites make one each, and the
			// 80-wide tiled sprite makes three.
			Assert.Equal(6, quads.Count);
			// Each quad has 4 vertices and 6 indices, so the index count is vertexCount/2*3.
			Assert.Equal(mesh.vertexCount / 2 * 3, mesh.triangles.Length);

			// The mesh order of the quads is not asserted, so each sprite's quad is found by its
			// left edge.
			int plain = quads.FindIndex(q => Box(q)[0] == -6);
			Assert.Equal(new float[] { -6, 26, 12, 28 }, Box(quads[plain]));
			Assert.Equal(new[] { new Vector2(0, .75f), new Vector2(.25f, .75f), new Vector2(.25f, 1), new Vector2(0, 1) }, uv.Skip(plain * 4).Take(4));
			// The stretched sprite is 64x40 at (100,100), giving 68..132 by 80..120. It has the
			// same UVs as the plain sprite, so stretching changes only the geometry.
			int stretched = quads.FindIndex(q => Box(q)[0] == 68);
			Assert.Equal(new float[] { 68, 132, 80, 120 }, Box(quads[stretched]));
			Assert.Equal(uv.Skip(plain * 4).Take(4), uv.Skip(stretched * 4).Take(4));
			// The flipped sprite at x 200 starts at 184. Its UVs are the plain ones with the two x
			// values swapped.
			int flipped = quads.FindIndex(q => Box(q)[0] == 184);
			Assert.Equal(new[] { new Vector2(.25f, .75f), new Vector2(0, .75f), new Vector2(0, 1), new Vector2(.25f, 1) }, uv.Skip(flipped * 4).Take(4));

			// The tiled sprite is 16 tall at y -50, so its bottom is -58. Its tiles are sorted
			// left to right.
			var tiles = Enumerable.Range(0, quads.Count).Where(i => Box(quads[i])[2] == -58).OrderBy(i => Box(quads[i])[0]).ToList();
			// An 80-wide fill from -40 to 40 splits into 32-wide tiles at -40..-8 and -8..24, plus
			// a 16-wide remainder at 24..40.
			Assert.Equal(new float[] { -40, -8, -8, 24, 24, 40 }, tiles.SelectMany(i => Box(quads[i]).Take(2)));
			// The 16-wide remainder covers half of a 0.25-wide tile, so its largest u is 0.125.
			Assert.Equal(.125f, uv.Skip(tiles[2] * 4).Take(4).Max(v => v.x), 4);
		}
	}

	[Fact]
	public void NineSliceKeepsItsCornersAndThreeSliceItsCaps()
	{
		using (var scene = new PatchScene()) {
			scene.Add(new PatchBlock.Sprite9 { _map = 1, _edge = new Vector4(8, 8, 8, 8), _width = 100, _height = 60 }, "panel");
			scene.Add(new PatchBlock.Sprite3 { _map = 2, _cap = new Vector2(8, 8), _width = 120, _height = 12 }, "bar", 0, 60);
			var mesh = scene.Run().Single();
			var boxes = PatchScene.Quads(mesh).Select(Box).ToList();
			Assert.Equal(12, boxes.Count);

			// A 100x60 panel with 8-unit edges gives the column bounds -50,-42,42,50 and the row
			// bounds -30,-22,22,30.
			var xs = new[] { -50f, -42f, 42f, 50f };
			var ys = new[] { -30f, -22f, 22f, 30f };
			var nine = from y in Enumerable.Range(0, 3) from x in Enumerable.Range(0, 3) select string.Join(",", xs[x], xs[x + 1], ys[y], ys[y + 1]);
			// Every nine-slice piece has its bottom at 22 or lower, while the bar's bottom is at
			// 54. Boxes are joined into strings and sorted so the check does not depend on quad
			// order.
			Assert.Equal(nine.OrderBy(b => b), boxes.Where(b => b[2] < 54).Select(b => string.Join(",", b)).OrderBy(b => b));
			var three = boxes.Where(b => b[2] == 54).OrderBy(b => b[0]).ToList();
			// The 120-wide bar has 8-unit caps at each end, and the middle piece stretches across
			// -52..52.
			Assert.Equal(new float[] { -60, -52, -52, 52, 52, 60 }, three.SelectMany(b => b.Take(2)));
			Assert.All(three, b => Assert.Equal(66, b[3]));
		}
	}

	[Fact]
	public void MarkupBecomesEscapesWithFontsColoursAndAlignment()
	{
		using (var scene = new PatchScene()) {
			PatchWorker.Instantiate();
			PatchForms.Escape[] escapes;
			var colors = new Color32[0];
			var fonts = new System.Collections.Generic.List<int>();
			string formed = PatchForms.Parse("A<b>B</b><h=20>C</h><c=ff0000ff>D</c><n>E</n>x<<y<b>F</b>", PatchBehaviour._worker._fonts[0], out escapes, ref colors, fonts);

			Assert.Equal("A\uFFFFB\uFFFE\uFFFFC\uFFFE\uFFFFD\uFFFE\uFFFFE\uFFFEx<y\uFFFFF\uFFFE", formed);
			// There is one escape for each opening tag, in the order of the text: b, h, c, n, b.
			Assert.Equal(new[] { PatchForms.Style.Font, PatchForms.Style.Font, PatchForms.Style.Color, PatchForms.Style.Align, PatchForms.Style.Font }, escapes.Select(e => e._style));
			var bold = PatchBehaviour._worker._fonts[escapes[0]._value];
			var big = PatchBehaviour._worker._fonts[escapes[1]._value];
			Assert.True(bold._bold && bold._height == 16);
			Assert.True(!big._bold && big._height == 20);
			// Both <b> tags resolve to the same font index, and fonts lists each new font once, in
			// order of first use.
			Assert.Equal(escapes[0]._value, escapes[4]._value);
			Assert.Equal(new[] { escapes[0]._value, escapes[1]._value }, fonts);
			Assert.Equal(1, escapes[2]._value);
			Assert.Equal(new Color32(255, 0, 0, 255), colors.Single());
			Assert.Equal((int)PatchForms.Align.Center, escapes[3]._value);
		}
	}

	[Fact]
	public void TextWrapsAtWordsAndEndsTheLastAllowedLineWithDots()
	{
		using (var scene = new PatchScene()) {
			var wrapped = scene.Add(new PatchBlock.Text { _text = "one two three four five six", _width = 100, _wordWrap = true, _lineLimit = 2 }, "wrapped");
			var cut = scene.Add(new PatchBlock.Text { _text = "one two three four five six", _width = 100 }, "cut", 0, 50);
			var lines = scene.Add(new PatchBlock.Text { _text = "one\ntwo" }, "lines", 0, -50);
			scene.Run();

			Assert.Equal(2, wrapped._patch._lineCount);
			// With word wrap, the first line keeps its trailing space.
			Assert.Equal("one two ", Text(wrapped._patch, 0));
			Assert.StartsWith("three", Text(wrapped._patch, 1));
			// Text is left over after the second allowed line, so that line ends in dots.
			Assert.EndsWith("...", Text(wrapped._patch, 1));
			Assert.True(wrapped._patch._lines[0]._rect.width <= 100);
			Assert.Equal(3, cut._patch._lineCount);
			// Without word wrap, the lines break inside words, 11 characters per line at this
			// width.
			Assert.Equal("ee four fiv", Text(cut._patch, 1));
			Assert.Equal("one two thr", Text(cut._patch, 0));
			// The newline splits the text into two lines and does not appear in either line.
			Assert.Equal(new[] { "one", "two" }, new[] { Text(lines._patch, 0), Text(lines._patch, 1) });
		}
	}

	[Fact]
	public void ASpriteKeepsTheAtlasItsBlockStoredByName()
	{
		using (var scene = new PatchScene()) {
			PatchWorker.singleton._atlases.Add(new PatchWorker.Atlas("icons", new Vector2(64, 64), new[] { new Rect(0, 0, 16, 16) }));
			scene.block._atlasNames = new System.Collections.Generic.List<string> { "icons" };
			var icon = scene.Add(new PatchBlock.Sprite(), "icon");
			scene.Run();
			// After Run, the sprite's _atlas has been resolved to 1 from the block's atlas name
			// list.
			Assert.Equal(1, icon._atlas);
		}
	}

	[Fact]
	public void AFontFillingAFreedTextureKeepsTheTexturesAfterIt()
	{
		using (var scene = new PatchScene()) {
			PatchWorker.Instantiate();
			var worker = PatchBehaviour._worker;
			int index = worker.FindFont(16, 0, false, "Tiny");
			// A 20x20 bitmap is used for the font so that only a few characters fit in each
			// texture.
			worker._fonts[index]._bitmapWidth = worker._fonts[index]._bitmapHeight = 20;
			var font = worker.LoadFont(index);
			// Each put maps a character, sorts it into the atlas and raises its count.
			System.Func<char, PatchFont.CharMap> put = c => { var map = font.MapChar(c); font.SortChar(map); map._count++; return map; };
			put('a'); put('b');
			var c1 = put('c');
			font.RemoveTexture(0);
			put('d'); put('e');
			var f = put('f');
			Assert.Equal(2, font._charAtlas._textures.Length);
			// c1's count was raised, so its slot must not be given to 'f' after texture 0 is
			// freed.
			Assert.False(f._texture == c1._texture && f._offset == c1._offset);
		}
	}

	[Fact]
	public void PiecesUnderAControlTakeTheColourOfItsStateAndShowInTheirStates()
	{
		using (var scene = new PatchScene()) {
			var button = scene.Add(new PatchBlock.Control { _type = PatchBlock.Control.Type.Button, _width = 32, _height = 16 }, "button");
			button._colors[1] = new Color32(255, 200, 0, 255);
			var face = scene.Add(new PatchBlock.Sprite(), "face");
			face._frame._controller = "button";
			face._frame._states = State.Overlay;
			var mark = scene.Add(new PatchBlock.Sprite(), "mark");
			mark._frame._controller = "button";
			mark._frame._states = State.Highlighted;
			var mesh = scene.Run().Single();
			// Before any state change, the face takes the control's first colour, which is white.
			Assert.Equal(new Color32(255, 255, 255, 255), face._frame._patched._colors[0]);
			// A zero transform shows that the mark is hidden while the button is not highlighted.
			Assert.Equal(Matrix4x4.zero, mark._frame._transform);

			scene.block.controls.Invalidate("button", state: State.Highlighted);
			PlayerLoop.Frame();
			Assert.Equal(new Color32(255, 200, 0, 255), face._frame._patched._colors[0]);
			Assert.Equal(new Color32(255, 255, 255, 255), mark._frame._patched._colors[0]);
			// Once the button is highlighted, the mark is the last quad and is drawn at the
			// button's 32x16 size.
			Assert.Equal(new float[] { -16, 16, -8, 8 }, Box(PatchScene.Quads(mesh).Last()));
			// Only the face's one quad has the highlight colour, which is 4 vertices with green
			// 200.
			Assert.Equal(4, mesh.colors32.Count(c => c.g == 200));

			scene.block.gameObject.AddComponent<PatchUI>();
			var fade = scene.block.gameObject.AddComponent<PatchTransition>();
			var group = scene.block._groups[0];
			fade.Begin("fade", new Color(1, 1, 1, 0.5f), 0.1f, 2, 2, group, group._frames.IndexOf(button._frame));
			// The state alternates each frame, and i=11 leaves it highlighted at the end.
			for (int i = 0; i < 12; ++i) {
				scene.block.controls.Invalidate("button", state: i % 2 == 0 ? State.Background : State.Highlighted);
				PlayerLoop.Frame();
			}
			Assert.Equal(new Color32(255, 255, 255, 255), button._frame._color);
			// The fade leaves the button frame white, while the face keeps the highlight colour at
			// half alpha, stored as 128.
			Assert.Equal(new Color32(255, 200, 0, 128), face._frame._patched._colors[0]);
		}
	}

	[Fact]
	public void StringsFollowTheLanguageOfULocale()
	{
		using (var scene = new PatchScene()) {
			// String index 0 is read as the "greeting" key.
			var greeting = scene.Add(new PatchBlock.Text { _string = 0 }, "greeting");
			scene.Run();
			Assert.Equal("Hello", Text(greeting._patch, 0));

			ULocale.currentLanguage = SystemLanguage.Japanese;
			// The worker is instantiated again so that the string table follows the new language.
			PatchWorker.Instantiate();
			Assert.Equal("Konnichiwa", PatchBehaviour._worker.StringForKey("greeting"));
			// Reset followed by a frame rebuilds the text block with the new string.
			scene.block.Reset();
			PlayerLoop.Frame();
			Assert.Equal("Konnichiwa", Text(greeting._patch, 0));

			ULocale.currentLanguage = SystemLanguage.Thai;
			PatchWorker.Instantiate();
			// With Thai selected, the text reads "Hello" again, the same as the first run.
			Assert.Equal("Hello", greeting.text);
		}
	}

	[Fact]
	public void DrawPrintsItsTextIntoATextureAndAnEmptyTextDrawsNothing()
	{
		using (var scene = new PatchScene()) {
			var draw = scene.Add(new PatchBlock.Draw { _text = "Hi", _fillColor = Color.yellow }, "score");
			var mesh = scene.Run().Single();
			var texture = draw._atlas._textures[0];
			// "Hi" is drawn as a single quad.
			Assert.Equal(1, mesh.vertexCount / 4);
			Assert.Equal(new Vector2(texture.width, texture.height), draw._atlas._size);
			// The block's width and height are each one less than the texture's.
			Assert.Equal(new Vector2(texture.width - 1, texture.height - 1), new Vector2(draw._width, draw._height));
			// Color.yellow shows up in the texture as (255,235,4,255).
			Assert.Contains(new Color32(255, 235, 4, 255), texture.GetPixels32());

			scene.block.draws.Invalidate("score", text: "");
			PlayerLoop.Frame();
			Assert.Equal("", draw.text);
			// Setting the text to empty leaves no mesh.
			Assert.Empty(scene.Meshes());
		}
	}

	/// <summary>
	/// Each step adds one to counter[0] and then yields, so the count equals the number of steps
	/// taken.
	/// </summary>
	static IEnumerator Count(int[] counter)
	{
		while (true) {
			counter[0]++;
			yield return null;
		}
	}

	[Fact]
	public void APreupdaterHandleStaysValidWhenAnotherStops()
	{
		// The static list is cleared so that preupdaters left by other tests are not stepped here.
		PatchBehaviour._preupdaters.Clear();
		var a = new int[1];
		var b = new int[1];
		int first = PatchBehaviour.StartPreupdater(Count(a));
		int second = PatchBehaviour.StartPreupdater(Count(b));
		PatchBehaviour.StopPreupdater(first);
		PlayerLoop.Frame();
		PatchUI.UpdateAll();
		PatchBehaviour.StopPreupdater(second);
		PlayerLoop.Frame();
		PatchUI.UpdateAll();
		// The first preupdater never ran. The second ran exactly once, which shows its handle
		// still referred to it after the first was stopped.
		Assert.Equal(new[] { 0, 1 }, new[] { a[0], b[0] });
	}

	[Fact]
	public void PatchFpsCountsFramesPerSecondOfGameTime()
	{
		var counter = new GameObject("FPS").AddComponent<PatchFPS>();
		for (int i = 0; i < 100; ++i) {
			PlayerLoop.Frame(1f / 30f);
		}
		// 100 frames of 1/30 s give 30 frames per second, checked to zero decimal places.
		Assert.Equal(30f, counter._fps, 0);
		PlayerLoop.Clear();
	}

	[Fact]
	public void ASecondPatchControllerRemovesItself()
	{
		using (var scene = new PatchScene()) {
			var first = scene.root.GetComponent<PatchController>();
			var second = new GameObject("Other").AddComponent<PatchController>();
			Assert.Same(first, PatchController.singleton);
			// Unity compares a destroyed component equal to null even though the reference is
			// still held, so == is used here.
			Assert.True(second == null);
			Assert.Same(PatchWorker.singleton, PatchBehaviour._worker);
		}
	}

	[Fact]
	public void TilesMovedUnderAClipGetTheUVOfTheirNewClippedPart()
	{
		using (var scene = new PatchScene()) {
			var clip = new GameObject("Clip");
			clip.transform.SetParent(scene.root.transform);
			var clipUI = clip.AddComponent<PatchUI>();
			// A 40-wide extent clips to -20..20.
			clipUI._extent = new Vector2(40, 40);
			clipUI._clipChildren = true;
			var block = scene.Block("Tiles", clip.transform, typeof(PatchUI));
			scene.Add(new PatchBlock.Sprite { _fill = PatchBlock.Sprite.Fill.Tile, _width = 80, _height = 16 }, "tiled", 0, 0, block);
			block.gameObject.SetActive(true);
			scene.Run();
			// Moving the tiles by 4 gives a first tile spanning -36..-4, which is clipped to
			// -20..-4.
			block.sprites.Invalidate("tiled", position: new Vector3(4, 0, 0));
			PlayerLoop.Frame();
			var mesh = scene.Meshes().Single();
			int left = PatchScene.Quads(mesh).ToList().FindIndex(q => Box(q)[0] == -20);
			// The clip removes 16 of that tile's 32 units, so u starts at 16/32*0.25 = 0.125.
			Assert.Equal(.125f, mesh.uv.Skip(left * 4).Take(4).Min(v => v.x), 4);
		}
	}

	[Fact]
	public void QueuedPanelsAreAllUpdatedInTheFrame()
	{
		using (var scene = new PatchScene()) {
			scene.Run();
			// This drains any panels queued by Run, so the queue holds only the new panels.
			PatchUI.UpdateAll();
			var panels = Enumerable.Range(0, 3).Select(i => new GameObject("Panel " + i).AddComponent<PatchUI>()).ToList();
			// Each new PatchUI queues itself, in creation order.
			Assert.Equal(panels, PatchUI._lateUpdated);
			PatchUI.UpdateAll();
			Assert.Empty(PatchUI._lateUpdated);
		}
	}

	[Fact]
	public void ColourFloatsParseAlikeInEveryCulture()
	{
		var culture = System.Globalization.CultureInfo.CurrentCulture;
		var comma = (System.Globalization.CultureInfo)System.Globalization.CultureInfo.InvariantCulture.Clone();
		// Under this culture a comma is the decimal separator, which would clash with the commas
		// between colour components.
		comma.NumberFormat.NumberDecimalSeparator = ",";
		comma.NumberFormat.NumberGroupSeparator = ".";
		using (var scene = new PatchScene()) {
			PatchWorker.Instantiate();
			PatchForms.Escape[] escapes;
			var colors = new Color32[0];
			System.Globalization.CultureInfo.CurrentCulture = comma;
			try {
				PatchForms.Parse("<c=1,0.5,0,1>D</c><c=0,0,1>E</c>", PatchBehaviour._worker._fonts[0], out escapes, ref colors, new System.Collections.Generic.List<int>());
			} finally {
				System.Globalization.CultureInfo.CurrentCulture = culture;
			}
			// 0.5 is read as 127. A colour with three components gets alpha 255, and both colours
			// are stored in the order they appear.
			Assert.Equal(new[] { new Color32(255, 127, 0, 255), new Color32(0, 0, 255, 255) }, colors);
		}
	}
}
