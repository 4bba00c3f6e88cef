/*
 * Lays out a virtual grid of rows and columns and materializes only the cells inside the visible
 * window. BlockCells chooses the cell template blocks. UpdateTable turns a scroll position into
 * visible row and column ranges, recycles cells that left the window through OnReuseCell, creates
 * or reuses cells for the new window with frame groups cloned from each block, fires OnUpdate so
 * handlers can fill them, and positions every group's frame. Non-renderer children of a block are
 * copied per cell under a virtual object that follows the cell. EnsureVisible writes into the
 * sibling PatchScrollView's position.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// This class attached to game object enables provides data array to UI.
/// </summary>
[RequireComponent(typeof(PatchUI))]
[ExecuteInEditMode]
[AddComponentMenu("Patch/Table View")]
public class PatchTableView : MonoBehaviour {
	/// <summary>
	/// Virtual objects are named with this prefix, the table name and a ",row,col)" suffix;
	/// CloneGroups finds an existing one for a cell by that suffix.
	/// </summary>
	private const string VirtualName = "Virtual Cell(";

	[NonSerialized]
	public PatchUI _ui;
	[HideInInspector]
	public float _headerHeight;
	[HideInInspector]
	public float _footerHeight;
	[HideInInspector]
	public float _rowHeight;
	[HideInInspector]
	public float _colWidth;
	[HideInInspector]
	public int _rowCount;
	[HideInInspector]
	public int _colCount;
	[NonSerialized]
	public bool _unchanged = false;

	/// <summary>
	/// A from of -1 with count 0 means no cell is visible yet.
	/// </summary>
	private UnityEngine.SocialPlatforms.Range _visibleRows = new UnityEngine.SocialPlatforms.Range(-1, 0);
	private UnityEngine.SocialPlatforms.Range _visibleCols = new UnityEngine.SocialPlatforms.Range(-1, 0);

	[NonSerialized]
	public PatchBlock[] _blocks = new PatchBlock[0];
	/// <summary>
	/// Keyed by row | (col &lt;&lt; 16), so keys stay distinct only while row is below 65536.
	/// </summary>
	public Dictionary<int, Cell> _cells = new Dictionary<int, Cell>();
	[HideInInspector]
	public List<Transform> _virtuals = new List<Transform>();

	void OnDestroy() {
		OnDisable();
	}
	void OnEnable() {
		if (_ui == null) {
			_ui = GetComponent<PatchUI>();
			if (_ui != null) {
				// If another table view is registered on the UI, this one resets itself and takes
				// over.
				if (_ui._tableView != null && _ui._tableView != this) {
					Reset();
					_ui._tableView = this;
				}
				_ui.AttachUI();
			}
		}
		for (int i = 0; i < _virtuals.Count; ) {
			if (_virtuals[i] == null) {
				_virtuals.RemoveAt(i);
			} else {
				i++;
			}
		}
		_unchanged = false;
	}
	/// <summary>
	/// Rebuilds the block caches, then Reset removes every cell's groups and empties _blocks.
	/// </summary>
	void OnDisable() {
		foreach (var block in _blocks) {
			block.RebuildCache();
		}
		Reset();
		if (_ui != null) {
			_ui._tableView = null;
			_ui = null;
		}
	}

	/// <summary>
	/// Updates table view.
	/// </summary>
	public bool UpdateTable(ref Vector2 scroll, bool forceUpdate = false) {
		bool changed = false;
		if (_ui._childUIs.Count <= 0) { // no scroll view backward compatibility
			_visibleRows.from = -1;
			_visibleRows.count = 0;
			_visibleCols.from = -1;
			_visibleCols.count = 0;
			return changed;
		}
		UnityEngine.SocialPlatforms.Range rows, cols;
		// Full content size, e.g. header 20, footer 10 and 50 rows of 30 give 1530.
		float height = _headerHeight + _footerHeight + _rowHeight * _rowCount;
		float width = _colWidth * _colCount;
		if (_blocks.Length > 0) {
			Vector2 size = _blocks[0]._ui._extent;
			// On a content size change the scroll is rescaled to keep the same pixel offset: old
			// 1000, view 400, scroll 0.5 is offset 300, which becomes 300/1200 = 0.25 for height
			// 1600; changed tells the caller scroll was rewritten.
			if (size.y != height || size.x != width) {
				if (height > _ui._extent.y) {
					scroll.y = Mathf.Clamp01(scroll.y * (size.y - _ui._extent.y) / (height - _ui._extent.y));
				} else {
					scroll.y = 0;
				}
				if (width > _ui._extent.x) {
					scroll.x = Mathf.Clamp01(scroll.x * (size.x - _ui._extent.x) / (width - _ui._extent.x));
				} else {
					scroll.x = 0;
				}
				changed = true;
			}
		}
		// Example: height 1530, view 300, scroll 0.5 gives offset 615, first row (615-20)/30 = 19,
		// count 10+1 = 11, capped by the 31 remaining rows.
		rows.from = Mathf.Max((int)(((height - _ui._extent.y) * scroll.y - _headerHeight) / _rowHeight), 0);
		rows.count = Mathf.Min((int)(_ui._extent.y / _rowHeight + 0.999f) + 1, _rowCount - rows.from);
		cols.from = Mathf.Max((int)((width - _ui._extent.x) * scroll.x / _colWidth), 0);
		cols.count = Mathf.Min((int)(_ui._extent.x / _colWidth + 0.999f) + 1, _colCount - cols.from);
		// Skips layout only when nothing is invalidated and the visible window is unchanged.
		if (_unchanged && !forceUpdate && _visibleRows.Equals(rows) && _visibleCols.Equals(cols)) return changed;
		// Content is centered on the origin, so top is the first row's center and left the first
		// column's center.
		float top = (height - _rowHeight) / 2 - _headerHeight;
		float left = (_colWidth - width) / 2;
		if (rows.from > 0) {
			top -= _rowHeight * rows.from;
		}
		if (cols.from > 0) {
			left += _colWidth * cols.from;
		}
		// Cells of the old window outside the new one are announced through OnReuseCell and kept
		// in freeCells for reuse.
		List<Cell> freeCells = new List<Cell>();
		for (int c = _visibleCols.from; c < _visibleCols.from + _visibleCols.count; c++) {
			for (int r = _visibleRows.from; r < _visibleRows.from + _visibleRows.count; r++) {
				if (
					c >= cols.from && c < cols.from + cols.count &&
					r >= rows.from && r < rows.from + rows.count
				) {
					continue;
				}
				int key = r | (c << 16);
				Cell cell;
				if (_cells.TryGetValue(key, out cell)) {
					_ui.FireEvent(PatchUI.Handler.OnReuseCell, cell);
					_cells.Remove(key);
					freeCells.Add(cell);
				}
			}
		}
		for (int b = 0; b < _blocks.Length; b++) {
			_blocks[b]._ui._extent.Set(width, height);
			_blocks[b].RemoveDefaultGroup();
		}
		for (int c = cols.from; c < cols.from + cols.count; c++) {
			float pos = top;
			for (int r = rows.from; r < rows.from + rows.count; r++) {
				Cell cell;
				int key = r | (c << 16);
				PatchBehaviour.Group[] groups;
				// A missing cell takes a freed one, rekeyed and regrouped, or a new one, and
				// always gets OnUpdate; an existing cell gets OnUpdate only if groups were cloned
				// or it was invalidated.
				if (!_cells.TryGetValue(key, out cell)) {
					if (freeCells.Count > 0) {
						cell = freeCells[0];
						cell._row = r;
						cell._col = c;
						_cells[key] = cell;
						Array.Resize(ref cell._groups, _blocks.Length);
						groups = cell._groups;
						CloneGroups(groups, cell);
						freeCells.RemoveAt(0);
					} else {
						cell = new Cell(r, c);
						_cells[key] = cell;
						groups = new PatchBehaviour.Group[_blocks.Length];
						cell._groups = groups;
						CloneGroups(groups, cell);
					}
					_ui.FireEvent(PatchUI.Handler.OnUpdate, cell);
				} else {
					Array.Resize(ref cell._groups, _blocks.Length);
					groups = cell._groups;
					if (CloneGroups(groups, cell) || !cell._unchanged) {
						_ui.FireEvent(PatchUI.Handler.OnUpdate, cell);
					}
				}
				cell._unchanged = true;
				for (int b = 0; b < groups.Length; b++) {
					PatchBehaviour.Frame frame = groups[b]._frame;
					// A frame stays unchanged only if its position did not move, and each block's
					// flag accumulates the AND of its frames.
					frame._unchanged &= (frame._position.y == pos && frame._position.x == left);
					frame._position.y = pos;
					frame._position.x = left;
					if (cell._virtual != null) {
						cell._virtual.localPosition = frame._position;
					}
					_blocks[b]._unchanged &= frame._unchanged;
				}
				pos -= _rowHeight;
			}
			left += _colWidth;
		}
		// Freed cells not reused lose their groups and their virtual object.
		if (freeCells.Count > 0) {
			do {
				Cell cell = freeCells[0];
				for (int b = 0; b < cell._groups.Length; b++) {
					_blocks[b].RemoveGroup(cell._groups[b]);
				}
				if (cell._virtual != null) {
					_virtuals.Remove(cell._virtual);
					Destroy(cell._virtual.gameObject);
				}
				freeCells.RemoveAt(0);
			} while (freeCells.Count > 0);
		}
		_visibleRows = rows;
		_visibleCols = cols;
		_unchanged = true;
		return changed;
	}

	/// <summary>
	/// Makes sure each block has a group for the cell filled with frame clones, and gives the cell
	/// a virtual object holding copies of the first decorated block's decorations; returns true
	/// when anything was cloned.
	/// </summary>
	private bool CloneGroups(PatchBehaviour.Group[] groups, Cell cell) {
		bool cloned = false;
		List<Transform> decos = new List<Transform>();
		for (int b = 0; b < groups.Length; b++) {
			var group = groups[b];
			var block = _blocks[b];
			if (group == null) {
				group = block.AddGroup();
				groups[b] = group;
			}
			if (group.size <= 0) {
				for (int i = 0; i < block._group.Count; i++) {
					block.CloneFrame(block._group[i], group._frames);
				}
				PatchBlock.RecontrolFrames(group._frames);
				cloned = true;
			}
			if (decos.Count <= 0) {
				foreach (Transform child in block.transform) {
					// Decorations are children whose names do not start with "Patch Renderer" and
					// that are not virtual objects themselves.
					if (!child.name.StartsWith("Patch Renderer")) {
						if (!_virtuals.Contains(child))
							decos.Add(child);
					}
				}
			}
		}
		if (decos.Count > 0) {
			string index = "," + cell._row.ToString() + ',' + cell._col + ')';
			if (cell._virtual == null) {
				Transform search = _virtuals.Find(delegate(Transform t) {
					return t.name.EndsWith(index);
				});
				// A virtual object carried over in _virtuals is reattached by its suffix;
				// otherwise a new one is created beside the decorations.
				if (search == null) {
					search = new GameObject().transform;
					search.parent = decos[0].parent;
					_virtuals.Add(search);
				}
				cell._virtual = search;
			}
			cell._virtual.name = VirtualName + this.name + index;
			// Decorations are copied only into an empty virtual object and activated, so reused
			// cells keep their existing copies.
			if (cell._virtual.childCount <= 0) {
				for (int i = 0; i < decos.Count; i++) {
					var child = (GameObject)Instantiate(decos[i].gameObject);
					child.transform.parent = cell._virtual;
					child.SetActive(true);
				}
				cloned = true;
			}
		} else if (cell._virtual != null) {
			_virtuals.Remove(cell._virtual);
			Destroy(cell._virtual.gameObject);
		}
		return cloned;
	}

	/// <summary>
	/// Registers cell blocks in child UI spaces.
	/// </summary>
	public void BlockCells() {
		// Same priority rule as scroll bars, but with Cell usage and direct children only.
		List<PatchBlock> tobeUsed = new List<PatchBlock>();
		PatchUI.Usage priority = PatchUI.Usage.None;
		foreach (PatchUI childUI in _ui._childUIs) {
			PatchBlock block = childUI._patcher as PatchBlock;
			if (block != null) {
				if (block._ui._usage == priority) {
					tobeUsed.Add(block);
				} else if (block._ui._usage == PatchUI.Usage.Cell) {
					priority = PatchUI.Usage.Cell;
					tobeUsed.Clear();
					tobeUsed.Add(block);
				}
			}
		}
		_blocks = tobeUsed.ToArray();
	}

	/// <summary>
	/// Resets this table view's property.
	/// </summary>
	public void Reset() {
		// Removes each cell's groups and empties them so the next UpdateTable reclones; cells
		// themselves stay in _cells.
		foreach (Cell cell in _cells.Values) {
			for (int b = 0; b < cell._groups.Length; b++) {
				_blocks[b].RemoveGroup(cell._groups[b]);
			}
			Array.Resize(ref cell._groups, 0);
			cell._unchanged = false;
		}
		Array.Resize(ref _blocks, 0);
		_unchanged = false;
	}

	/// <summary>
	/// Invalidates specified cell and this table view.
	/// </summary>
	public void Invalidate(int row, int col) {
		_unchanged = false;
		Cell cell;
		if (_cells.TryGetValue(row | (col << 16), out cell)) {
			cell._unchanged = false;
		}
	}
	/// <summary>
	/// Invalidates all cells and this table view.
	/// </summary>
	public void Invalidate() {
		_unchanged = false;
		foreach (Cell child in _cells.Values) {
			child._unchanged = false;
		}
	}

	/// <summary>
	/// Ensures visibility of the specified cell.
	/// </summary>
	public void EnsureVisible(int row, int col) {
		// Needs a PatchScrollView on the UI and at least one block. It first aligns the row's top
		// with the viewport top, e.g. header 20, row 10 of 30 and range 1200 give 320/1200 ≈ 0.27,
		// scrolling up only if currently past that; otherwise it aligns the row's bottom with the
		// viewport bottom. Columns work the same way.
		PatchScrollView scroll = _ui._scrollView;
		float y = (_headerHeight + row * _rowHeight) / (_blocks[0]._ui._extent.y - _ui._extent.y);
		if (y < 0) y = 0;
		if (scroll._scroll.y > y) {
			scroll._scroll.y = y;
			scroll._unchanged = false;
		} else {
			y = (_headerHeight + (row + 1) * _rowHeight - _ui._extent.y) / (_blocks[0]._ui._extent.y - _ui._extent.y);
			if (y > 1) y = 1;
			if (scroll._scroll.y < y) {
				scroll._scroll.y = y;
				scroll._unchanged = false;
			}
		}
		float x = col * _colWidth / (_blocks[0]._ui._extent.x - _ui._extent.x);
		if (x < 0) x = 0;
		if (scroll._scroll.x > x) {
			scroll._scroll.x = x;
			scroll._unchanged = false;
		} else {
			x = ((col + 1) * _colWidth - _ui._extent.x) / (_blocks[0]._ui._extent.x - _ui._extent.x);
			if (x > 1) x = 1;
			if (scroll._scroll.x < x) {
				scroll._scroll.x = x;
				scroll._unchanged = false;
			}
		}
	}

	/// <summary>
	/// One materialized grid cell; _groups is parallel to the table's _blocks, and _virtual holds
	/// its decoration copies.
	/// </summary>
	public class Cell {
		public int _row, _col;
		public bool _unchanged;
		public PatchBehaviour.Group[] _groups;
		public Transform _virtual;
		public Cell(int row, int col) {
			_row = row;
			_col = col;
		}
	}
}
