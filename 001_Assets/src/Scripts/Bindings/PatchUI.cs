/*
 * Turns touch input into pointer events, hit-tests them against screen-space rectangles of UI
 * regions and controls, and drives controls, scroll views, table views and text views. PatchUI
 * instances form a tree: AttachUI links each one to its nearest ancestor PatchUI, keeps parentless
 * ones in the static _allUIs list, and keeps parentless modal ones in _modals. The first Update of
 * each frame runs UpdateAll, which samples one tracked finger and sends it through DoGUI to
 * OnMouseDown, OnMouseDrag and OnMouseUp. Those pick a Bounds2D with PickMouse and PickUI and keep
 * it in the static _capture for the rest of the gesture. UpdateAll then walks every tree with
 * UpdateUI to settle layout, alignment, transitions and clipping. Handlers sit in one delegate
 * slot per Handler value, are bound by name in Awake or through SetHandler, and are called by the
 * FireEvent overloads.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

[AddComponentMenu("Patch/UI")]
[ExecuteInEditMode]
public class PatchUI : MonoBehaviour
{
	/// <summary>
	/// Each value is an index into _handlers, _targets and _methods, and HandlerMax counts the
	/// values, so adding a value grows all three arrays.
	/// </summary>
	public enum Handler
	{
		OnClick,
		OnChange,
		OnUpdate,
		OnTransit,
		OnReuseCell
	}

	public enum Usage
	{
		None,
		Topmost,
		ScrollBar,
		Cell,
		Contents,
		Header,
		Footer
	}

	/// <summary>
	/// Screen-space hit rectangle for either the UI's whole extent (no control) or one control.
	/// _bounds is cached, and _unchanged marks the cache as current until InvalidateBounds or
	/// AddBounds clears it.
	/// </summary>
	public class Bounds2D
	{
		public PatchUI _ui;
		
		public PatchBehaviour.Group _group;
		public PatchBlock.Control _control;
		
		public PatchBehaviour.Params _behaved;
		
		public Rect _bounds = new Rect(0, 0, 0, 0);
		/// <summary>
		/// Minimum and maximum screen depth of the projected corners; picking prefers the entry
		/// with the smaller x (nearer the camera).
		/// </summary>
		public Vector2 _depths;
		public bool _unchanged;
		
		public float width		{ get { return _bounds.width; } }
		public float height		{ get { return _bounds.height; } }
		
		public Bounds2D(PatchUI ui)
		{
			_ui = ui;
		}
		
		public bool withControl	{ get { return (null != _control); } }
		
		/// <summary>
		/// Reprojects lazily when stale, then tests against the rect grown by BoundTolerance on
		/// every side. For example, bounds (10, 20, 100, 50) with a tolerance of 2 accept x from 8
		/// to 112 and y from 18 to 72. A zero-width or zero-height rect never contains anything.
		/// </summary>
		public bool Contains(Vector2 position)
		{
			if (!_unchanged) {
				if (null != _control) {
					if (_control._frame._transform == PatchBehaviour._nullTransform)
						return false;
					
					// A control's rect is its own width and height placed by the behaved transform
					// composed with the frame's transform.
					Update(Points(_control._width, _control._height, _behaved._transform * _control._frame._transform));
				} else {
					Update(Points(_ui._extent.x, _ui._extent.y, _ui.transitedTransform));
				}
			}
			
			return _bounds.width > 0f && _bounds.height > 0f && Rect.MinMaxRect(
					_bounds.x - BoundTolerance,
					_bounds.y - BoundTolerance,
					_bounds.xMax + BoundTolerance,
					_bounds.yMax + BoundTolerance
				).Contains(position);
		}
		
		public void Update()
		{
			Update(Points(_ui._extent.x, _ui._extent.y, _ui.transitedTransform));
		}
		
		/// <summary>
		/// Builds the four corners of a rectangle centred on the local origin and moves them to
		/// world space; x 100 and y 40 give corners at plus or minus 50 and plus or minus 20.
		/// </summary>
		private Vector3[] Points(float x, float y, Matrix4x4 transform)
		{
			x = x / 2f;
			y = y / 2f;
			Vector3[] vs = {
				new Vector3(-x, -y, 0f), new Vector3(x, -y, 0f), new Vector3(x, y, 0f), new Vector3(-x, y, 0f)
			};
			vs[0] = transform.MultiplyPoint3x4(vs[0]);
			vs[1] = transform.MultiplyPoint3x4(vs[1]);
			vs[2] = transform.MultiplyPoint3x4(vs[2]);
			vs[3] = transform.MultiplyPoint3x4(vs[3]);
			
			return vs;
		}
		
		/// <summary>
		/// Projects the corners to screen and keeps the axis-aligned box that encloses all four, so
		/// a rotated quad gets its enclosing rect. The z range of the projected points goes into
		/// _depths.
		/// </summary>
		private void Update(Vector3[] points)
		{
			points[0] = _ui._camera.WorldToScreenPoint(points[0]);
			points[1] = _ui._camera.WorldToScreenPoint(points[1]);
			points[2] = _ui._camera.WorldToScreenPoint(points[2]);
			points[3] = _ui._camera.WorldToScreenPoint(points[3]);
			
			Bounds bounds = new Bounds(points[0], Vector3.zero);
			
			bounds.Encapsulate(points[1]);
			bounds.Encapsulate(points[2]);
			bounds.Encapsulate(points[3]);
			
			Vector3 min = bounds.min;
			Vector3 max = bounds.max;
			
			_bounds.x = min.x;
			_bounds.y = min.y;
			_depths.x = min.z;
			
			_bounds.xMax = max.x;
			_bounds.yMax = max.y;
			_depths.y = max.z;
			
			_unchanged = true;
		}
	}
	/// <summary>
	/// Base argument passed to every handler. Awake only binds methods whose single parameter is
	/// exactly this type, so handlers downcast to ControlArgs, CellArgs, ContentArgs or TransitArgs
	/// according to _handler.
	/// </summary>
	public class EventArgs
	{
		public Handler _handler;
		public PatchUI _ui;
		
		public EventArgs() {}
		public EventArgs(Handler handler, PatchUI ui)
		{
			_handler = handler;
			_ui = ui;
		}
	}
	public class ControlArgs : EventArgs
	{
		public PatchBehaviour.Group _group;
		public PatchBlock.Control _control;
		
		protected ControlArgs() {}
		public ControlArgs(Handler handler, PatchUI ui, PatchBehaviour.Group group, PatchBlock.Control control)
		{
			_handler = handler;
			_ui = ui;
			_group = group;
			_control = control;
		}
		
		/// <summary>
		/// Position of the control's frame in the group's frame list, or -1 if the frame is not in
		/// the list.
		/// </summary>
		public virtual int index	{ get { return _group._frames.IndexOf(_control._frame); } }
		public virtual string name	{ get { return _control._frame._name; } }
		public virtual PatchBehaviour.Frame.State state	{ get { return _control._state; } }
		public virtual float value	{ get { return _control._value; } }
		
		public PatchBlock block		{ get { return (PatchBlock)_group._patcher; } }
		
		/// <summary>
		/// Scans the parent UI's table view for the cell whose groups include this group, and
		/// returns null when nothing matches.
		/// </summary>
		public PatchTableView.Cell cell
		{
			get
			{
				if (null != _ui._parentUI._tableView) {
					foreach (PatchTableView.Cell item in _ui._parentUI._tableView._cells.Values) {
						if (Array.IndexOf(item._groups, _group) >= 0)
							return item;
					}
				}
				return null;
			}
		}
		
		public PieceType FindPiece<PieceType>(string name) where PieceType : PatchBehaviour.Piece
		{
			return block.FindPiece<PieceType>(name, _group._frames);
		}
	}
	public class CellArgs : EventArgs
	{
		public PatchTableView.Cell _cell;
		
		public CellArgs(Handler handler, PatchUI ui, PatchTableView.Cell cell)
		{
			_handler = handler;
			_ui = ui;
			_cell = cell;
		}
		
		/// <summary>
		/// Both properties take the first entry: the table view's first block and the cell's first
		/// group.
		/// </summary>
		public PatchBlock block	{ get { return _ui._tableView._blocks[0]; } }
		public PatchBehaviour.Group group	{ get { return _cell._groups[0]; } }
		
		public PieceType FindPiece<PieceType>(string name) where PieceType : PatchBehaviour.Piece
		{
			return FindPiece(name) as PieceType;
		}

		/// <summary>
		/// Pairs table block i with cell group i and returns the first piece found, so the cell
		/// needs at least as many groups as the table has blocks. Returns null when no block has
		/// the piece.
		/// </summary>
		public PatchBehaviour.Piece FindPiece(string name)
		{
			PatchBehaviour.Piece piece = null;
			for (int i = 0; i < _ui._tableView._blocks.Length; i++) {
				piece = _ui._tableView._blocks[i].FindPiece(name, _cell._groups[i]._frames);
				if (null != piece)
					return piece;
			}
			return piece;
		}
	}
	/// <summary>
	/// Leaves _control null, so only the members that read _group apply to content events.
	/// </summary>
	public class ContentArgs : ControlArgs
	{
		public ContentArgs(Handler handler, PatchUI ui, PatchBehaviour.Group contents)
		{
			_handler = handler;
			_ui = ui;
			_group = contents;
		}
	}
	public class TransitArgs : EventArgs
	{
		public PatchTransition _transition;
		public Vector4 _value;
		
		public TransitArgs(Handler handler, PatchUI ui, PatchTransition transition, Vector4 value)
		{
			_handler = handler;
			_ui = ui;
			_transition = transition;
			_value = value;
		}
	}
	
	/// <summary>
	/// One sample of the tracked finger: whether it is pressed, when the sample was taken, and
	/// where on screen it was.
	/// </summary>
	private class MouseInput
	{
		public bool _down;
		public float _time;
		public Vector2 _position;
		
		public MouseInput(bool down, float time, Vector2 position)
		{
			_down = down;
			_time = time;
			_position = position;
		}
	}
	
	
	
	[HideInInspector]
	public Usage _usage;
	
	[NonSerialized]
	public PatchBehaviour _patcher;
	
	[NonSerialized]
	public PatchScrollView _scrollView;
	
	[NonSerialized]
	public PatchTableView _tableView;
	
	[NonSerialized]
	public PatchTextView _textView;
	
	[NonSerialized]
	public PatchUI _parentUI;
	
	/// <summary>
	/// Holds only UIs without a parent UI; child UIs are held in their parent's _childUIs instead.
	/// </summary>
	public static List<PatchUI> _allUIs = new List<PatchUI>();
	/// <summary>
	/// While this list is non-empty, PickMouse tests only its last entry, which blocks input to
	/// every other tree.
	/// </summary>
	public static List<PatchUI> _modals = new List<PatchUI>();
	
	[NonSerialized]
	public List<PatchUI> _childUIs = new List<PatchUI>();
	
	/// <summary>
	/// Index 0 is the UI's own rect. Indices 1 through _boundsCount are control rects filled by
	/// AddBounds, and entries beyond _boundsCount are kept for reuse.
	/// </summary>
	public List<Bounds2D> _bounds = new List<Bounds2D>();
	
	[HideInInspector]
	public bool _modal;
	
	[HideInInspector]
	public Vector2 _extent;
	
	[NonSerialized]
	public int _boundsCount;
	
	[NonSerialized]
	public PatchTransition _transition;
	
	[HideInInspector]
	public bool _clip;
	
	public Vector4 _margin;
	
	[HideInInspector]
	public bool _clipChildren;
	
	[HideInInspector]
	public PatchUI _targetClip;
	
	[NonSerialized]
	public Camera _camera;
	
	public static bool NoInput;
	
	private static int _screenWidth;
	private static int _screenHeight;
	
	public static float BoundTolerance;
	public static float DragTolerance;
	public static float _mouseTime;
	
	/// <summary>
	/// Last pointer position seen during a press; OnMouseUp sets it back to null.
	/// </summary>
	private static Vector2? _mousePosition;
	/// <summary>
	/// Time the current press began, or 0 while nothing is pressed; UpdateAll compares this value
	/// with 0 to detect press and release.
	/// </summary>
	private static float _mouseStart;
	public static Bounds2D _capture;
	/// <summary>
	/// PickUI sets both flags on a hit. Each new frame copies _hit2 into _hit, and OnMouseUp clears
	/// _hit2.
	/// </summary>
	public static bool _hit;
	private static bool _hit2;
	
	/// <summary>
	/// Sum of the drag deltas before clamping to 0..1, so overshooting past an end has to be
	/// dragged back before the value moves again. _undraggedValue is the control value when the
	/// drag first changed it.
	/// </summary>
	private float _uncappedValue;
	private float _undraggedValue;
	
	[HideInInspector]
	public bool _showBounds;
	
	[HideInInspector]
	public GameObject[] _targets = new GameObject[PatchUI.HandlerMax];
	
	[HideInInspector]
	public string[] _methods = new string[PatchUI.HandlerMax];
	
	public Action<EventArgs>[] _handlers = new Action<EventArgs>[PatchUI.HandlerMax];
	
	public static int HandlerMax = Enum.GetValues(typeof(Handler)).Length;
	
	public bool _noInput;
	
	/// <summary>
	/// Frame count of the last full UpdateAll pass; -1 before the first pass.
	/// </summary>
	public static int _frameUpdated = -1;
	
	[HideInInspector]
	public TextAnchor _align = (TextAnchor) (-1);
	
	private TextAnchor _aligned = (TextAnchor) (-1);
	
	/// <summary>
	/// UIs added to a tree after this frame's full pass, waiting for their own UpdateUI within the
	/// same frame.
	/// </summary>
	public static List<PatchUI> _lateUpdated = new List<PatchUI>();
	
	/// <summary>
	/// Seconds a press must be held before drag events are sent even when the pointer has not
	/// moved.
	/// </summary>
	public static float HoverTolerance = 0.125f;
	
	private static EventType _mouseEvent = EventType.Ignore;
	/// <summary>
	/// fingerId of the tracked touch, or -1 when no finger is tracked.
	/// </summary>
	private static int _mouseIndex = -1;
	
	/// <summary>
	/// OnEnable also calls this. It makes sure _bounds[0] exists and that _handlers has a slot for
	/// each Handler value.
	/// </summary>
	public void Awake()
	{
		if (_bounds.Count <= 0)
			_bounds.Add(new Bounds2D(this));
		
		if (_handlers.Length < HandlerMax)
			Array.Resize(ref _handlers, HandlerMax);
		
		// For each slot that has a target and a method name but no delegate yet, searches every
		// script on the target for a public instance method with that name. The method must be
		// declared on the script's own type and take exactly one EventArgs parameter. Each
		// matching script adds one delegate, and a slot that is already filled is skipped, so
		// enabling the component again does not bind twice.
		for (int i = 0; i < HandlerMax && i < _targets.Length && i < _methods.Length; i++) {
			if (null != _targets[i] && null != _methods[i] && 0 < _methods[i].Length && null == _handlers[i]) {
				MonoBehaviour[] scs = _targets[i].GetComponents<MonoBehaviour>();
				foreach (MonoBehaviour script in scs) {
					if (null == script)
						continue;
					
					MemberInfo[] members = script.GetType().FindMembers(
						MemberTypes.Method, BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public,
						Type.FilterName, _methods[i]);
					
					foreach (MemberInfo member in members) {
						MethodInfo method = (MethodInfo) member;
						ParameterInfo[] pis = method.GetParameters();
						if (1 == pis.Length && pis[0].ParameterType == typeof(EventArgs)) {
							_handlers[i] += (Action<EventArgs>) Delegate.CreateDelegate(
								typeof(Action<EventArgs>), script, _methods[i]);
							break;
						}
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Destroying the component runs the same detach as disabling it.
	/// </summary>
	private void OnDestroy()
	{
		OnDisable();
	}
	
	/// <summary>
	/// The scroll, table and text helpers act on this UI's own view, or on the parent UI's view
	/// when this UI has none, and do nothing when neither exists.
	/// </summary>
	public void ResetScroll()
	{
		PatchScrollView sv = _scrollView ?? (null != _parentUI ? _parentUI._scrollView : null);
		if (null != sv) {
			sv.Reset();
			sv.BlockScrollBars();
		}
	}
	
	public void InvalidateScroll()
	{
		PatchScrollView sv = _scrollView ?? (null != _parentUI ? _parentUI._scrollView : null);
		if (null != sv) {
			sv.Invalidate();
		}
	}
	
	public void InvalidateScroll(float scroll)
	{
		PatchScrollView sv = _scrollView ?? (null != _parentUI ? _parentUI._scrollView : null);
		if (null != sv) {
			sv.Invalidate(scroll);
		}
	}
	
	public void ResetTable()
	{
		PatchTableView tv = _tableView ?? (null != _parentUI ? _parentUI._tableView : null);
		if (null != tv) {
			tv.Reset();
			tv.BlockCells();
		}
	}
	
	public void InvalidateTable()
	{
		PatchTableView tv = _tableView ?? (null != _parentUI ? _parentUI._tableView : null);
		if (null != tv) {
			tv.Invalidate();
		}
	}
	
	public void ResetText()
	{
		PatchTextView tx = _textView ?? (null != _parentUI ? _parentUI._textView : null);
		if (null != tx) {
			tx.Reset();
			tx.BlockContents();
		}
	}
	
	public void InvalidateText()
	{
		PatchTextView tx = _textView ?? (null != _parentUI ? _parentUI._textView : null);
		if (null != tx) {
			tx.Invalidate();
		}
	}
	
	/// <summary>
	/// Links the sibling view components back to this UI and resets them. It then finds the nearest
	/// ancestor PatchUI; a Topmost UI skips that search and stays a root. The UI is moved between
	/// _allUIs and the parent's _childUIs, and the old and new parents reset their scroll, table
	/// and text layouts because their set of children changed.
	/// </summary>
	public void AttachUI()
	{
		if (null == _patcher) {
			_patcher = GetComponent<PatchBehaviour>();
			if (null != _patcher) {
				_patcher._ui = this;
			}
		}
		
		if (null == _scrollView) {
			_scrollView = GetComponent<PatchScrollView>();
			if (null != _scrollView) {
				_scrollView._ui = this;
				_scrollView.Reset();
				_scrollView.BlockScrollBars();
			}
		}
		
		if (null == _tableView) {
			_tableView = GetComponent<PatchTableView>();
			if (null != _tableView) {
				_tableView._ui = this;
				_tableView.Reset();
				_tableView.BlockCells();
			}
		}
		
		if (null == _textView) {
			_textView = GetComponent<PatchTextView>();
			if (null != _textView) {
				_textView._ui = this;
				_textView.Reset();
				_textView.BlockContents();
			}
		}
		
		if (null == _transition) {
			_transition = GetComponent<PatchTransition>();
			if (null != _transition) {
				_transition._ui = this;
			}
		}
		
		PatchUI parentUI = null;
		
		if (Usage.Topmost != _usage) {
			for (Transform parent = transform.parent; null != parent; parent = parent.parent) {
				parentUI = parent.GetComponent<PatchUI>();
				if (null != parentUI)
					break;
			}
		}
		
		if (_parentUI != parentUI) {
			if (null != _parentUI) {
				_parentUI._childUIs.Remove(this);
				
				if (Usage.Topmost != _usage) {
					_parentUI.ResetScroll();
					_parentUI.ResetTable();
					_parentUI.ResetText();
				}
				
				if (null != parentUI)
					AddToUIList(parentUI._childUIs);
				else
					AddToUIList(_allUIs);
			} else {
				_allUIs.Remove(this);
				AddToUIList(parentUI._childUIs);
			}
			
			_parentUI = parentUI;
			
			if (null != parentUI && Usage.Topmost != _usage) {
				parentUI.ResetScroll();
				parentUI.ResetTable();
				parentUI.ResetText();
			}
		} else if (null == _parentUI && 0 > _allUIs.IndexOf(this)) {
			AddToUIList(_allUIs);
		}
	}
	
	/// <summary>
	/// If this frame's full pass has already run, the UI is also queued in _lateUpdated so a later
	/// Update in the same frame still updates it.
	/// </summary>
	private void AddToUIList(List<PatchUI> uiList)
	{
		uiList.Add(this);
		if (_frameUpdated >= Time.frameCount && 0 > _lateUpdated.IndexOf(this))
			_lateUpdated.Add(this);
	}
	
	/// <summary>
	/// Cancels any gesture this UI owns with cancel set to true before the links are cleared. It
	/// then drops the back-references and removes the UI from its tree and from the late queue.
	/// </summary>
	public void DetachUI()
	{
		if (null != _capture && _capture._ui == this) {
			StopControl(_capture, Vector2.zero, true);
			_capture = null;
			_hit2 = false;
		}
		
		if (null != _patcher) {
			_patcher._ui = null;
			_patcher = null;
		}
		
		if (null != _scrollView) {
			_scrollView._ui = null;
			_scrollView = null;
		}
		
		if (null != _tableView) {
			_tableView._ui = null;
			_tableView = null;
		}
		
		if (null != _textView) {
			_textView._ui = null;
			_textView = null;
		}
		
		if (null != _transition) {
			_transition._ui = null;
			_transition = null;
		}
		
		if (null != _parentUI) {
			_parentUI._childUIs.Remove(this);
			_parentUI = null;
		} else {
			_allUIs.Remove(this);
		}
		_lateUpdated.Remove(this);
	}
	
	/// <summary>
	/// drawOrder is recursive, so each UI's value is cached for the length of the sort. The
	/// comparer sorts in descending order, which puts the lowest draw order last, where PickMouse
	/// reads it.
	/// </summary>
	public static void SortModals()
	{
		Dictionary<PatchUI, int> orders = new Dictionary<PatchUI, int>();
		
		_modals.Sort((PatchUI ui0, PatchUI ui1) => {
				int value0;
				if (!orders.TryGetValue(ui0, out value0)) {
					value0 = ui0.drawOrder;
					orders[ui0] = value0;
				}
				
				int value1;
				if (!orders.TryGetValue(ui1, out value1)) {
					value1 = ui1.drawOrder;
					orders[ui1] = value1;
				}
				
				return value1 - value0;
			});
	}

	/// <summary>
	/// A UI whose patcher is its own root reports that patcher's _order. Any other UI reports the
	/// largest order among its children, or 0 when it has none.
	/// </summary>
	private int drawOrder
	{
		get {
			if (null != _patcher && _patcher.root == _patcher)
				return _patcher._order;
			
			int order = 0;
			
			foreach (PatchUI childUI in _childUIs) {
				int value = childUI.drawOrder;
				if (order < value)
					order = value;
			}
			
			return order;
		}
	}
	
	private void OnEnable()
	{
		Awake();
		AttachUI();
		
		// Only a parentless modal UI is registered; OnDisable removes it again.
		if (null == _parentUI && _modal)
			_modals.Add(this);
		
		PickCamera();
	}
	
	private void OnDisable()
	{
		_modals.Remove(this);
		DetachUI();
	}
	
	/// <summary>
	/// Reuses the entry after _boundsCount when one exists, and otherwise appends a new entry.
	/// Setting _unchanged to false forces the reused rect to be reprojected.
	/// </summary>
	public void AddBounds(PatchBehaviour.Params behaved, PatchBlock.Control control, PatchBehaviour.Group group)
	{
		Bounds2D newBounds;
		if (_boundsCount < _bounds.Count - 1) {
			newBounds = _bounds[++_boundsCount];
			
			// If the reused entry is the live capture but now belongs to another control, the next
			// entry is swapped in so the captured object is not retargeted. With no next entry,
			// the capture is cancelled instead. For example, with four entries and _boundsCount at
			// 1, index 2 is taken, and if it is the capture, index 3 replaces it.
			if (_capture == newBounds && _capture._control != control) {
				if (_bounds.Count > _boundsCount + 1) {
					_bounds[_boundsCount] = _bounds[_boundsCount + 1];
					_bounds[_boundsCount + 1] = newBounds;
					newBounds = _bounds[_boundsCount];
				} else {
					StopControl(_capture, Vector2.zero, true);
				}
			}
			
			newBounds._unchanged = false;
		} else {
			newBounds = new Bounds2D(this);
			_bounds.Add(newBounds);
			_boundsCount++;
		}
		
		newBounds._behaved = behaved;
		
		newBounds._control = control;
		newBounds._group = group;
	}
	
	/// <summary>
	/// Marks every live rect in this UI and all its descendants as stale, so the next Contains or
	/// BoundsRect projects it again. AlignUI needs this after it moves the transform.
	/// </summary>
	public void InvalidateBounds()
	{
		for (int i = _boundsCount; i >= 0; i--)
			_bounds[i]._unchanged = false;
		
		foreach (PatchUI childUI in _childUIs)
			childUI.InvalidateBounds();
	}
	
	/// <summary>
	/// Screen rect of this UI's own extent, recomputed only when stale.
	/// </summary>
	public Rect BoundsRect()
	{
		Bounds2D bb = _bounds[0];
		if (!bb._unchanged)
			bb.Update();
		return bb._bounds;
	}
	
	/// <summary>
	/// Unlike _transition, this getter adds a PatchTransition to the GameObject when none exists.
	/// </summary>
	public PatchTransition transition
	{
		get {
			if (null == _transition) {
				_transition = gameObject.GetComponent<PatchTransition>();
				if (null == _transition)
					_transition = gameObject.AddComponent<PatchTransition>();
			}
			return _transition;
		}
	}
	
	/// <summary>
	/// Takes the position from the patcher first, then from the transition, and falls back to the
	/// raw transform.
	/// </summary>
	public Matrix4x4 transitedTransform
	{
		get {
			if (null != _patcher)
				return _patcher.transitedTransform;
			if (null != _transition)
				return _transition.TransitTransform(gameObject, transform.localToWorldMatrix);
			return transform.localToWorldMatrix;
		}
	}
	
	public Vector3 transitedPosition
	{
		get {
			if (null != _patcher)
				return _patcher.transitedPosition;
			if (null != _transition)
				return _transition.TransitPosition(gameObject, transform.position);
			return transform.position;
		}
	}
	
	public Vector3 transitedLocalPosition
	{
		get {
			if (null != _patcher)
				return _patcher.transitedLocalPosition;
			if (null != _transition)
				return _transition.TransitPosition(gameObject, transform.localPosition);
			return transform.localPosition;
		}
	}
	
	/// <summary>
	/// Gives the distances from the centre to the left, bottom, right and top clip edges. _margin.x
	/// trims the left, y the top, z the right and w the bottom. For an extent of (200, 100) and a
	/// margin of (10, 5, 20, 0) the result is (90, 50, 80, 45).
	/// </summary>
	public Vector4 clipExtent
	{
		get {
			float hw = _extent.x / 2f;
			float hh = _extent.y / 2f;
			return new Vector4(hw - _margin.x, hh - _margin.w, hw - _margin.z, hh - _margin.y);
		}
	}
	
	/// <summary>
	/// Needs _patcher to be set. With clipping off, the UI takes the clip of its target or parent
	/// when that UI clips its children, and otherwise clipping is disabled. With clipping on, the
	/// UI uses its own rect, intersected with the target's or parent's rect when that UI clips its
	/// children. All positions are in the root's local space.
	/// </summary>
	public void UpdateClip()
	{
		Patch.Clip clip = _patcher._clip;
		
		PatchUI ui = (null != _targetClip) ? _targetClip : _parentUI;
		if (!_clip) {
			if (null == ui || !ui._clipChildren)
				clip.Disable();
			else
				clip.Update(RectClip(_patcher._root.transform.InverseTransformPoint(ui.transitedPosition), ui.clipExtent));
		} else if (null == ui || !ui._clipChildren) {
			clip.Update(RectClip(_patcher._root._transited._unchangedTransform ? Vector3.zero : _patcher._root._transited.position, clipExtent));
		} else {
			clip.Update(RectClip(_patcher._root._transited._unchangedTransform ? Vector3.zero : _patcher._root._transited.position, clipExtent, _patcher._root.transform.InverseTransformPoint(ui.transitedPosition), ui.clipExtent));
		}
		
		// The clip stays unchanged only if it already was and it is either disabled or the patcher
		// has no local change; otherwise the patcher's cache is rebuilt.
		clip._unchanged &= (!clip._enable | !_patcher._localChanged);
		if (!clip._unchanged)
			_patcher.RebuildCache();
	}
	
	/// <summary>
	/// clipExtent's four distances become rect edges, each snapped by Patch.GridCeil.
	/// </summary>
	public static Rect RectClip(Vector3 pos, Vector4 extent)
	{
		return Rect.MinMaxRect(
				Patch.GridCeil(pos.x - extent.x),
				Patch.GridCeil(pos.y - extent.y),
				Patch.GridCeil(pos.x + extent.z),
				Patch.GridCeil(pos.y + extent.w));
	}
	
	public static Rect RectClip(Vector3 pos, Vector4 extent, Vector3 pos0, Vector4 extent0)
	{
		Rect rect = RectClip(pos, extent);
		return rect.Intersection(RectClip(pos0, extent0));
	}
	
	/// <summary>
	/// Centres a full-size extent on (x, y), snaps it, and intersects it with rect.
	/// </summary>
	public static Rect RectClip(float x, float y, Vector2 extent, Rect rect)
	{
		float hw = extent.x / 2f;
		float hh = extent.y / 2f;
		return Rect.MinMaxRect(
			Patch.GridCeil(x - hw),
			Patch.GridCeil(y - hh),
			Patch.GridCeil(x + hw),
			Patch.GridCeil(y + hh)
		).Intersection(rect);
	}
	
	/// <summary>
	/// Removing the delegate before adding it means calling this again does not stack duplicates.
	/// </summary>
	public void SetHandler(Handler handler, Action<EventArgs> delegator)
	{
		_handlers[(int)handler] -= delegator;
		_handlers[(int)handler] += delegator;
	}
	
	/// <summary>
	/// Swaps oldDelegator for newDelegator and, as in SetHandler, never leaves two copies of
	/// newDelegator.
	/// </summary>
	public void ResetHandler(Handler handler, Action<EventArgs> oldDelegator, Action<EventArgs> newDelegator)
	{
		_handlers[(int)handler] -= oldDelegator;
		_handlers[(int)handler] -= newDelegator;
		_handlers[(int)handler] += newDelegator;
	}
	
	/// <summary>
	/// Each overload does nothing when the slot is empty; otherwise it builds a new argument object
	/// and calls every delegate in the slot.
	/// </summary>
	public void FireEvent(Handler handler)
	{
		if (null != _handlers[(int)handler])
			_handlers[(int)handler](new EventArgs(handler, this));
	}
	
	public void FireEvent(Handler handler, PatchBehaviour.Group group, PatchBlock.Control control)
	{
		if (null != _handlers[(int)handler])
			_handlers[(int)handler](new ControlArgs(handler, this, group, control));
	}
	
	public void FireEvent(Handler handler, PatchTableView.Cell cell)
	{
		if (null != _handlers[(int)handler])
			_handlers[(int)handler](new CellArgs(handler, this, cell));
	}
	
	public void FireEvent(Handler handler, PatchBehaviour.Group contents)
	{
		if (null != _handlers[(int)handler])
			_handlers[(int)handler](new ContentArgs(handler, this, contents));
	}
	
	public void FireEvent(Handler handler, PatchTransition transition, Vector4 value)
	{
		if (null != _handlers[(int)handler])
			_handlers[(int)handler](new TransitArgs(handler, this, transition, value));
	}
	
	/// <summary>
	/// Takes the first enabled camera whose culling mask includes this object's layer; layer 5, for
	/// example, gives mask 32. _camera keeps its old value when no camera matches.
	/// </summary>
	public void PickCamera()
	{
		int mask = 1 << gameObject.layer;
		foreach (Camera camera in Camera.allCameras) {
			if (camera.enabled && 0 != (camera.cullingMask & mask)) {
				_camera = camera;
				break;
			}
		}
	}
	
	/// <summary>
	/// Subtracts the world point at (old x, new y) from the one at (new x, old y). For a camera
	/// whose axes line up with the screen, x is the world distance the pointer moved right and y is
	/// the world distance it moved down. DragControl depends on that sign.
	/// </summary>
	public Vector3 CameraDelta(Vector2 newPos, Vector2 oldPos, float depth)
	{
		return _camera.ScreenToWorldPoint(new Vector3(newPos.x, oldPos.y, depth)) - _camera.ScreenToWorldPoint(new Vector3(oldPos.x, newPos.y, depth));
	}
	
	private bool alignable	{ get { return 0 <= (int) _align && 0f < _extent.x && 0f < _extent.y; } }
	private bool needsAlign	{ get { return _aligned != _align && alignable; } }
	
	/// <summary>
	/// Finds the nearest ancestor with a positive extent and aligns it first, so this UI is placed
	/// against the ancestor's final rect. With no such ancestor it uses the camera's full pixel
	/// rect.
	/// </summary>
	private Rect outerBounds
	{
		get {
			PatchUI ui = _parentUI;
			for (; null != ui; ui = ui._parentUI) {
				if (0f < ui._extent.x && 0f < ui._extent.y)
					break;
			}
			
			if (null != ui) {
				if (ui.needsAlign) {
					ui.AlignUI();
				}
				return ui.BoundsRect();
			} else {
				return new Rect(0, 0, _camera.pixelWidth, _camera.pixelHeight);
			}
		}
	}
	
	/// <summary>
	/// Keeps the UI's screen size and moves its rect to the anchor inside the outer rect. With
	/// MiddleCenter, an outer rect of (0, 0, 800, 600) and a 200 by 100 inner rect, the inner rect
	/// lands at (300, 250). An anchor with no case here leaves the rect in place.
	/// </summary>
	public void AlignUI()
	{
		if (null == _camera) {
			PickCamera();
			if (null == _camera)
				return;
		}
		
		Camera camera = _camera;
		
		Rect ib = BoundsRect();
		Rect ob = outerBounds;
		
		switch (_align)
		{
			case TextAnchor.MiddleCenter:
				ib.x = ob.x + (ob.width - ib.width) / 2f;
				ib.y = ob.y + (ob.height - ib.height) / 2f;
				break;
			case TextAnchor.MiddleLeft:
				ib.x = ob.x;
				ib.y = ob.y + (ob.height - ib.height) / 2f;
				break;
			case TextAnchor.MiddleRight:
				ib.x = ob.x + ob.width - ib.width;
				ib.y = ob.y + (ob.height - ib.height) / 2f;
				break;
			case TextAnchor.UpperLeft:
				ib.x = ob.x;
				ib.y = ob.y + ob.height - ib.height;
				break;
			case TextAnchor.UpperCenter:
				ib.x = ob.x + (ob.width - ib.width) / 2f;
				ib.y = ob.y + ob.height - ib.height;
				break;
			case TextAnchor.UpperRight:
				ib.x = ob.x + ob.width - ib.width;
				ib.y = ob.y + ob.height - ib.height;
				break;
			case TextAnchor.LowerLeft:
				ib.x = ob.x;
				ib.y = ob.y;
				break;
			case TextAnchor.LowerCenter:
				ib.x = ob.x + (ob.width - ib.width) / 2f;
				ib.y = ob.y;
				break;
			case TextAnchor.LowerRight:
				ib.x = ob.x + ob.width - ib.width;
				ib.y = ob.y;
				break;
		}
		
		Vector2 center = ib.center;
		// Turns the new centre back into world space at the UI's near depth. When there is a
		// parent UI, x and y are taken relative to the parent's transited position.
		Vector3 pos = camera.ScreenToWorldPoint(new Vector3(center.x, center.y, _bounds[0]._depths.x));
		Vector3 localPos = transform.localPosition;
		
		if (null != _parentUI) {
			Vector3 parentOrigin = _parentUI.transitedPosition;
			
			pos.x -= parentOrigin.x;
			pos.y -= parentOrigin.y;
		}
		
		float dx = localPos.x - pos.x;
		float dy = localPos.y - pos.y;
		
		const float epsilon = 0.000001f;
		
		// The transform moves only when the squared shift exceeds epsilon, which avoids tiny
		// rewrites every frame.
		if (dx * dx + dy * dy > epsilon)
			transform.localPosition = new Vector3(pos.x, pos.y, localPos.z);
		
		InvalidateBounds();
		
		_aligned = _align;
	}
	
	/// <summary>
	/// Clears the applied anchor here and in every descendant so the next UpdateUI aligns them
	/// again. It returns whether any UI in the subtree can be aligned.
	/// </summary>
	public bool RealignUI()
	{
		bool realigned = alignable;
		
		_aligned = (TextAnchor) (-1);
		
		for (int i = 0; i < _childUIs.Count; i++)
			realigned |= _childUIs[i].RealignUI();
		
		return realigned;
	}
	
	/// <summary>
	/// Removes this UI from the late queue so it is not updated twice in a frame.
	/// </summary>
	private void UpdateUI()
	{
		_lateUpdated.Remove(this);
		
		bool updated = false;
		Vector2 scroll = Vector2.zero;
		// Repeats the scroll, table and text updates until none of them reports a change. The
		// table can adjust the scroll through ref, and that value is fed back into the scroll view
		// on the next pass. The non-short-circuit | makes both the table and the text update on
		// every pass.
		do {
			if (null != _scrollView) {
				if (updated) {
					_scrollView._unchanged = false;
					_scrollView._scroll = scroll;
				}
				updated = _scrollView.UpdateScroll();
				scroll = _scrollView._scroll;
			}
			updated = (null != _tableView && _tableView.UpdateTable(ref scroll, updated))
					| (null != _textView && _textView.UpdateText(updated));
		} while (updated);
		
		if (needsAlign) {
			AlignUI();
		}
		
		if (null != _transition && 0 <= _transition._transition && _transition.changed) {
			_transition.UpdateTransition(-1);
			_transition._lastRatio = _transition._ratio;
		}
		
		if (null != _patcher) {
			_patcher.UpdateRoot();
			UpdateClip();
		}
		
		// Children are updated after the parent's layout, alignment, root update and clip are
		// settled.
		for (int i = 0; i < _childUIs.Count; i++)
			_childUIs[i].UpdateUI();
	}
	
	private void Update()
	{
		UpdateAll();
	}
	
	/// <summary>
	/// Every enabled PatchUI's Update calls this, but only the first call in a frame does the full
	/// pass. Later calls in that frame update only the UIs in _lateUpdated. The snapshot is needed
	/// because UpdateUI removes entries from the list while it is being walked.
	/// </summary>
	public static void UpdateAll()
	{
		if (_frameUpdated == Time.frameCount) {
			PatchUI[] queued = _lateUpdated.ToArray();
			for (int i = 0; i < queued.Length; i++) {
				PatchUI ui = queued[i];
				if (_lateUpdated.Contains(ui))
					ui.UpdateUI();
			}
			return;
		}
		_frameUpdated = Time.frameCount;
		
		_lateUpdated.Clear();
		
		_hit = _hit2;
		
		// Each pre-updater is stepped once per frame. A finished one is set to null rather than
		// removed, so the indices do not shift.
		for (int i = 0; i < PatchBehaviour._preupdaters.Count; i++) {
			if (PatchBehaviour._preupdaters[i] != null && !PatchBehaviour._preupdaters[i].MoveNext())
				PatchBehaviour._preupdaters[i] = null;
		}
		
		List<MouseInput> inputs = new List<MouseInput>();
		
		int t = 0;
		for (; t < Input.touchCount; t++) {
			Touch touch = Input.touches[t];
			
			// When no finger is tracked, the first touch that begins is tracked. If it already has
			// a deltaTime, an extra press is recorded at its previous position so the gesture
			// starts where the finger first landed.
			if (-1 == _mouseIndex) {
				if (TouchPhase.Began == touch.phase) {
					_mouseTime = Time.time;
					_mouseIndex = touch.fingerId;
					
					if (0 < touch.deltaTime) {
						inputs.Add(new MouseInput(true,
								_mouseTime - touch.deltaTime,
								touch.position - touch.deltaPosition));
					}
					inputs.Add(new MouseInput(true, _mouseTime, touch.position));
					break;
				}
			} else if (_mouseIndex == touch.fingerId) {
				_mouseTime = Time.time;
				
				switch (touch.phase) {
				case TouchPhase.Stationary:
				case TouchPhase.Moved:
					inputs.Add(new MouseInput(true, _mouseTime, touch.position));
					break;
				case TouchPhase.Ended:
				case TouchPhase.Canceled:
					_mouseIndex = -1;
					inputs.Add(new MouseInput(false, _mouseTime, touch.position));
					break;
				}
				
				break;
			}
		}
		
		// The loop ran to the end without breaking, so the tracked finger has gone. A release with
		// a NaN position ends the gesture.
		if (t >= Input.touchCount && -1 != _mouseIndex) {
			_mouseTime = Time.time;
			_mouseIndex = -1;
			inputs.Add(new MouseInput(false, _mouseTime, new Vector2(float.NaN, float.NaN)));
		}
		
		// NoInput stops dispatch but not finger tracking. A sample whose pressed state differs
		// from whether a press is active becomes MouseDown or MouseUp. Otherwise a drag is sent
		// once the pointer moves past DragTolerance or is held longer than HoverTolerance, and
		// after that on every pressed sample.
		for (int i = 0; !NoInput && i < inputs.Count; i++) {
			MouseInput input = inputs[i];
			_mouseTime = input._time;
			
			if ((0f != _mouseStart) != input._down) {
				if (input._down) {
					DoGUI(EventType.MouseDown, input._position, 0f);
					_mouseStart = _mouseTime;
				} else {
					DoGUI(EventType.MouseUp, input._position, 0f);
					_mouseStart = 0f;
				}
			} else if (EventType.MouseDown == _mouseEvent && (MouseDragged(input._position) || Time.time - _mouseStart > HoverTolerance) || EventType.MouseDrag == _mouseEvent) {
				DoGUI(EventType.MouseDrag, input._position, 0f);
			}
		}
		
		// A size of 0 means there is no previous frame to compare with, so the first frame never
		// counts as a resize. After a resize every tree is realigned before it is updated.
		bool changed = (0 != _screenWidth && _screenWidth != Screen.width)
					 | (0 != _screenHeight && _screenHeight != Screen.height);
		_screenWidth = Screen.width;
		_screenHeight = Screen.height;

		for (int i = 0; i < _allUIs.Count; i++) {
			PatchUI ui = _allUIs[i];
			if (changed) {
				ui.RealignUI();
			}
			ui.UpdateUI();
		}
	}
	
	private static bool MouseDragged(Vector2 pos)
	{
		return MouseMoved(pos, DragTolerance);
	}
	
	/// <summary>
	/// Compares each axis with the last pointer position and returns false when there is none. With
	/// a tolerance of 5, a move of (3, -6) counts as moved.
	/// </summary>
	private static bool MouseMoved(Vector2 pos, float tolerance)
	{
		Vector2 moved = pos - (_mousePosition.HasValue ? _mousePosition.Value : pos);
		return moved.x > tolerance || moved.x < -tolerance || moved.y > tolerance || moved.y < -tolerance;
	}
	
	private static void DoGUI(EventType eventType, Vector2 mousePosition, float mouseScroll)
	{
		switch (eventType)
		{
			case EventType.MouseDrag:
				OnMouseDrag(mousePosition);
				break;
			case EventType.MouseDown:
				OnMouseDown(mousePosition);
				break;
			case EventType.MouseUp:
				OnMouseUp(mousePosition);
				break;
		}
		
		// Recorded after dispatch, so during the handlers _mouseEvent still holds the previous
		// event.
		_mouseEvent = eventType;
	}
	
	private static void OnMouseDrag(Vector2 pos)
	{
		// If the press hit nothing, picking is tried again at the press position, this time asking
		// for draggable targets.
		if (null == _capture && EventType.MouseDown == _mouseEvent) {
			_capture = DoMouseDown(_mousePosition.Value, true);
		}
		
		while (null != _capture) {
			if (null != _capture._control) {
				// A control inside a clip UI that has a scroll view asks that UI for a draggable
				// target. If one is found, the control is cancelled and the loop continues with
				// the new capture. If none is found, the loop stops and the control is not
				// dragged.
				if (null != _capture._ui && null != _capture._ui._targetClip && null != _capture._ui._targetClip._scrollView) {
					Bounds2D newCapture = _capture._ui._targetClip.PickUI(pos, true);
					if (null != newCapture) {
						_capture._ui.StopControl(_capture, pos, true);
						_capture = newCapture;
						continue;
					}
					break;
				}
				
				// Once the pointer moves over a non-draggable control inside a scrolling parent,
				// picking runs again. A different target, usually the scroll view's own rect,
				// takes over, so dragging across a button scrolls the list.
				if (null != _capture._ui._parentUI && null != _capture._ui._parentUI._scrollView) {
					Vector2? current = _mousePosition;
					if (pos != current && !_capture._control.draggable) {
						Bounds2D newCapture = DoMouseDown(pos, true);
						if (newCapture != null && _capture != newCapture) {
							_capture._ui.StopControl(_capture, pos, true);
							_capture = newCapture;
							continue;
						}
					}
				}
				
				_capture._ui.DragControl(_capture, pos, _mousePosition.Value);
			} else if (null != _capture._ui._scrollView) {
				_capture._ui._scrollView.DragScroll(pos, _mousePosition.Value);
			}
			break;
		}
		
		_mousePosition = pos;
	}
	
	private static void OnMouseDown(Vector2 pos)
	{
		_capture = DoMouseDown(pos, false);
		if (null != _capture && null != _capture._control) {
			// OnChange fires on press so handlers can react to the highlighted state.
			_capture._ui.FireEvent(PatchUI.Handler.OnChange, _capture._group, _capture._control);
		}
		
		_mousePosition = pos;
	}
	
	/// <summary>
	/// Starts the picked control, and also starts the clip UI's scroll so that scroll can take over
	/// later. A non-control pick starts its UI's scroll view. _capture still holds the previous
	/// capture here, so an active text input ends unless the new pick is that same UI's non-control
	/// rect.
	/// </summary>
	private static Bounds2D DoMouseDown(Vector2 pos, bool dragging)
	{
		Bounds2D capture = PickMouse(pos, dragging);
		if (null != capture) {
			if (capture.withControl) { // control
				capture._ui.StartControl(capture);
				
				if (null != capture._ui._targetClip && null != capture._ui._targetClip._scrollView)
					capture._ui._targetClip._scrollView.StartScroll();
			} else { // scroll view
				PatchScrollView scrollView = capture._ui._scrollView;
				if (null != scrollView) {
					scrollView.StartScroll();
				}
			}
		}

		if (null != _capture) {
			PatchTextView textView = _capture._ui._textView;
			if (null != textView && textView._inputting) {
				if (null == capture || capture._ui != _capture._ui || capture.withControl)
					textView.StopInput();
			}
		}
		
		return capture;
	}
	
	/// <summary>
	/// Only the last modal is tested while any modal exists; otherwise every root is tested. The
	/// smallest near depth wins, and on a tie the earlier UI is kept.
	/// </summary>
	private static Bounds2D PickMouse(Vector2 pos, bool dragging)
	{
		Bounds2D capture = null;
		
		if (_modals.Count > 0) {
			capture = _modals[_modals.Count - 1].PickUI(pos, dragging);
		} else {
			foreach (PatchUI ui in _allUIs) {
				Bounds2D other = ui.PickUI(pos, dragging);
				if (null != other) {
					if (null == capture || capture._depths.x > other._depths.x)
						capture = other;
				}
			}
		}
		
		return capture;
	}
	
	/// <summary>
	/// A control release stops the clip scroll and ends the control without cancelling. A
	/// non-control release stops the scroll, and if the UI has a text view, _capture is kept while
	/// text input starts, so the next press can end that input.
	/// </summary>
	private static void OnMouseUp(Vector2 pos)
	{
		if (null != _capture) {
			if (_capture.withControl) {
				// control
				if (null != _capture._ui._targetClip && null != _capture._ui._targetClip._scrollView)
					_capture._ui._targetClip._scrollView.StopScroll(pos, _mousePosition.Value);
				
				_capture._ui.StopControl(_capture, pos, false);
				_capture = null;
			} else {
				// scroll view
				PatchScrollView scrollView = _capture._ui._scrollView;
				if (null != scrollView) {
					scrollView.StopScroll(pos, _mousePosition.Value);
				}
				
				PatchTextView textView = _capture._ui._textView;
				if (null != textView) {
					textView.StartInput();
				} else {
					_capture = null;
				}
			}
		}
		
		_hit2 = false;
		_mousePosition = null;
	}
	
	/// <summary>
	/// Returns null when input is off or there is no enabled camera. While a scroll view's
	/// transition has begun, its children and controls are skipped.
	/// </summary>
	public Bounds2D PickUI(Vector2 pos, bool draggable)
	{
		if (_noInput)
			return null;
		
		if (null == _camera) {
			PickCamera();
			if (null == _camera)
				return null;
		}
		if (!_camera.enabled)
			return null;
			
		Bounds2D picked = null;
		
		if (null == _scrollView || null == _transition || !_transition.begun) {
			// Children are tested only when this UI does not clip them or the pointer is inside
			// its rect. Any child hit beats this UI's own controls, and among children the nearest
			// one wins.
			if (!_clipChildren || _bounds[0].Contains(pos)) {
				for (int i = 0; i < _childUIs.Count; i++) {
					Bounds2D other = _childUIs[i].PickUI(pos, draggable);
					if (null != other) {
						if (null == picked || picked._depths.x > other._depths.x)
							picked = other;
					}
				}
			}
			
			if (null != picked)
				return picked;
			
			// Control rects are tested from the last added down to index 1. Disabled and hidden
			// controls are skipped, and so are non-draggable controls when a draggable target is
			// requested.
			for (int i = _boundsCount; i > 0; i--) {
				picked = _bounds[i];
				if (null == picked._control || (!draggable || picked._control.draggable) && PatchBehaviour.Frame.State.Disabled != picked._control._state && !picked._control._frame._hidden) {
					if (picked.Contains(pos)) {
						_hit = true;
						_hit2 = true;
						return picked;
					}
				}
			}
		}
		
		picked = _bounds[0];
		
		// A hit on the own rect sets the hit flags even when it returns null. The rect itself is
		// returned only for a drag on a scroll view or a press on a text view.
		if (picked.Contains(pos)) {
			_hit = true;
			_hit2 = true;
			if ((draggable && null != _scrollView)
				||(!draggable && null != _textView))
				return picked;
		}
		
		return null;
	}
	
	/// <summary>
	/// Highlights the control, marks it for redraw, and seeds _uncappedValue for the control types
	/// that can be dragged.
	/// </summary>
	public void StartControl(Bounds2D capture)
	{
		PatchBlock.Control c = capture._control;
		if (null == c)
			return;
		
		c._state = PatchBehaviour.Frame.State.Highlighted;
		((PatchBlock)capture._group._patcher).InvalidateControl(c);
		
		switch (c._type) {
		case PatchBlock.Control.Type.Slider:
		case PatchBlock.Control.Type.ScrollBar:
		case PatchBlock.Control.Type.Switch:
			_uncappedValue = c._value;
			break;
		}
	}

	public void DragControl(Bounds2D capture, Vector2 newPos, Vector2 oldPos)
	{
		PatchBlock.Control c = capture._control;
		if (!c.draggable)
			return;
		
		// Horizontal controls add the x shift divided by the width; for example, 50 units on a
		// 200-unit slider adds 0.25. Vertical controls divide the y shift by the height. Because
		// of CameraDelta's sign, moving up raises a vertical slider and lowers a scroll bar.
		if (!c.vertical) {
			_uncappedValue += CameraDelta(newPos, oldPos, capture._depths.x).x / c._width;
		} else if (PatchBlock.Control.Type.ScrollBar != c._type) {
			_uncappedValue -= CameraDelta(newPos, oldPos, capture._depths.x).y / c._height;
		} else {
			_uncappedValue += CameraDelta(newPos, oldPos, capture._depths.x).y / c._height;
		}
		
		float value = Mathf.Clamp01(_uncappedValue);
		
		// The value from before the first change is saved for cancelling. A scroll bar pushes its
		// value into the parent's scroll and then fires OnChange like a slider. A switch changes
		// silently until it is released.
		if (c._value != value) {
			if (!c._dragging) {
				_undraggedValue = c._value;
				c._dragging = true;
			}
			
			c._value = value;
			((PatchBlock)capture._group._patcher).InvalidateControl(c);
			switch (c._type) {
			case PatchBlock.Control.Type.ScrollBar:
				_parentUI.InvalidateScroll(value);
				goto case PatchBlock.Control.Type.Slider;
			case PatchBlock.Control.Type.Slider:
				FireEvent(PatchUI.Handler.OnChange, capture._group, capture._control);
				break;
			}
		}
	}
	
	/// <summary>
	/// Unlike hit testing, the release checks use the raw rect without BoundTolerance. A button
	/// always fires OnChange, and fires OnClick only on a release inside its rect that is not
	/// cancelled.
	/// </summary>
	public void StopControl(Bounds2D capture, Vector2 pos, bool cancel)
	{
		PatchBlock.Control c = capture._control;
		if (null == c)
			return;
		
		PatchBlock patcher = null != capture._group ? (PatchBlock)capture._group._patcher : null;
		
		bool dragging = c._dragging;
		c._dragging = false;
		
		switch (c._type) {
		case PatchBlock.Control.Type.Button:
			c._state = PatchBehaviour.Frame.State.Normal;
			
			if (null != patcher) {
				patcher.InvalidateControl(c);
			}
			
			FireEvent(PatchUI.Handler.OnChange, capture._group, c);

			if (!cancel && capture._bounds.Contains(pos))
				FireEvent(PatchUI.Handler.OnClick, capture._group, c);
			
			break;
		case PatchBlock.Control.Type.CheckBox:
			// An inside release that is not cancelled flips a checkbox between 0 and 1 and fires
			// OnChange, then OnClick. Any other release only restores the Selected or Normal state
			// from the value.
			if (!cancel && capture._bounds.Contains(pos)) {
				c._value = 1f - c._value;
				
				c._state = (c._value != 0f) ? PatchBehaviour.Frame.State.Selected : PatchBehaviour.Frame.State.Normal;
				
				if (null != patcher) {
					patcher.InvalidateControl(c);
				}
				
				FireEvent(PatchUI.Handler.OnChange, capture._group, c);
				FireEvent(PatchUI.Handler.OnClick, capture._group, c);
			} else {
				c._state = (c._value != 0f) ? PatchBehaviour.Frame.State.Selected : PatchBehaviour.Frame.State.Normal;
				
				if (null != patcher) {
					patcher.InvalidateControl(c);
				}
				
				FireEvent(PatchUI.Handler.OnChange, capture._group, c);
			}
			
			break;
		case PatchBlock.Control.Type.Switch:
			c._state = PatchBehaviour.Frame.State.Normal;
			
			if (!cancel) {
				if (!dragging) {
					if (capture._bounds.Contains(pos)) {
						// A tap flips the rounded value, so 0.3 becomes 1 and 0.7 becomes 0.
						c._value = (float) (1 - (c._value < 0.5f ? 0 : 1));
						
						if (null != patcher)
							patcher.InvalidateControl(c);
						
						FireEvent(PatchUI.Handler.OnChange, capture._group, c);
					}
				} else {
					if (null != patcher) {
						patcher.InvalidateControl(c);
					}
					// After a drag the value is not snapped; OnChange fires only if it differs
					// from the rounded value at the start of the drag.
					if (c._value != (float) (_undraggedValue < 0.5f ? 0 : 1)) {
						FireEvent(PatchUI.Handler.OnChange, capture._group, c);
					}
				}
			} else {
				// Cancelling a dragged switch puts back the value it had before the drag.
				if (dragging)
					c._value = _undraggedValue;
				
				if (null != patcher)
					patcher.InvalidateControl(c);
			}
			
			break;
		default:
			c._state = PatchBehaviour.Frame.State.Normal;
			
			if (null != patcher)
				patcher.InvalidateControl(c);
			
			FireEvent(PatchUI.Handler.OnChange, capture._group, c);
			break;
		}
	}
}
