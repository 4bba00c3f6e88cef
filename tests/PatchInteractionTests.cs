/*
 * Drives Patch UI through simulated touches and player-loop frames, then checks the handler calls
 * that were recorded, control values, table cells, scrolling, keyboard input and transitions. Each
 * test builds a PatchInputScene and binds handler names on a PatchUI to its recorder. It wakes the
 * scene with Run, then feeds finger paths one frame per point through Finger or Touch and asserts
 * on scene.events.fired or on component fields. Table builds the scrolling table that several
 * tests share, and Rows and Frames read cell rows and advance time. Disposing the scene at the end
 * of each using block clears the player loop.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using Control = PatchBlock.Control;
using Handler = PatchUI.Handler;
using State = PatchBehaviour.Frame.State;

public class PatchInteractionTests
{
	/// <summary>
	/// Points are built as multiples of these unit axes, so Up * 100 is world position (0, 100, 0).
	/// </summary>
	static readonly Vector3 Up = new Vector3(0, 1, 0);
	static readonly Vector3 Right = new Vector3(1, 0, 0);

	/// <summary>
	/// A two-point Finger puts the finger down and lifts it at the same point; the expected records
	/// are two OnChange calls and then one OnClick, each with the name "ok" and value 0.
	/// </summary>
	[Fact]
	public void ATapOnAButtonFiresItsChangeAndClickHandlersAndAReleaseElsewhereNoClick()
	{
		using (var scene = new PatchInputScene()) {
			scene.Bind(scene.block.gameObject.AddComponent<PatchUI>(), Handler.OnClick, Handler.OnChange);
			// An 80x30 button centred at (0, 100) spans y 85 to 115, so the release at (0, 300) in
			// the second gesture falls outside it.
			scene.Add(new Control { _type = Control.Type.Button, _width = 80, _height = 30 }, "ok", 0, 100);
			scene.Run();
			scene.Finger(Up * 100, Up * 100);
			Assert.Equal(new[] { "OnChange ok 0", "OnChange ok 0", "OnClick ok 0" }, scene.events.fired);

			scene.events.fired.Clear();
			// Down on the button and up well outside it: the two OnChange records still come, but
			// no OnClick.
			scene.Finger(Up * 100, Up * 300);
			Assert.Equal(new[] { "OnChange ok 0", "OnChange ok 0" }, scene.events.fired);
		}
	}

	[Fact]
	public void ACheckBoxTogglesAndASliderAndASwitchFollowTheFinger()
	{
		using (var scene = new PatchInputScene()) {
			scene.block.gameObject.AddComponent<PatchUI>();
			var check = scene.Add(new Control { _type = Control.Type.CheckBox, _width = 30, _height = 30 }, "check", 0, 150);
			var slider = scene.Add(new Control { _type = Control.Type.Slider, _width = 200, _height = 20 }, "slider", 0, 100);
			var toggle = scene.Add(new Control { _type = Control.Type.Switch, _width = 60, _height = 30 }, "switch", 0, 50);
			scene.Run();
			scene.Finger(Up * 150, Up * 150);
			// The first tap turns the check box on and leaves it Selected; the second tap turns it
			// off.
			Assert.Equal(1f, check._value);
			Assert.Equal(State.Selected, check._state);
			scene.Finger(Up * 150, Up * 150);
			Assert.Equal(0f, check._value);

			// Line gives moves + 2 points: 0, 10, ... 50 and a repeated 50 for the lift. A 50-unit
			// drag across the 200-wide slider moves its value by 50 / 200 = 0.25.
			scene.Finger(PatchInputScene.Line(Up * 100, Up * 100 + Right * 50, 5));
			Assert.Equal(0.25f, slider._value, 3);
			// A 40-unit drag across the 60-wide switch is enough to turn it on.
			scene.Finger(PatchInputScene.Line(Up * 50, Up * 50 + Right * 40, 4));
			Assert.Equal(1f, toggle._value);

			// A tap held for 13 frames still toggles the check box, here from 0 back to 1.
			scene.Finger(Enumerable.Repeat(Up * 150, 13).ToArray());
			Assert.Equal(1f, check._value);
			// A 2-unit wobble during the tap still counts as a tap, so the box toggles back to 0.
			scene.Finger(PatchInputScene.Line(Up * 150, Up * 150 + Right * 2, 2));
			Assert.Equal(0f, check._value);
		}
	}

	/// <summary>
	/// Only OnClick is bound, so the single expected record shows that just the "inside" button
	/// took a hit.
	/// </summary>
	[Fact]
	public void DisabledHiddenAndClippedAwayControlsAreNotHit()
	{
		using (var scene = new PatchInputScene()) {
			var clip = new GameObject("Clip");
			clip.transform.SetParent(scene.root.transform);
			var clipUI = clip.AddComponent<PatchUI>();
			// The clip is 100 by 40, so "outside" at y 100 lies beyond it. Its children are cut to
			// this extent because _clipChildren is set.
			clipUI._extent = new Vector2(100, 40);
			clipUI._clipChildren = true;
			var block = scene.Block("Buttons", clip.transform, typeof(PatchUI));
			scene.Bind(block.GetComponent<PatchUI>(), Handler.OnClick);
			scene.Add(new Control { _type = Control.Type.Button, _width = 40, _height = 20 }, "inside", -25, 0, block);
			scene.Add(new Control { _type = Control.Type.Button, _width = 40, _height = 20, _state = State.Disabled }, "disabled", 25, 0, block);
			// The hidden flag is set on the frame that Add returned.
			scene.Add(new Control { _type = Control.Type.Button, _width = 40, _height = 20 }, "hidden", 0, -100, block)._frame._hidden = true;
			scene.Add(new Control { _type = Control.Type.Button, _width = 40, _height = 20 }, "outside", 0, 100, block);
			block.gameObject.SetActive(true);
			scene.Run();
			// Each point gets its own tap: the disabled, hidden and clipped buttons are each
			// tapped and produce nothing.
			foreach (var point in new[] { new Vector3(-25, 0, 0), new Vector3(25, 0, 0), new Vector3(0, -100, 0), new Vector3(0, 100, 0) }) {
				scene.Finger(point, point);
			}
			Assert.Equal(new[] { "OnClick inside 0" }, scene.events.fired);
		}
	}

	// A table of 10 rows of 30 shown 90 high at (0, -200), in a scroll view with a scroll bar, its handlers bound.
	static PatchTableView Table(PatchInputScene scene)
	{
		// Components added while the object is inactive do not wake until table.SetActive(true)
		// near the end, so every field set here is in place first.
		var table = new GameObject("Table");
		table.SetActive(false);
		table.transform.SetParent(scene.root.transform);
		table.transform.localPosition = new Vector3(0, -200, 0);
		var ui = table.AddComponent<PatchUI>();
		// A 90-high view over 10 rows of 30 (300 in all) leaves a scroll range of 300 - 90 = 210.
		// The tests divide by 210 to turn distances into normalised scroll.
		ui._extent = new Vector2(200, 90);
		scene.Bind(ui, Handler.OnUpdate, Handler.OnReuseCell);
		table.AddComponent<PatchScrollView>();
		var view = table.AddComponent<PatchTableView>();
		view._rowHeight = 30;
		view._rowCount = 10;
		view._colWidth = 200;
		view._colCount = 1;
		var cells = scene.Block("Cells", table.transform, typeof(PatchUI));
		// The Cells block holds the row template; each cell carries its own copy of the "label"
		// text.
		cells.GetComponent<PatchUI>()._usage = PatchUI.Usage.Cell;
		scene.Add(new PatchBlock.Text(), "label", 0, 0, cells);
		var bars = scene.Block("Bars", table.transform, typeof(PatchUI));
		bars.GetComponent<PatchUI>()._usage = PatchUI.Usage.ScrollBar;
		// The bar's x of 104 is the table's half width of 100 plus half the bar's width of 8.
		scene.Add(new Control { _type = Control.Type.ScrollBar, _width = 8, _height = 90 }, "bar", 104, 0, bars);
		cells.gameObject.SetActive(true);
		bars.gameObject.SetActive(true);
		table.SetActive(true);
		scene.Run();
		return view;
	}

	/// <summary>
	/// Returns the rows of the live cells in ascending order; the dictionary keys are not used.
	/// </summary>
	static int[] Rows(PatchTableView table)
	{
		return table._cells.Values.Select(c => c._row).OrderBy(r => r).ToArray();
	}

	/// <summary>
	/// Advances count frames with the player loop's default time step.
	/// </summary>
	static void Frames(int count)
	{
		for (int i = 0; i < count; ++i) {
			PlayerLoop.Frame();
		}
	}

	[Fact]
	public void ATableShowsTheVisibleRowsReusesCellsWhileScrollingAndBringsARowIntoView()
	{
		using (var scene = new PatchInputScene()) {
			var table = Table(scene);
			// At scroll 0, cells exist for rows 0 to 3, and each one got an OnUpdate when it was
			// filled.
			Assert.Equal(new[] { 0, 1, 2, 3 }, Rows(table));
			Assert.Equal(new[] { "OnUpdate 0", "OnUpdate 1", "OnUpdate 2", "OnUpdate 3" }, scene.events.fired);
			var label = (PatchBlock.Text)table._cells[2]._groups[0]._frames[0]._piece;
			// FindPiece on a cell's arguments looks up the piece named "label" inside that cell
			// and returns the same instance that the cell holds.
			Assert.Same(label, new PatchUI.CellArgs(Handler.OnUpdate, table._ui, table._cells[2]).FindPiece("label"));

			var cells = table._cells.Values.ToList();
			scene.events.fired.Clear();
			// 30 / 210 scrolls by exactly one row. Row 0 leaves the view, so its cell is reused
			// for row 4: one OnReuseCell for row 0, then OnUpdate for row 4.
			table._ui._scrollView.Invalidate(30f / 210);
			PlayerLoop.Frame();
			Assert.Equal(new[] { 1, 2, 3, 4 }, Rows(table));
			Assert.Equal(new[] { "OnReuseCell 0", "OnUpdate 4" }, scene.events.fired);
			// The same four cell objects are still present, compared as sets by hash, so scrolling
			// created no new cells.
			Assert.Equal(cells.OrderBy(c => c.GetHashCode()), table._cells.Values.OrderBy(c => c.GetHashCode()));

			// EnsureVisible on the last row scrolls to the end: 210 / 30 = 7, so rows 7 to 9 fill
			// the view exactly.
			table.EnsureVisible(9, 0);
			PlayerLoop.Frame();
			Assert.Equal(1f, table._ui._scrollView._scroll.y);
			Assert.Equal(new[] { 7, 8, 9 }, Rows(table));
		}
	}

	[Fact]
	public void ADragScrollsTheContentAndTheBarAFlingGlidesAndAPullPastTheEndIsDampedAndBouncesBack()
	{
		using (var scene = new PatchInputScene()) {
			var table = Table(scene);
			var scroll = table._ui._scrollView;
			var bar = scroll._scrollBars._frames.Select(f => f._piece).OfType<Control>().Single();
			var content = table._blocks[0].transform;
			// 42 one-unit moves upward, then 20 frames held still before the lift, so the finger
			// has no speed when it leaves and no fling follows.
			var held = PatchInputScene.Line(Up * -200, Up * -158, 42).Concat(Enumerable.Repeat(Up * -158, 20));
			scene.Finger(held.ToArray());
			// The 42-unit drag becomes 42 / 210 of scroll, and the content block moves up by the
			// same 42 units from its resting y of -105.
			Assert.Equal(42f / 210, scroll._scroll.y, 4);
			Assert.Equal(-105f + 42, content.localPosition.y, 3);
			Assert.Equal(scroll._scroll.y, bar._value);

			// A quick 30-unit flick lifts while still moving; over the next 60 frames the scroll
			// keeps growing by at least 0.01 but does not pass 1.
			scene.Finger(PatchInputScene.Line(Up * -158, Up * -128, 3));
			float released = scroll._scroll.y;
			Frames(60);
			Assert.InRange(scroll._scroll.y, released + 0.01f, 1);
			Assert.Equal(scroll._scroll.y, bar._value);

			// A 600-unit pull is fed through Touch without a lift, so the scroll view is still
			// held while the first assertion is made.
			var pull = PatchInputScene.Line(Up * -200, Up * 400, 10);
			scene.Touch(TouchPhase.Began, pull[0]);
			foreach (var point in pull.Skip(1)) {
				scene.Touch(TouchPhase.Moved, point);
			}
			// Past the end, the drag is damped to a quarter of the 90-high view: 22.5 / 210 beyond
			// 1, about 1.107.
			Assert.Equal(1 + 90f / 210 / 4, scroll._scroll.y, 4);
			scene.Touch(TouchPhase.Ended, Up * 400);
			// Touch leaves its last touch in Input, so the touches are cleared here; otherwise the
			// finger would still appear held during the frames below.
			Input.SetTouches();
			Frames(60);
			// Once released, the overscroll springs back to exactly 1 within 60 frames.
			Assert.Equal(1f, scroll._scroll.y);
		}
	}

	[Fact]
	public void TappingATextViewOpensTheKeyboardWhoseTextIsShownCutToTheMaximumAndFitted()
	{
		using (var scene = new PatchInputScene()) {
			var box = new GameObject("Text Box");
			box.SetActive(false);
			box.transform.SetParent(scene.root.transform);
			box.transform.localPosition = new Vector3(0, -350, 0);
			var ui = box.AddComponent<PatchUI>();
			ui._extent = new Vector2(100, 40);
			scene.Bind(ui, Handler.OnChange);
			var view = box.AddComponent<PatchTextView>();
			view._input = true;
			view._inputMax = 12;
			var contents = scene.Block("Contents", box.transform, typeof(PatchUI));
			contents.GetComponent<PatchUI>()._usage = PatchUI.Usage.Contents;
			scene.Add(new PatchBlock.Text { _wordWrap = true }, "text", 0, 0, contents);
			contents.gameObject.SetActive(true);
			box.SetActive(true);
			scene.Run();
			Assert.False(view._inputting);
			scene.Finger(Up * -350, Up * -350);
			// Tapping the 100x40 text box starts keyboard input.
			Assert.True(view._inputting);

			var keyboard = TouchScreenKeyboard.current;
			keyboard.text = "Hello there, world";
			PlayerLoop.Frame();
			// The 18 typed characters are cut to the 12 set by _inputMax: "Hello there,".
			Assert.Equal("Hello there,", keyboard.text);
			keyboard.active = false;
			// Closing the keyboard ends input and pushes the text into the word-wrapped contents.
			PlayerLoop.Frame();
			var shown = (PatchBlock.Text)view._contents._frames.Single(f => f._type == PatchBehaviour.Type.Text)._piece;
			Assert.Equal("Hello there,", shown._patch._formed);
			Assert.Equal(2, shown._patch._lineCount);
			// At width 100 the text wraps to 2 lines, so the contents grow to 32, which is 2 lines
			// of the scene's 16-high font.
			Assert.Equal(32f, contents._ui._extent.y);
			Assert.Equal(new[] { "OnChange" }, scene.events.fired);

			// Tapping the box opens input again, and tapping elsewhere closes it; a second
			// OnChange is recorded even though the text did not change.
			scene.Finger(Up * -350, Up * -350);
			scene.Finger(Up * 300, Up * 300);
			Assert.False(view._inputting);
			Assert.Equal(new[] { "OnChange", "OnChange" }, scene.events.fired);
		}
	}

	[Fact]
	public void MoveScaleAndColourTransitionsEndOnTheirTargetsAndACustomOneFiresOnTransit()
	{
		using (var scene = new PatchInputScene()) {
			scene.Bind(scene.block.gameObject.AddComponent<PatchUI>(), Handler.OnTransit);
			var transition = scene.block.gameObject.AddComponent<PatchTransition>();
			scene.Add(new PatchBlock.Sprite(), "sprite");
			var mesh = scene.Run().Single();
			// Four timelines under one name all run together: move by (100, -50), scale by (2, 3),
			// tint to half-alpha red, and a custom value that is only reported.
			transition.BeginTimeline("all", PatchTransition.Type.Move).AddValue(0, Vector4.zero).AddValue(1, new Vector4(100, -50, 0, 0));
			transition.BeginTimeline("all", PatchTransition.Type.Scale).AddValue(0, Vector4.one).AddValue(1, new Vector4(2, 3, 1, 1));
			transition.BeginTimeline("all", PatchTransition.Type.Color).AddValue(0, Vector4.one).AddValue(1, new Vector4(1, 0, 0, 0.5f));
			transition.BeginTimeline("all", PatchTransition.Type.Custom).AddValue(0, Vector4.zero).AddValue(1, new Vector4(10, 20, 0, 0));
			transition.Begin("all", 0.5f, 2, 2);
			Frames(40);

			var vertices = mesh.vertices;
			// The default sprite, map 0, is 32x16. Scaled it becomes 64 by 48 and centred at (100,
			// -50), so x runs 68..132 and y -74..-26.
			Assert.Equal(new[] { 68f, 132f, -74f, -26f }, new[] { vertices.Min(v => v.x), vertices.Max(v => v.x), vertices.Min(v => v.y), vertices.Max(v => v.y) });
			Assert.All(mesh.colors32, c => Assert.Equal(new Color32(255, 0, 0, 128), c));
			// OnTransit fires on many frames and ends with the custom timeline's target value.
			Assert.InRange(scene.events.fired.Count, 20, 40);
			Assert.Equal("OnTransit " + new Vector4(10, 20, 0, 0), scene.events.fired.Last());
		}
	}

	[Fact]
	public void EveryTweenReachesItsTargetAtTheEnd()
	{
		using (var scene = new PatchInputScene()) {
			scene.block.gameObject.AddComponent<PatchUI>();
			var transition = scene.block.gameObject.AddComponent<PatchTransition>();
			scene.Run();
			// These are the expected eased values at ratio 0.5, such as sin(pi/4) ≈ 0.707 and
			// log10(5.5) ≈ 0.740. They are indexed by (int)tween, so their order must match the
			// enum's values.
			var halfway = new[] { 0.5f, Mathf.Sin(Mathf.PI / 4), 0.25f, Mathf.Log10(5.5f) };
			foreach (PatchTransition.Value.Tween tween in new[] { PatchTransition.Value.Tween.Linear, PatchTransition.Value.Tween.Sin, PatchTransition.Value.Tween.Exp, PatchTransition.Value.Tween.Log }) {
				transition.BeginTimeline(tween.ToString(), PatchTransition.Type.Scale).AddValue(0, Vector4.one, tween).AddValue(1, new Vector4(3, 3, 3, 1));
				foreach (float ratio in new[] { 0.5f, 1f }) {
					// Setting _ratio and calling UpdateTransition(-1) applies the transition at
					// that point without running any frames.
					transition._ratio = ratio;
					transition.UpdateTransition(-1);
					// Scaling from 1 to 3 puts 1 + 2 * eased in m00; for example, Sin at 0.5 gives
					// about 2.414. At ratio 1, every tween gives 3.
					Assert.Equal(ratio < 1 ? 1 + 2 * halfway[(int)tween] : 3, scene.block._transited._transform.m00, 4);
				}
			}
		}
	}

	[Fact]
	public void EnsureVisibleBringsTheLastRowUnderAHeaderIntoView()
	{
		using (var scene = new PatchInputScene()) {
			var table = Table(scene);
			// A 60-high header inside the 90-high view must not stop EnsureVisible from reaching
			// the end: rows 7 to 9 still show.
			table._headerHeight = 60;
			table.Invalidate();
			PlayerLoop.Frame();
			table.EnsureVisible(9, 0);
			PlayerLoop.Frame();
			Assert.Equal(1f, table._ui._scrollView._scroll.y);
			Assert.Equal(new[] { 7, 8, 9 }, Rows(table));
		}
	}

	[Fact]
	public void AFlingGlidesInATableNarrowerThanItsView()
	{
		using (var scene = new PatchInputScene()) {
			var table = Table(scene);
			// Columns narrower than the 200-wide view must still let a vertical fling glide.
			table._colWidth = 100;
			table.Invalidate();
			PlayerLoop.Frame();
			var scroll = table._ui._scrollView;
			scene.Finger(PatchInputScene.Line(Up * -200, Up * -170, 3));
			float released = scroll._scroll.y;
			Frames(60);
			Assert.InRange(scroll._scroll.y, released + 0.01f, 1);
		}
	}

	[Fact]
	public void ATransitionTimelineRunsTheNestedTransition()
	{
		using (var scene = new PatchInputScene()) {
			scene.block.gameObject.AddComponent<PatchUI>();
			var transition = scene.block.gameObject.AddComponent<PatchTransition>();
			scene.Run();
			transition.BeginTimeline("inner", PatchTransition.Type.Move).AddValue(0, Vector4.zero).AddValue(1, new Vector4(100, 0, 0, 0));
			transition.Add("outer");
			// The "outer" timeline runs this same component's "inner" transition; at ratio 0.5 the
			// inner move of 100 along x gives a translation of 50.
			transition.AddTimeline(PatchTransition.Type.Transition, transition, 0, -1);
			transition._ratio = 0.5f;
			transition.UpdateTransition(-1);
			Assert.Equal(50f, scene.block._transited._transform.m03);
		}
	}
}
