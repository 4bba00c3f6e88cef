// The Patch UI's interactive parts, played with a finger: the host feeds Input.touches frame by frame (taps and drags
// at screen points of the scene's orthographic camera, 1 pixel a world unit), types into the opened keyboard, and prints
// what the handler methods (bound by name by PatchUI from the scene's handler object) receive.
using System;
using System.Linq;
using UnityEngine;
using Frame = PatchBehaviour.Frame;
using Handler = PatchUI.Handler;

// The scene's script that PatchUI's handler fields point at (target object + method name).
class PatchEvents : MonoBehaviour
{
	/// <summary>
	/// Each handler only prints; their names match the Handler enum names that Bind writes into
	/// PatchUI._methods, which is how they are found.
	/// </summary>
	public void OnClick(PatchUI.EventArgs e) { Print(e); }
	public void OnChange(PatchUI.EventArgs e) { Print(e); }
	public void OnTransit(PatchUI.EventArgs e) { Print(e); }

	// A table's cell comes into view: its label shows the row.
	public void OnUpdate(PatchUI.EventArgs e)
	{
		// OnUpdate is bound on the text box as well, where the args are not CellArgs; there the
		// as-cast gives null and the event is only printed.
		var cell = e as PatchUI.CellArgs;
		if (cell != null) {
			// The piece is looked up by the name it was added under in the table setup, "label",
			// so row 4's cell would show "Row 4".
			cell.block.InvalidatePiece(cell.FindPiece("label"), text: "Row " + cell._cell._row);
		}
		Print(e);
	}

	public void OnReuseCell(PatchUI.EventArgs e) { Print(e); }

	static void Print(PatchUI.EventArgs e)
	{
		// The object's name comes first; the checks below add the details of whichever args type
		// arrived, and any other type prints the name alone.
		string what = e._ui.name;
		if (e is PatchUI.ContentArgs) {
			what += " contents, text \"" + e._ui._textView._text + "\"";
		} else if (e is PatchUI.ControlArgs) {
			var control = (PatchUI.ControlArgs)e;
			what += " control " + control.name + " " + control.state + " value " + control.value;
		} else if (e is PatchUI.CellArgs) {
			what += " cell row " + ((PatchUI.CellArgs)e)._cell._row;
		} else if (e is PatchUI.TransitArgs) {
			what += " " + ((PatchUI.TransitArgs)e)._transition.id + " " + ((PatchUI.TransitArgs)e)._value;
		}
		Console.WriteLine("  " + e._handler + ": " + what);
	}
}

static partial class Program
{
	/// <summary>
	/// Set by PatchInteractionScene before any touch; Touch uses it to turn world points into
	/// screen positions.
	/// </summary>
	static Camera _camera;

	static void PatchInteractionScene()
	{
		Console.WriteLine("== Patch UI interaction");
		PatchResourcesPrefab();
		// Together with the camera's orthographic size of half the height, 960 / 2 = 480, the view
		// spans 960 world units over 960 pixels, one unit a pixel.
		Screen.SetResolution(640, 960, false);
		var cameraObject = new GameObject("Camera");
		_camera = cameraObject.AddComponent<Camera>();
		_camera.orthographicSize = Screen.height / 2;
		cameraObject.transform.localPosition = new Vector3(0, 0, -100);
		var root = new GameObject("Patch Controller");
		root.AddComponent<PatchController>();
		var events = new GameObject("Events").AddComponent<PatchEvents>();

		Console.WriteLine("-- controls");
		var block = NewBlock(root.transform, "Controls", typeof(PatchUI));
		Bind(block.GetComponent<PatchUI>(), events, Handler.OnClick, Handler.OnChange);
		// The controls sit 50 units apart at y 200, 150, 100, 50 and 0, the same points the taps
		// and drags below start from.
		var button = AddControl(block, PatchBlock.Control.Type.Button, "button", 0, 200, 80, 30);
		var check = AddControl(block, PatchBlock.Control.Type.CheckBox, "check", 0, 150, 30, 30);
		var slider = AddControl(block, PatchBlock.Control.Type.Slider, "slider", 0, 100, 200, 20);
		slider._thumb = 10;
		var toggle = AddControl(block, PatchBlock.Control.Type.Switch, "switch", 0, 50, 60, 30);
		var disabled = AddControl(block, PatchBlock.Control.Type.Button, "disabled", 0, 0, 80, 30);
		// Its state is set before the block is activated, so it is already disabled when the first
		// touch arrives.
		disabled._state = Frame.State.Disabled;
		block.gameObject.SetActive(true);
		PlayerLoop.Frame();

		Console.WriteLine("tap button:");
		Tap(new Vector3(0, 200, 0));
		Console.WriteLine("tap check box:");
		Tap(new Vector3(0, 150, 0));
		Console.WriteLine("check box value " + check._value + ", state " + check._state);
		Console.WriteLine("drag slider 50 px right:");
		// Five Moved frames of 10 px each, at x = 10, 20, 30, 40 and 50.
		Drag(new Vector3(0, 100, 0), new Vector3(50, 100, 0), 5);
		Console.WriteLine("slider value " + slider._value);
		Console.WriteLine("drag switch 40 px right:");
		Drag(new Vector3(0, 50, 0), new Vector3(40, 50, 0), 4);
		Console.WriteLine("switch value " + toggle._value);
		Console.WriteLine("tap disabled button: (no event)");
		Tap(new Vector3(0, 0, 0));

		Console.WriteLine("-- table view in a scroll view (10 rows of 30 in 90)");
		var table = new GameObject("Table");
		// The table stays inactive while its components and their fields are set, and is activated
		// only once the cell and scroll bar blocks exist.
		table.SetActive(false);
		table.transform.SetParent(root.transform);
		table.transform.localPosition = new Vector3(0, -200, 0);
		var tableUI = table.AddComponent<PatchUI>();
		// Rows are 30 tall and there are 10 of them, 300 in all, against a 90-tall view, so three
		// rows fit at a time.
		tableUI._extent = new Vector2(200, 90);
		tableUI._clipChildren = true;
		// OnUpdate writes each cell's label (see PatchEvents.OnUpdate); OnReuseCell and OnChange
		// only print.
		Bind(tableUI, events, Handler.OnUpdate, Handler.OnReuseCell, Handler.OnChange);
		var scrollView = table.AddComponent<PatchScrollView>();
		var tableView = table.AddComponent<PatchTableView>();
		tableView._rowHeight = 30;
		tableView._rowCount = 10;
		tableView._colWidth = 200;
		tableView._colCount = 1;
		var cells = NewBlock(table.transform, "Cells", typeof(PatchUI));
		cells.GetComponent<PatchUI>()._usage = PatchUI.Usage.Cell;
		AddPiece(cells, new PatchBlock.Sprite9 { _map = 1, _edge = new Vector4(8, 8, 8, 8), _width = 200, _height = 28 }, "background", 0, 0);
		AddPiece(cells, new PatchBlock.Text(), "label", 0, 0);
		var bars = NewBlock(table.transform, "Scroll Bar", typeof(PatchUI));
		bars.GetComponent<PatchUI>()._usage = PatchUI.Usage.ScrollBar;
		var bar = AddPiece(bars, new PatchBlock.Control { _type = PatchBlock.Control.Type.ScrollBar, _width = 8, _height = 90 }, "bar", 104, 0);
		cells.gameObject.SetActive(true);
		bars.gameObject.SetActive(true);
		table.SetActive(true);
		PlayerLoop.Frame();
		PrintTable(tableView, scrollView);
		Console.WriteLine("drag up 45 px, slowly:");
		// 45 px over 30 Moved frames is 1.5 px a frame, a slow drag; the start, y -200, is the
		// table's own position.
		Drag(new Vector3(0, -200, 0), new Vector3(0, -155, 0), 30);
		Settle(scrollView);
		PrintTable(tableView, scrollView);
		Console.WriteLine("EnsureVisible(9):");
		tableView.EnsureVisible(9, 0);
		PlayerLoop.Frame();
		PrintTable(tableView, scrollView);
		Console.WriteLine("drag up 60 px past the end, release:");
		// 60 px in 6 steps of 10 px, starting from where EnsureVisible left the scroll.
		Drag(new Vector3(0, -200, 0), new Vector3(0, -140, 0), 6);
		Settle(scrollView);
		PrintTable(tableView, scrollView);
		Console.WriteLine("fling down 90 px in 5 frames:");
		// 90 px down in 5 steps of 18 px, far more per frame than the slow drag above.
		Drag(new Vector3(0, -200, 0), new Vector3(0, -290, 0), 5);
		Settle(scrollView);
		PrintTable(tableView, scrollView);

		Console.WriteLine("-- text view (input up to 12 characters)");
		var box = new GameObject("Text Box");
		box.SetActive(false);
		box.transform.SetParent(root.transform);
		box.transform.localPosition = new Vector3(0, -350, 0);
		var boxUI = box.AddComponent<PatchUI>();
		boxUI._extent = new Vector2(100, 40);
		Bind(boxUI, events, Handler.OnUpdate, Handler.OnChange);
		var textView = box.AddComponent<PatchTextView>();
		textView._input = true;
		// The 18 characters typed below are more than this limit.
		textView._inputMax = 12;
		var contents = NewBlock(box.transform, "Contents", typeof(PatchUI));
		contents.GetComponent<PatchUI>()._usage = PatchUI.Usage.Contents;
		AddPiece(contents, new PatchBlock.Text { _wordWrap = true }, "text", 0, 0);
		contents.gameObject.SetActive(true);
		box.SetActive(true);
		PlayerLoop.Frame();
		Console.WriteLine("tap the text box:");
		Tap(new Vector3(0, -350, 0));
		Console.WriteLine("keyboard " + (TouchScreenKeyboard.current != null && TouchScreenKeyboard.current.active ? "open" : "closed") + "; type \"Hello there, world\" and close it:");
		TouchScreenKeyboard.current.text = "Hello there, world";
		// One frame with the text typed and the keyboard still open, then one after it closes, so
		// the view runs a frame in each of the two states.
		PlayerLoop.Frame();
		TouchScreenKeyboard.current.active = false;
		PlayerLoop.Frame();
		// First throws if the contents block has no Text frame; here it has the one added as
		// "text".
		var typed = (PatchBlock.Text)textView._contents._frames.First(f => f._type == PatchBehaviour.Type.Text)._piece;
		PrintText("  shown", typed._patch);
		Console.WriteLine("  contents fitted to height " + contents._ui._extent.y);

		Console.WriteLine("-- transitions (0.5 s each, Animation curve on the ratio)");
		var panel = NewBlock(root.transform, "Panel", typeof(PatchUI), typeof(PatchTransition));
		Bind(panel.GetComponent<PatchUI>(), events, Handler.OnTransit);
		AddPiece(panel, new PatchBlock.Sprite(), "sprite", 0, 300);
		panel.gameObject.SetActive(true);
		PlayerLoop.Frame();
		var transition = panel.GetComponent<PatchTransition>();
		Transit(transition, "move", PatchTransition.Type.Move, PatchTransition.Value.Tween.Linear, Vector4.zero, new Vector4(100, -50, 0, 0), 0.5f);
		Transit(transition, "scale", PatchTransition.Type.Scale, PatchTransition.Value.Tween.Sin, Vector4.one, new Vector4(2, 3, 1, 1), 0.5f);
		Transit(transition, "colour", PatchTransition.Type.Color, PatchTransition.Value.Tween.Exp, Vector4.one, new Vector4(1, 0, 0, 0.5f), 0.5f);
		Transit(transition, "custom", PatchTransition.Type.Custom, PatchTransition.Value.Tween.Log, Vector4.zero, new Vector4(10, 20, 0, 0), 0.1f);
		PlayerLoop.Clear();
	}

	// Runs a one-timeline transition over frames; prints its values half way and at the end.
	static void Transit(PatchTransition transition, string id, PatchTransition.Type type, PatchTransition.Value.Tween tween, Vector4 from, Vector4 to, float duration)
	{
		Console.WriteLine(id + " (" + tween + "):");
		transition.BeginTimeline(id, type).AddValue(0, from, tween).AddValue(1, to);
		transition.Begin(id, duration, 1 / duration, 1 / duration);
		var block = (PatchBlock)transition._ui._patcher;
		// The frame count is duration × 60 + 2: 32 for 0.5 s, and 8 for the 0.1 s custom timeline.
		for (int frame = 1; frame <= duration * 60 + 2; ++frame) {
			PlayerLoop.Frame();
			// Prints at frame (int)(duration × 30) + 1, which is 16 for 0.5 s, and on the last
			// frame; a Custom timeline skips these prints and shows only through OnTransit.
			if (type != PatchTransition.Type.Custom && (frame == (int)(duration * 30) + 1 || frame == (int)(duration * 60) + 2)) {
				// m03 and m13 are the matrix's x and y translation, m00 and m11 its x and y scale.
				var m = block._transited._transform;
				Console.WriteLine("  ratio " + transition._ratio.ToString("0.00") + ": position " + m.m03 + "," + m.m13 + " scale " + m.m00.ToString("0.000") + "," + m.m11.ToString("0.000") + " colour " + block._transited._colors[0]);
			}
		}
	}

	// Frames for a second after a release: how far the scroll went and where it came to rest.
	static void Settle(PatchScrollView scroll)
	{
		// The scroll at release starts both bounds, so an overshoot past either end and the bounce
		// back both show in low and high.
		float released = scroll._scroll.y, low = released, high = released;
		for (int i = 0; i < 60; ++i) {
			PlayerLoop.Frame();
			low = Mathf.Min(low, scroll._scroll.y);
			high = Mathf.Max(high, scroll._scroll.y);
		}
		Console.WriteLine("  released at scroll " + released.ToString("0.000") + ", went between " + low.ToString("0.000") + " and " + high.ToString("0.000") + ", rests at " + scroll._scroll.y.ToString("0.000"));
	}

	static void PrintTable(PatchTableView table, PatchScrollView scroll)
	{
		// The first Control among the scroll bar block's pieces; First throws if there is none.
		var bar = scroll._scrollBars._frames.Select(f => f._piece).OfType<PatchBlock.Control>().First();
		// Adding 0f turns a negative zero into positive zero, so "-0.000" is never printed; the
		// rows are sorted so the print doesn't depend on the order _cells holds them in.
		Console.WriteLine("  scroll " + (scroll._scroll.y + 0f).ToString("0.000") + ", cells of rows " + string.Join(",", table._cells.Values.Select(c => c._row).OrderBy(r => r)) + ", scroll bar value " + (bar._value + 0f).ToString("0.000"));
	}

	// Points the UI's handler fields at the handler object's methods of the same names.
	static void Bind(PatchUI ui, MonoBehaviour target, params Handler[] handlers)
	{
		foreach (var handler in handlers) {
			// The Handler value indexes both arrays: _targets gets the object, _methods the
			// handler's own name, matching PatchEvents' method names.
			ui._targets[(int)handler] = target.gameObject;
			ui._methods[(int)handler] = handler.ToString();
		}
	}

	static PatchBlock.Control AddControl(PatchBlock block, PatchBlock.Control.Type type, string name, float x, float y, float width, float height)
	{
		// Each control gets a stretched Sprite face of its own size, tied to it by name through
		// _controller.
		var control = AddPiece(block, new PatchBlock.Control { _type = type, _width = width, _height = height }, name, x, y);
		var face = AddPiece(block, new PatchBlock.Sprite { _fill = PatchBlock.Sprite.Fill.Stretch, _width = width, _height = height }, name + " face", 0, 0);
		face._frame._controller = name;
		face._frame._states = Frame.State.Overlay;
		return control;
	}

	// A finger on the screen at the world point for this frame.
	static void Touch(TouchPhase phase, Vector3 world)
	{
		// A single touch, always finger 1, lasts exactly one frame: Touch sets it and runs that
		// frame.
		Input.SetTouches(new Touch { fingerId = 1, phase = phase, position = _camera.WorldToScreenPoint(world) });
		PlayerLoop.Frame();
	}

	static void Lift()
	{
		// No touches at all, on the frame after the Ended one.
		Input.SetTouches();
		PlayerLoop.Frame();
	}

	static void Tap(Vector3 world)
	{
		// Three frames: Began, Ended at the same point, then an empty frame.
		Touch(TouchPhase.Began, world);
		Touch(TouchPhase.Ended, world);
		Lift();
	}

	static void Drag(Vector3 from, Vector3 to, int steps)
	{
		Touch(TouchPhase.Began, from);
		// Frames in all: steps + 3. The last Moved is already at the end point, so Ended arrives
		// with no further movement.
		for (int i = 1; i <= steps; ++i) {
			Touch(TouchPhase.Moved, from + (to - from) * ((float)i / steps));
		}
		Touch(TouchPhase.Ended, to);
		Lift();
	}
}
