/*
 * Sizes a PatchUI block to fit its rendered text and optionally edits that text through the
 * touch-screen keyboard. OnEnable takes the PatchUI's text-view slot, and BlockContents chooses
 * the child blocks. UpdateText then clones the first block's template frames into a group, renders
 * the first Text frame with _text, centers it between header and footer and shifts the later
 * frames. The _unchanged flag skips UpdateText until Invalidate, Reset, OnEnable or new typed text
 * clears it. StartInput opens a keyboard shared by all instances, and Update copies its text each
 * frame until it closes, then fires OnChange.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("Patch/Text View"), ExecuteInEditMode, RequireComponent(typeof(PatchUI))]
public class PatchTextView : MonoBehaviour {
  [System.NonSerialized] public PatchUI _ui;
  /// <summary>
  /// Padding added above and below the text height when UpdateText computes the block height.
  /// </summary>
  [HideInInspector] public float _headerHeight = 0;
  [HideInInspector] public float _footerHeight = 0;

  [System.NonSerialized] public bool _unchanged;
  public PatchBehaviour.Group _contents;
  [HideInInspector] public string _text = string.Empty;

  [HideInInspector] public bool _input = false;
  [HideInInspector] public bool _inputDefault = false;
  [HideInInspector] public int _inputMax = 0;
  static TouchScreenKeyboard _keyboard = null;
  [System.NonSerialized] public bool _inputting = false;
  [System.NonSerialized] public PatchBlock[] _blocks = new PatchBlock[0];

  void OnDestroy() { OnDisable(); }

  void OnEnable() {
    if (_ui == null) {
      _ui = GetComponent<PatchUI>();
      if (_ui != null) {
        // A different view that already holds this PatchUI loses its cloned frames and group
        // before this view replaces it.
        if (_ui._textView != null && _ui._textView != this) {
          PatchBehaviour.Group a = _ui._textView._contents;
          if (a != null) {
            ((PatchBlock)a._patcher).DropFrames(a._frames);
            _ui._textView._contents = null;
          }
          _ui._textView = this;
        }
        _ui.AttachUI();
      }
    }
    _unchanged = false;
  }

  void OnDisable() {
    Reset();
    if (_ui != null) {
      _ui._textView = null;
      _ui = null;
    }
  }

  public bool UpdateText(bool forceUpdate = false) {
    bool changed = false;
    // forceUpdate bypasses the _unchanged flag, which is set before any early return, so a block
    // without a text frame is not retried every call.
    if (_unchanged && !forceUpdate) return changed;
    _unchanged = true;
    if (_blocks.Length <= 0) return changed;

    PatchBlock block = _blocks[0];
    PatchBehaviour.Frame textFrame = null;

    block.RemoveDefaultGroup();
    if (block._groups.Count <= 0) _contents = block.AddGroup();
    else _contents = block._groups[0];

    // An empty group gets one clone per template frame, so indices in _contents match indices in
    // block._group in the shift loop below.
    if (_contents.size <= 0) {
      for (int i = 0; i < block._group.Count; i++)
        block.CloneFrame(block._group[i], _contents._frames);
      PatchBlock.RecontrolFrames(_contents._frames);
    }

    // find text frame
    int fi = 0;
    for (; fi < _contents._frames.Count; fi++) {
      if (_contents._frames[fi]._type == PatchBehaviour.Type.Text) {
        textFrame = _contents._frames[fi];
        break;
      }
    }
    if (textFrame == null) return changed;

    PatchBlock.Text text = (PatchBlock.Text)textFrame._piece;
    text._width = _ui._extent.x;
    // With _inputDefault set and _text empty, the text is invalidated without a string.
    if (_inputDefault && string.IsNullOrEmpty(_text))
      block.InvalidateText(text);
    else block.InvalidateText(text, _text);

    StringPatch.Word patchWord = text._patch._word;
    StringPatch.Line patchLine = text._patch._lines[0];
    patchWord._font = text._font;
    patchWord._color = 0;
    patchWord._letterSpace = text._letterSpace;
    patchLine._space = text._lineSpace;
    patchLine._align = text._align;
    text._patch._valign = PatchForms.VAlign.Middle;
    foreach (int file in block._fonts) PatchBehaviour._worker.LoadFont(file);
    text._patch.Update(text, 0);
    text._unchanged = true;
    if (block._clip._enable) block.RebuildCache();

    // Example: header 10, text 40, footer 20 gives headTail 70 and text y = (70-40)/2 - 10 = 5;
    // height then becomes 40/2 + 10 = 30.
    float height = text._patch._extent.y, headTail = _headerHeight + height + _footerHeight;
    textFrame._position.y = ((headTail - height) / 2) - _headerHeight;
    block.InvalidateFrame(textFrame);
    height /= 2; height += _headerHeight;

    ++fi;
    // Each later frame is placed 30 (in the example) above its template position; frames that have
    // a _control keep their position.
    for (; fi < _contents.size && fi < block._group.Count; fi++) {
      textFrame = _contents._frames[fi];
      if (textFrame._control != null) continue;

      textFrame._position.y = block._group[fi]._position.y - height;
      block.InvalidateFrame(textFrame);
    }
    // The result is true only when the block's total height actually changed.
    changed = block._ui._extent.y != headTail;
    block._ui._extent.y = headTail;

    _ui.FireEvent(PatchUI.Handler.OnUpdate, _contents);
    return changed;
  }

  public void BlockContents() {
    List<PatchBlock> blocks = new List<PatchBlock>();
    PatchUI.Usage dominate = PatchUI.Usage.None;
    // Only blocks with text count. Blocks with usage None are collected until the first Contents
    // block clears the list; after that, only Contents blocks are added.
    foreach (PatchUI ui in _ui._childUIs) {
      PatchBlock block = ui._patcher as PatchBlock;
      if (block != null && block._texts.Count > 0) {
        if (block._ui._usage == dominate) blocks.Add(block);
        else if (block._ui._usage == PatchUI.Usage.Contents) {
          dominate = PatchUI.Usage.Contents;
          blocks.Clear();
          blocks.Add(block);
        }
      }
    }
    _blocks = blocks.ToArray();
  }

  public void Reset() {
    if (_contents != null) {
      // _blocks must be non-empty here, since _contents is only set from _blocks[0].
      _blocks[0].DropFrames(_contents._frames);
      _blocks[0].RebuildCache();
      _contents = null;
    }
    _unchanged = false;
  }

  public void Invalidate() { _unchanged = false; }

  public void StartInput() {
    if (_input) {
      if (_keyboard == null) {
        _keyboard = TouchScreenKeyboard.Open(_text);
        Invoke("ActiveKeyboard", 0.1f);
      }
      _inputting = true;
    }
  }

  void ActiveKeyboard() {}

  public void StopInput() {
    if (!_inputting) return;
    if (_keyboard != null) {
      _keyboard.active = false;
    }
  }
  void Update() {
    if (!_inputting || _keyboard == null) return;

    string text = _keyboard.text;
    if (CheckTextMax(ref text)) _keyboard.text = text;
    // Any edit clears _unchanged so the next UpdateText re-renders.
    _unchanged &= _text == text;
    _text = text;

    // The keyboard goes inactive through StopInput or by closing; input then ends and OnChange
    // reports the final text.
    if (!_keyboard.active) {
      _inputting = false;
      _ui.FireEvent(PatchUI.Handler.OnChange, _contents);
      _keyboard = null;
    }
  }

  /// <summary>
  /// A positive limit counts characters. A negative limit counts width, with characters above 0xFF
  /// counting 2. For example, with a limit of -5, "ab" followed by two wide characters reaches 6 at
  /// index 3 and is cut to "ab" plus one wide character. The method returns true on truncation.
  /// </summary>
  bool CheckTextMax(ref string text) {
    if (_inputMax > 0) {
      if (text.Length > _inputMax) {
        text = text.Substring(0, _inputMax);
        return true;
      }
    } else if (_inputMax < 0) {
      int max = 0;
      for (int i = 0; i < text.Length; i++) {
        max += (text[i] > 0xff ? 2 : 1);
        if (max > -_inputMax) {
          text = text.Substring(0, i);
          return true;
        }
      }
    }
    return false;
  }
}
