/*
 * Moves the child UI spaces of its PatchUI according to a scroll position normalized to the 0..1
 * range, and drives scroll bar blocks, dragging, inertial deceleration and bounce-back.
 * BlockScrollBars picks the child blocks that carry scroll bar controls and hooks their click
 * handler to UpDownScroll. UpdateScroll then repositions the children and copies the position and
 * thumb size into the first block's scroll bar group. Drag input arrives as StartScroll, repeated
 * DragScroll calls and StopScroll, which samples recent deltas from a 16-slot ring and may start a
 * deceleration transition that can chain into a bounce transition. Most changes to the position
 * clear _unchanged so that the next UpdateScroll redoes the layout.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// This class attached to game object makes it scrollable.
/// </summary>
[RequireComponent(typeof(PatchUI))]
[ExecuteInEditMode]
[AddComponentMenu("Patch/Scroll View")]
public class PatchScrollView : MonoBehaviour {
	/// <summary>
	/// Transition ids; DragScroll compares the running transition's id against these to tell
	/// whether a new drag is interrupting a deceleration or a bounce.
	/// </summary>
	private const string DeceleratingTransition = "Patch Deceleration";
	private const string BouncingTransition = "Patch Bouncing";

	[NonSerialized]
	public PatchUI _ui;
	[HideInInspector]
	public Vector2 _scroll = Vector2.zero;
	[HideInInspector]
	public bool _disableVerticalScroll = false;
	[HideInInspector]
	public bool _allowHorizontalScroll = false;
	[HideInInspector]
	public bool _allowScaling = false;
	/// <summary>
	/// When true, UpdateScroll returns at once; UpdateScroll sets it when done, and the Invalidate
	/// overloads, drag and transition callbacks clear it.
	/// </summary>
	[NonSerialized]
	public bool _unchanged = false;
	public PatchBehaviour.Group _scrollBars;

	[NonSerialized]
	public PatchBlock[] _blocks = new PatchBlock[0];
	[NonSerialized]
	public Vector2 _offset = Vector2.zero;
	/// <summary>
	/// First and second Button controls met in the scroll bar group by UpdateScroll, in frame
	/// order; BlockScrollBars clears both so they are found again.
	/// </summary>
	private PatchBlock.Control _up, _down;

	/// <summary>
	/// Unclamped, undamped position accumulated during a drag; _scroll is derived from it with
	/// rubber-band damping past either end.
	/// </summary>
	private Vector2 _fullScroll;
	/// <summary>
	/// Ring buffer of the last 16 drag deltas and their mouse times; _scrollCount is the next write
	/// slot, wrapped with &amp; 0xf, and a zero time marks an empty slot.
	/// </summary>
	private int _scrollCount;
	private Vector3 _scrollDelta = Vector3.zero;
	private Vector3[] _scrollDeltas = new Vector3[16];
	private float[] _scrollTimes = new float[16];

	void OnDestroy() {
		OnDisable();
	}
	/// <summary>
	/// Links to PatchUI only while _ui is unset, so repeated enables do not attach again;
	/// _scrollView is assigned before AttachUI runs.
	/// </summary>
	void OnEnable() {
		if (_ui == null) {
			_ui = GetComponent<PatchUI>();
			if (_ui != null) {
				_ui._scrollView = this;
				_ui.AttachUI();
			}
		}
		_unchanged = false;
	}
	/// <summary>
	/// Unhooks UpDownScroll from every registered block so clicks stop reaching a disabled view;
	/// OnDestroy reuses this.
	/// </summary>
	void OnDisable() {
		if (_ui != null) {
			_ui._scrollView = null;
			_ui = null;
		}
		foreach (PatchBlock block in _blocks) {
			if (block._ui != null) {
				block._ui._handlers[(int)PatchUI.Handler.OnClick] -= UpDownScroll;
			}
		}
	}

	/// <summary>
	/// Updates this scroll's property.
	/// </summary>
	public bool UpdateScroll() {
		bool changed = false;
		if (_unchanged) return changed;
		// Defaults to the viewport height, a full-size thumb, when no child is taller than the
		// viewport.
		float thumb = _ui._extent.y;
		foreach (PatchUI childUI in _ui._childUIs) {
			// Topmost and scroll-bar children, and the scroll bar blocks themselves, are skipped
			// so they stay fixed while content moves.
			if (
				childUI._usage == PatchUI.Usage.Topmost ||
				childUI._usage == PatchUI.Usage.ScrollBar ||
				Array.Find(_blocks, delegate (PatchBlock b) { return b._ui == childUI; }) != null
			) {
				continue;
			}
			Transform xform = childUI.transform;
			Vector3 oldPos = xform.localPosition;
			Vector3 pos = oldPos;
			if (!_disableVerticalScroll) {
				// Scroll 0 shows the child's top edge: with child 300 and view 100, y is -100 at
				// 0, 0 at 0.5 and +100 at 1.
				pos.y = (childUI._extent.y - _ui._extent.y) * (_scroll.y - 0.5f);
			}
			if (_allowHorizontalScroll) {
				// Sign is reversed from the vertical case, so scroll 0 shows the left edge: child
				// 300, view 100 gives x +100 at 0.
				pos.x = (childUI._extent.x - _ui._extent.x) * (0.5f - _scroll.x);
			}
			if (oldPos != pos) {
				xform.localPosition = pos;
				changed = true;
			}
			if (_ui._extent.y < childUI._extent.y) {
				// Thumb length is the visible fraction of the viewport, e.g. view 100 and child
				// 400 give 25; the last oversized child in the loop decides it.
				thumb = _ui._extent.y / childUI._extent.y * _ui._extent.y;
			}
			childUI.InvalidateBounds();
		}
		// Only the first scroll bar block is driven. Its first non-default group holds cloned
		// frames; when empty, every frame of the block's base group is cloned into it and the
		// clones' controls relinked.
		if (_blocks.Length > 0) {
			PatchBlock block = _blocks[0];
			block.RemoveDefaultGroup();
			if (block._groups.Count <= 0) {
				_scrollBars = block.AddGroup();
			} else {
				_scrollBars = block._groups[0];
			}
			if (_scrollBars.size <= 0) {
				for (int i = 0; i < block._group.Count; i++) {
					block.CloneFrame(block._group[i], _scrollBars._frames);
				}
				PatchBlock.RecontrolFrames(_scrollBars._frames);
			}
			for (int i = 0; i < _scrollBars._frames.Count; i++) {
				PatchBehaviour.Frame frame = _scrollBars._frames[i];
				if (frame._type == PatchBehaviour.Type.Control) {
					PatchBlock.Control control = (PatchBlock.Control)frame._piece;
					switch (control._type) {
					case PatchBlock.Control.Type.ScrollBar:
						control._value = _scroll.y;
						control._thumb = thumb / 2;
						block.InvalidateControl(control);
						break;
					case PatchBlock.Control.Type.Button:
						if (_up == null) _up = control; else if (_down == null) _down = control;
						break;
					default:
						break;
					}
				} else if (frame._type == PatchBehaviour.Type.Sprite3 && frame._control != null && ((PatchBlock.Control)frame._control)._type == PatchBlock.Control.Type.ScrollBar && frame._states != 0 && (frame._states & PatchBehaviour.Frame.State.Overlay) != PatchBehaviour.Frame.State.Overlay) {
					PatchBlock.Sprite3 sprite = (PatchBlock.Sprite3)frame._piece;
					sprite._height = thumb;
					frame._position = block._group[i]._position;
				}
			}
		}
		_unchanged = true;
		return changed;
	}

	/// <summary>
	/// Registers scroll bars in child UI spaces.
	/// </summary>
	public void BlockScrollBars() {
		// Walks children and appends the children of direct children only, so the search reaches
		// two levels deep.
		List<PatchUI> todo = new List<PatchUI>(_ui._childUIs);
		List<PatchBlock> tobeUsed = new List<PatchBlock>();
		PatchUI.Usage priority = PatchUI.Usage.None;
		for (int i = 0; i < todo.Count; i++) {
			PatchUI childUI = todo[i];
			PatchBlock block = childUI._patcher as PatchBlock;
			if (block != null && block._controls.Count > 0) {
				if (
					block._controls.Find(delegate (PatchBlock.Control c) { 
						return c._type == PatchBlock.Control.Type.ScrollBar;
					}) != null
				) {
					// Priority starts at None: None-usage blocks are collected until a
					// ScrollBar-usage block appears, which discards them; after that only
					// ScrollBar-usage blocks are kept.
					if (block._ui._usage == priority) {
						tobeUsed.Add(block);
					} else if (block._ui._usage == PatchUI.Usage.ScrollBar) {
						priority = PatchUI.Usage.ScrollBar;
						tobeUsed.Clear();
						tobeUsed.Add(block);
					}
				}
			}
			if (childUI._parentUI == _ui) {
				todo.AddRange(childUI._childUIs);
			}
		}
		// Old handlers are removed before the list is replaced, so a block kept in the new set is
		// not hooked twice.
		foreach (PatchBlock block in _blocks) {
			if (block._ui != null) {
				block._ui._handlers[(int)PatchUI.Handler.OnClick] -= UpDownScroll;
			}
		}
		_blocks = tobeUsed.ToArray();
		_up = null;
		_down = null;
		foreach (PatchBlock block in _blocks) {
			if (block._ui != null) {
				block._ui._handlers[(int)PatchUI.Handler.OnClick] += UpDownScroll;
			}
		}
	}

	/// <summary>
	/// Resets this scroll's property.
	/// </summary>
	public void Reset() {
		// Drops the cloned scroll bar frames from the first block; the next UpdateScroll assigns
		// _scrollBars again.
		if (_scrollBars != null) {
			_blocks[0].DropFrames(_scrollBars._frames);
			_blocks[0].RebuildCache();
			_scrollBars = null;
		}
		_unchanged = false;
	}

	/// <summary>
	/// Invalidates scroll.
	/// </summary>
	public void Invalidate() {
		_unchanged = false;
	}
	/// <summary>
	/// Invalidates scroll to specified y.
	/// </summary>
	public void Invalidate(float scroll) {
		// Only a real change clears _unchanged, so repeated calls with the same value do not force
		// a relayout.
		if (_scroll.y != scroll) {
			_scroll = new Vector2(_scroll.x, scroll);
			_unchanged = false;
		}
	}
	/// <summary>
	/// Invalidates scroll to specified x and y.
	/// </summary>
	public void Invalidate(float scrollX, float scrollY) {
		if (_scroll.y != scrollY || _scroll.x != scrollX) {
			_scroll = new Vector2(scrollX, scrollY);
			_unchanged = false;
		}
	}

	/// <summary>
	/// Constraints up-down scroll.
	/// </summary>
	public void UpDownScroll(PatchUI.EventArgs e) {
		// Each click steps 0.1 and clamps to 0..1, e.g. 0.95 plus a down click gives 1.
		var args = (PatchUI.ControlArgs)e;
		if (args._control == _up) {
			Invalidate(Mathf.Max(_scroll.y - 0.1f, 0));
		} else if (args._control == _down) {
			Invalidate(Mathf.Min(_scroll.y + 0.1f, 1));
		}
	}

	public void StartScroll() {
		// Sets the drag base to the current position before DragScroll accumulates deltas onto it.
		_fullScroll = _scroll;
	}

	/// <summary>
	/// Does drag scroll, don't stop.
	/// </summary>
	public bool DragScroll(Vector2 newPos, Vector2 oldPos) {
		bool stopping = false;
		// Converts the pointer movement into camera units at the depth of the first bounds entry.
		_scrollDelta = _ui.CameraDelta(newPos, oldPos, _ui._bounds[0]._depths.x);
		PatchTransition trans = _ui._transition;
		if (trans != null && !trans.ended) {
			// Grabbing during a deceleration keeps the current position; grabbing during a bounce
			// clamps it into 0..1 and makes that the new drag base.
			if (trans.id == DeceleratingTransition) {
				trans.End(DeceleratingTransition);
				trans._transition = -1;
			} else if (trans.id == BouncingTransition) {
				trans.End(BouncingTransition);
				trans._transition = -1;
				_scroll.Set(Mathf.Clamp01(_scroll.x), Mathf.Clamp01(_scroll.y));
				_fullScroll = _scroll;
			}
		}
		// When the previous slot is empty (the first sample after StopScroll cleared the ring) and
		// nothing moved, the drag base is resynced; with _scrollCount 0 the previous slot is 15.
		if (_scrollTimes[(_scrollCount - 1) & 0xf] == 0 && _scrollDelta.x == 0 && _scrollDelta.y == 0) {
			_fullScroll = _scroll;
		}
		_scrollDeltas[_scrollCount] = _scrollDelta;
		_scrollTimes[_scrollCount] = PatchUI._mouseTime;
		_scrollCount = (_scrollCount + 1) & 0xf;
		if (_ui._childUIs.Count > 0) {
			DragScroll(_ui._childUIs[0]._extent, false, ref stopping);
		}
		return stopping;
	}

	/// <summary>
	/// Applies _scrollDelta to _fullScroll per axis and derives damped _scroll; an axis whose
	/// content fits the viewport is reset to 0 because scroll starts zeroed.
	/// </summary>
	private void DragScroll(Vector2 childExtent, bool decelerating, ref bool stopping) {
		Vector2 scroll = Vector2.zero;
		if (!_disableVerticalScroll && childExtent.y > _ui._extent.y) {
			float height = childExtent.y - _ui._extent.y;
			_fullScroll.y -= _scrollDelta.y / height;
			// Reports whether the undamped position has passed either end, which the public
			// DragScroll returns.
			stopping |= _fullScroll.y < 0 || _fullScroll.y > 1;
			// Overshoot is limited to one viewport and then quartered: view 100, range 200, full
			// -0.4 stays -0.4 inside the -0.5 bound and becomes -0.1.
			scroll.y = Mathf.Clamp(_fullScroll.y, -_ui._extent.y / height, 1 + _ui._extent.y / height);
			if (!decelerating) {
				if (scroll.y < 0) {
					scroll.y /= 4;
				} else if (scroll.y > 1) {
					scroll.y = ((scroll.y - 1) / 4) + 1;
				}
			}
		}
		if (_allowHorizontalScroll && childExtent.x > _ui._extent.x) {
			float width = childExtent.x - _ui._extent.x;
			_fullScroll.x -= _scrollDelta.x / width;
			stopping |= _fullScroll.x < 0 || _fullScroll.x > 1;
			scroll.x = Mathf.Clamp(_fullScroll.x, -_ui._extent.x / width, 1 + _ui._extent.x / width);
			if (!decelerating) {
				if (scroll.x < 0) {
					scroll.x /= 4;
				} else if (scroll.x > 1) {
					scroll.x = ((scroll.x - 1) / 4) + 1;
				}
			}
		}
		if (_scroll != scroll) {
			_scroll = scroll;
			_unchanged = false;
		}
	}

	/// <summary>
	/// Stops the drag scroll.
	/// </summary>
	public void StopScroll(Vector2 newPos, Vector2 oldPos) {
		// Releasing while overscrolled skips inertia: samples are discarded and the view springs
		// back over 0.25 s.
		if (_scroll.x < 0 || _scroll.x > 1 || _scroll.y < 0 || _scroll.y > 1) {
			_scrollCount = 0;
			Array.Clear(_scrollTimes, 0, _scrollTimes.Length);
			BounceScroll(0.25f);
			return;
		}
		Vector3 delta = Vector3.zero;
		float liningTime = 0;
		int liningCount = 0;
		// Walks backward from the newest sample, at most 15 of them, stopping at an empty slot, a
		// gap over 0.05 s between consecutive samples or an age over 0.25 s; liningTime ends as
		// the oldest accepted sample's age.
		for (int i = (_scrollCount - 1) & 0xf; i != _scrollCount; i = (i - 1) & 0xf) {
			if (_scrollTimes[i] == 0) break;
			float elapsed = PatchUI._mouseTime - _scrollTimes[i];
			if ((liningTime > 0 && elapsed - liningTime > 0.05f) || elapsed > 0.25f) break;
			delta += _scrollDeltas[i];
			liningTime = elapsed;
			liningCount++;
		}
		_scrollCount = 0;
		Array.Clear(_scrollTimes, 0, _scrollTimes.Length);
		if (liningCount <= 0) return;
		if (_ui._childUIs.Count <= 0) return;
		PatchTransition trans = _ui.transition;
		Vector2 size = _ui._childUIs[0]._extent - _ui._extent;
		Vector2 final = _scroll;
		float yt = 0;
		float xt = 0;
		if (!_disableVerticalScroll) {
			// A flick needs more than 2 units of accumulated movement. Example: delta 40 in 0.1 s
			// over a 400 range moves final by 40/0.1/400/2 = 0.5, and time 0.5*40 = 20 is capped
			// at 0.75; times below 0.1 cancel the animation.
			if (delta.y > 2 || delta.y < -2) {
				if (size.y > 0) {
					final.y -= delta.y / liningTime / size.y / 2;
					yt = (_scroll.y - final.y) * delta.y;
					if (yt > 0.75f) yt = 0.75f;
					else if (yt < 0.1f) yt = 0;
				}
			}
		}
		if (_allowHorizontalScroll) {
			if (delta.x > 2 || delta.x < -2) {
				if (size.x > 0) {
					final.x -= delta.x / liningTime / size.x / 2;
					xt = (_scroll.x - final.x) * delta.x;
					if (xt > 0.75f) xt = 0.75f;
					else if (xt < 0.1f) xt = 0;
				}
			}
		}
		// The slower axis decides the duration; the OnTransit handler is switched to
		// TransitDeceleration, which receives the tweened values from _scroll to final.
		float time = Mathf.Max(xt, yt);
		if (time > 0) {
			_ui.ResetHandler(PatchUI.Handler.OnTransit, TransitBouncing, TransitDeceleration);
			trans.BeginTimeline(DeceleratingTransition, PatchTransition.Type.Custom)
			.AddValue(0, _scroll, PatchTransition.Value.Tween.Log)
			.AddValue(1, final)
			;
			trans.BeginAnimation(time);
		}
	}

	/// <summary>
	/// Writes each tween value into _scroll. Overshoot allowed is 20% of the viewport relative to
	/// the range, e.g. view 100, range 400 gives 0.05.
	/// </summary>
	private void TransitDeceleration(PatchUI.EventArgs e) {
		if (_ui._childUIs.Count <= 0) return;
		var args = (PatchUI.TransitArgs)e;
		PatchTransition trans = args._transition;
		_scroll = (Vector2)args._value;
		_unchanged = false;
		Vector2 size = _ui._childUIs[0]._extent - _ui._extent;
		size.y = _ui._extent.y * 0.2f / Mathf.Abs(size.y);
		size.x = _ui._extent.x * 0.2f / Mathf.Abs(size.x);
		// Stops past the overshoot limit or at the end; if outside 0..1 it bounces back over half
		// the remaining time, otherwise OnChange announces the final position.
		if (_scroll.y < -size.y || _scroll.y > 1 + size.y || _scroll.x < -size.x || _scroll.x > 1 + size.x || trans._ratio >= 1) {
			trans.End(DeceleratingTransition);
			trans._transition = -1;
			if (_scroll.x < 0 || _scroll.x > 1 || _scroll.y < 0 || _scroll.y > 1) {
				BounceScroll((trans._timeScale - (Time.time - trans._lastTime)) / 2);
				if (trans.changed) {
					trans.UpdateTransition(-1);
				}
			} else {
				_ui.FireEvent(PatchUI.Handler.OnChange);
			}
		}
	}

	/// <summary>
	/// A non-positive time does nothing; otherwise it tweens from the current position to the same
	/// position clamped into 0..1.
	/// </summary>
	private void BounceScroll(float time) {
		Debug.Log("BounceScroll,time=" + time);
		if (time <= 0) return;
		_ui.ResetHandler(PatchUI.Handler.OnTransit, TransitDeceleration, TransitBouncing);
		PatchTransition trans = _ui.transition;
		trans.BeginTimeline(BouncingTransition, PatchTransition.Type.Custom)
		.AddValue(0, _scroll, PatchTransition.Value.Tween.Log)
		.AddValue(1, new Vector2(Mathf.Clamp01(_scroll.x), Mathf.Clamp01(_scroll.y)));
		trans.BeginAnimation(time);
	}

	/// <summary>
	/// Applies bounce tween values and fires OnChange once the tween reaches ratio 1.
	/// </summary>
	private void TransitBouncing(PatchUI.EventArgs e) {
		if (_ui._childUIs.Count <= 0) return;
		var args = (PatchUI.TransitArgs)e;
		PatchTransition trans = args._transition;
		_scroll = (Vector2)args._value;
		_unchanged = false;
		if (trans._ratio >= 1) {
			trans._transition = -1;
			_ui.FireEvent(PatchUI.Handler.OnChange);
		}
	}
}
