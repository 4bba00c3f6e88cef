/*
 * Turns a list of frames, each holding one piece (a plain sprite, a three-slice Sprite3, a
 * nine-slice Sprite9, formatted text, text printed into its own atlas by Draw, or a UI control),
 * into patches that the block's cacher draws. Pieces are stored in per-type serialized lists.
 * Awake remaps their atlas indices by name, moves every frame into an id-keyed pool, and rebuilds
 * the default group from the stored ids; later frames are taken from or returned to that pool.
 * Each Update walks the groups in step order, composes transforms and colors from group, control
 * and frame, and applies control-driven visibility, thumb placement and layout stacks. It then
 * refreshes changed patches and, when the cache comes back fresh, splices every patch into the
 * sorter lists. The Invalidate methods feed Update by clearing `_unchanged` flags, or by calling
 * RebuildCache when a change needs a different atlas texture or text form.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[AddComponentMenu("Patch/Block")]
[ExecuteInEditMode]
public class PatchBlock: PatchBehaviour {

    // Control

    [Serializable]
    public class Control: Piece {
        /// <summary>
        /// Slider, ScrollBar and Switch slide their state frames along the long axis in Update;
        /// ProgressBar clips through UpdateClip instead; Slider, ProgressBar and Switch also drive
        /// the fill ratio of an attached Sprite3 whose state mask is zero.
        /// </summary>
        public enum Type { Button, CheckBox, Slider, ProgressBar, ScrollBar, Switch }
        /// <summary>
        /// Read in Update when the control frame is reached: Push leaves the layout depth as is,
        /// Pop folds the innermost layout into its parent and drops one level, Clear folds every
        /// level down to depth zero. A nonzero frame offset then opens a new layout on top,
        /// whatever the value here.
        /// </summary>
        public enum Layout { Push, Pop, Clear }
        /// <summary>
        /// Counts the members of Frame.State through reflection when the class is first used;
        /// StateMax is that count minus two.
        /// </summary>
        public static int FullStateMax = Enum.GetValues(typeof(Frame.State)).Length;
        public static int StateMax = FullStateMax - 2;
        public static Control _null = new Control();
        public Type _type;
        [NonSerialized]
        public bool _dragging;
        /// <summary>
        /// Fraction along the control: in Update 0 puts a thumb at the left or bottom end (the top
        /// for a vertical ScrollBar) and 1 at the other end, a ProgressBar clips to this share of
        /// its length, and an attached Sprite3 gets ratio 1 - value.
        /// </summary>
        public float _value;
        /// <summary>
        /// Subtracted twice from the track length when a thumb is placed, so it acts as half the
        /// thumb's extent: the thumb centre stays between -(length/2 - _thumb) and +(length/2 -
        /// _thumb).
        /// </summary>
        public float _thumb;
        public Layout _layout;
        /// <summary>
        /// Current control state. Overlay frames take their tint from the slot stateIndex maps it
        /// to, and frames with a state mask are hidden when their mask shares no bit with it.
        /// </summary>
        public Frame.State _state = Frame.State.Normal;
        [NonSerialized]
        public int _updated;
        /// <summary>
        /// Clip region for a ProgressBar, rebuilt by UpdateClip from the frame transform and the
        /// block clip.
        /// </summary>
        public Patch.Clip _clip = new Patch.Clip();
        /// <summary>
        /// Ten entries, one per index returned by stateIndex; _textColors below works the same way
        /// for Text frames shown as overlays.
        /// </summary>
        public Color32[] _colors = { Color.white, Color.white, Color.white, Color.white, Color.white, Color.white, Color.white, Color.white, Color.white, Color.white };
        public Color32[] _textColors = { Color.black, Color.black, Color.black, Color.black, Color.black, Color.black, Color.black, Color.black, Color.black, Color.black };

        public Control () {}

        /// <summary>
        /// Update reads this frame as control._frame: dependent frames are transformed relative to
        /// it, and for changed controls its _control field temporarily links them into a chain.
        /// </summary>
        public Control (Frame frame) {
            _frame = frame;
        }

        /// <summary>
        /// True for the types whose _value a drag changes; Button and CheckBox are the only types
        /// left out.
        /// </summary>
        public bool draggable { get {
            return _type == Type.Slider || _type == Type.ProgressBar || _type == Type.ScrollBar || _type == Type.Switch;
        } }

        /// <summary>
        /// Maps each listed state to a color slot from 0 to 9. Any other state, including a
        /// combined value, gives -1, which is out of range for the color arrays.
        /// </summary>
        public int stateIndex { get {
            switch (_state) {
              case Frame.State.Normal: return 0;
              case Frame.State.Highlighted: return 1;
              case Frame.State.Selected: return 2;
              case Frame.State.Disabled: return 3;
              case Frame.State.Hovered: return 4;
              case Frame.State.Focused: return 5;
              case Frame.State.SelectionLocked: return 6;
              case Frame.State.PartiallySelected: return 7;
              case Frame.State.PartiallyLocked: return 8;
              case Frame.State.Hidden: return 9;
              default: return -1;
            }
        } set {
            // The setter does not use the table above: it stores 1 shifted left by the index as
            // the raw enum value, so an index of 3 stores the state whose value is 8.
            _state = (Frame.State) (1 << value);
        } }

        /// <summary>
        /// Taller than wide means vertical; a square control counts as horizontal.
        /// </summary>
        public bool vertical { get {
            return _width < _height;
        } }

        /// <summary>
        /// Builds the visible part of a ProgressBar. The long side is scaled by _value and the
        /// centre moved back by half the removed length, so the bar stays anchored at its left or
        /// bottom end. For example, width 200 and value 0.25 give a clip width of 50 and x shifted
        /// by -75. The result is intersected with the block clip's rectangle through
        /// PatchUI.RectClip.
        /// </summary>
        public void UpdateClip (float x, float y, Patch.Clip clip) {
            Vector2 clp;
            if (!vertical) {
                clp.x = _width * _value;
                clp.y = _height;
                x -= (_width - clp.x) / 2;
            } else {
                clp.x = _width;
                clp.y = _height * _value;
                y -= (_height - clp.y) / 2;
            }
            // When the control has no clip of its own, or holds the very instance passed in, a new
            // Clip is made so the caller's clip is never updated in place; otherwise the existing
            // one is updated.
            if (_clip == null || _clip == clip) {
                _clip = new Patch.Clip(PatchUI.RectClip(x, y, clp, clip._rect));
            } else {
                _clip.Update(PatchUI.RectClip(x, y, clp, clip._rect));
            }
        }

        /// <summary>
        /// Reads and writes only the slot for the current state, so setting it changes the color
        /// for that state alone.
        /// </summary>
        public Color32 stateColor { get {
            return _colors[stateIndex];
        } set {
            _colors[stateIndex] = value;
        } }

        public Color32 stateTextColor { get {
            return _textColors[stateIndex];
        } set {
            _textColors[stateIndex] = value;
        } }

        /// <summary>
        /// MemberwiseClone shares every reference, so the two color arrays are copied to keep the
        /// clone's tints independent, the clip is replaced with a fresh one, and the frame pointer
        /// is moved to the new owner.
        /// </summary>
        public override Piece Clone (Frame frame) {
            Control clone = (Control) MemberwiseClone();
            clone._colors = (Color32[]) _colors.Clone();
            clone._textColors = (Color32[]) _textColors.Clone();
            clone._frame = frame;
            clone._clip = new Patch.Clip();
            return clone;
        }

        /// <summary>
        /// Copies size, pivot, type, layout, state, value and thumb into an existing control and
        /// marks it changed. The colors go into the target's own arrays, which must be at least as
        /// long as these; the target keeps its frame and clip.
        /// </summary>
        public override void CopyTo (Piece piece) {
            Control control = (Control) piece;
            control._unchanged = false;
            control._width = _width;
            control._height = _height;
            control._pivot = _pivot;
            control._type = _type;
            control._layout = _layout;
            control._state = _state;
            control._value = _value;
            control._thumb = _thumb;
            _colors.CopyTo(control._colors, 0);
            _textColors.CopyTo(control._textColors, 0);
        }
    }

    // Sprite

    [Serializable]
    public class Sprite: Piece {
        /// <summary>
        /// None makes Update reset the size to the texture map's size; Tile repeats the map as
        /// often as the size needs; Stretch keeps the size and uses one tile.
        /// </summary>
        public enum Fill { None, Stretch, Tile }
        public Fill _fill;
        /// <summary>
        /// Index into the worker's atlas list. AwakeFrames remaps the stored value through
        /// LocateAtlases, because the stored index refers to the saved atlas name list.
        /// </summary>
        public int _atlas;
        /// <summary>
        /// _texture is passed to the patch as the atlas texture index, and _map picks a rectangle
        /// from the atlas maps unless a sprite transition overrides it.
        /// </summary>
        public int _texture;
        public int _map;
        /// <summary>
        /// Trimmed from the map rectangle: x and y move its origin, while x + z and y + w are taken
        /// off its width and height. A 64 by 64 map with trim (2, 2, 2, 2) samples a 60 by 60 area
        /// starting 2 in.
        /// </summary>
        public Vector4 _trim;
        public Patch.Flip _flip;
        /// <summary>
        /// Created by AllocPiece when null, and set to null on clone, so each piece owns its patch.
        /// </summary>
        public Patch _patch;

        public Sprite () {}

        public Sprite (Frame frame) {
            _frame = frame;
        }

        /// <summary>
        /// The clone keeps all settings but no patch, and is marked changed so Update rebuilds its
        /// geometry.
        /// </summary>
        public override Piece Clone (Frame frame) {
            Sprite clone = (Sprite) MemberwiseClone();
            clone._unchanged = false;
            clone._frame = frame;
            clone._patch = null;
            return clone;
        }

        /// <summary>
        /// Transfers settings only; the target keeps its frame and patch, and its cleared flag
        /// makes the next Update rebuild that patch.
        /// </summary>
        public override void CopyTo (Piece piece) {
            Sprite sprite = (Sprite) piece;
            sprite._unchanged = false;
            sprite._width = _width;
            sprite._height = _height;
            sprite._pivot = _pivot;
            sprite._fill = _fill;
            sprite._atlas = _atlas;
            sprite._texture = _texture;
            sprite._map = _map;
            sprite._trim = _trim;
            sprite._flip = _flip;
        }

        /// <summary>
        /// DropPatch releases the patch for good and forgets it, while UncachePatch keeps the
        /// reference; OnDestroy and DeallocPiece use the former, OnDisable the latter.
        /// </summary>
        public override void DropPatch () {
            if (_patch != null) {
                _patch.Drop();
                _patch = null;
            }
        }

        public void UncachePatch () {
            if (_patch != null) {
                _patch.Uncache();
            }
        }
    }

    // Sprite3

    [Serializable]
    public class Sprite3: Piece {
        /// <summary>
        /// Copied onto the TriPatch every Update before it is rebuilt or resized; _gap is handled
        /// the same way.
        /// </summary>
        public Vector2 _cap;
        public float _gap;
        public Sprite.Fill _fill;
        public int _atlas;
        public int _texture;
        public int _map;
        public Vector4 _trim;
        public Patch.Flip _flip;
        /// <summary>
        /// Three-part patch whose left cap, middle stretch, optional second stretch and right cap
        /// are linked separately into the sorter list.
        /// </summary>
        public TriPatch _patch;

        public Sprite3 () {}

        public Sprite3 (Frame frame) {
            _frame = frame;
        }

        public override Piece Clone (Frame frame) {
            Sprite3 clone = (Sprite3) MemberwiseClone();
            clone._unchanged = false;
            clone._frame = frame;
            clone._patch = null;
            return clone;
        }

        public override void CopyTo (Piece piece) {
            Sprite3 sprite3 = (Sprite3) piece;
            sprite3._unchanged = false;
            sprite3._width = _width;
            sprite3._height = _height;
            sprite3._pivot = _pivot;
            sprite3._fill = _fill;
            sprite3._cap = _cap;
            sprite3._gap = _gap;
            sprite3._atlas = _atlas;
            sprite3._texture = _texture;
            sprite3._map = _map;
            sprite3._trim = _trim;
            sprite3._flip = _flip;
        }

        public override void DropPatch () {
            if (_patch != null) {
                _patch.Drop();
                _patch = null;
            }
        }

        public void UncachePatch () {
            if (_patch != null) {
                _patch.Uncache();
            }
        }
    }

    // Sprite9

    [Serializable]
    public class Sprite9: Piece {
        /// <summary>
        /// Copied onto the NinePatch each Update; with _bordersOnly the centre piece is left out of
        /// the sorter chain and uncached.
        /// </summary>
        public Vector4 _edge;
        public bool _bordersOnly;
        public Sprite.Fill _fill;
        public int _atlas;
        public int _texture;
        public int _map;
        public Vector4 _trim;
        public Patch.Flip _flip;
        /// <summary>
        /// Nine-part patch; its left-top corner stands for the whole when InvalidateSprite9
        /// compares atlas and texture.
        /// </summary>
        public NinePatch _patch;

        public Sprite9 () {}

        public Sprite9 (Frame frame) {
            _frame = frame;
        }

        public override Piece Clone (Frame frame) {
            Sprite9 clone = (Sprite9) MemberwiseClone();
            clone._unchanged = false;
            clone._frame = frame;
            clone._patch = null;
            return clone;
        }

        public override void CopyTo (Piece piece) {
            Sprite9 sprite9 = (Sprite9) piece;
            sprite9._unchanged = false;
            sprite9._width = _width;
            sprite9._height = _height;
            sprite9._pivot = _pivot;
            sprite9._fill = _fill;
            sprite9._edge = _edge;
            sprite9._bordersOnly = _bordersOnly;
            sprite9._atlas = _atlas;
            sprite9._texture = _texture;
            sprite9._map = _map;
            sprite9._trim = _trim;
            sprite9._flip = _flip;
        }

        public override void DropPatch () {
            if (_patch != null) {
                _patch.Drop();
                _patch = null;
            }
        }

        public void UncachePatch () {
            if (_patch != null) {
                _patch.Uncache();
            }
        }
    }

    // Text

    [Serializable]
    public class Text: Piece {
        /// <summary>
        /// Index into the worker's font list. OnEnable collects it into the block's font set, so
        /// Update can load it when the cache is fresh.
        /// </summary>
        public int _font;
        public PatchForms.Align _align;
        public float _letterSpace;
        public float _lineSpace;
        public int _lineLimit;
        public bool _wordWrap;
        public bool _fullWidth;
        /// <summary>
        /// Together with _text, this selects the source in the text getter. A non-negative value
        /// uses _text literally, or the worker string at this index when _text is empty; a negative
        /// value treats _text as a key for StringForKey.
        /// </summary>
        public int _string;
        /// <summary>
        /// Excluded from serialization; holds the parsed output of FormStyle, which is compared
        /// with the patch's own formed string to decide whether the cache must be rebuilt.
        /// </summary>
        [NonSerialized]
        public string _formed;
        /// <summary>
        /// Escape sequences found by PatchForms.Parse, compared with the patch's escapes in
        /// FormStyle.
        /// </summary>
        public PatchForms.Escape[] _escapes;
        public StringPatch _patch;
        public string _text = string.Empty;
        /// <summary>
        /// Per-run colors produced by parsing. Update multiplies each by the frame tint and stores
        /// them after the main color in the patch params.
        /// </summary>
        [NonSerialized]
        public Color32[] _colors = new Color32[0];

        public Text () {}

        public Text (Frame frame) {
            _frame = frame;
        }

        /// <summary>
        /// Resolves what is displayed. With _string 0 and _text "Hi" it returns "Hi"; with _string
        /// 3 and empty _text, worker string 3; with _string -1 and _text "title",
        /// StringForKey("title"); with _string -1 and empty _text, the empty string.
        /// </summary>
        public string text { get {
            if (_string >= 0) {
                return (_text.Length > 0) ? _text : _worker._strings[_string];
            }
            if (_text.Length > 0) {
                return _worker.StringForKey(_text);
            }
            return _text;
        } set {
            // Setting non-empty text stores it as a literal with _string 0; setting empty text
            // sets _string to -1, so the getter returns empty.
            _string = (value.Length > 0) ? 0 : -1;
            _text = value;
        } }

        /// <summary>
        /// Forms the resolved text; the overload below explains the result.
        /// </summary>
        public bool FormStyle (List<int> fonts) {
            return FormStyle(text, fonts);
        }

        /// <summary>
        /// Parses the text with the piece's font into the formed string, escapes and colors,
        /// passing the block's font list along. Returns true when there is no patch yet or when the
        /// formed string or escapes differ from what the patch was built with; callers take that as
        /// a reason to rebuild the cache.
        /// </summary>
        public bool FormStyle (string t, List<int> fonts) {
            _formed = PatchForms.Parse(t, _worker._fonts[_font], out _escapes, ref _colors, fonts);
            return _patch == null || _patch._formed != _formed || !PatchForms.SameEscapes(_patch._escapes, _escapes);
        }

        public override Piece Clone (Frame frame) {
            Text clone = (Text) MemberwiseClone();
            clone._frame = frame;
            clone._unchanged = false;
            clone._patch = null;
            return clone;
        }

        /// <summary>
        /// Besides layout settings, copies the string source and formed result, cloning escapes
        /// (when present) and colors so the target does not share these arrays with this piece.
        /// </summary>
        public override void CopyTo (Piece piece) {
            Text text = (Text) piece;
            text._unchanged = false;
            text._width = _width;
            text._height = _height;
            text._pivot = _pivot;
            text._fullWidth = _fullWidth;
            text._font = _font;
            text._align = _align;
            text._letterSpace = _letterSpace;
            text._lineSpace = _lineSpace;
            text._lineLimit = _lineLimit;
            text._wordWrap = _wordWrap;
            text._string = _string;
            text._text = _text;
            text._formed = _formed;
            if (_escapes != null) {
                text._escapes = (PatchForms.Escape[]) _escapes.Clone();
            }
            text._colors = (Color32[]) _colors.Clone();
        }

        public override void DropPatch () {
            if (_patch != null) {
                _patch.Drop();
                _patch = null;
            }
        }

        public void UncachePatch () {
            if (_patch != null) {
                _patch.Uncache();
            }
        }
    }

    // Draw

    [Serializable]
    public class Draw: Piece {
        /// <summary>
        /// _font and _string/_text work as in Text, except that the getter below always goes
        /// through StringForKey when _string is negative.
        /// </summary>
        public int _font;
        public int _string;
        /// <summary>
        /// Counter shared by all Draw pieces to name their private atlases; the first Draw made
        /// gets "patch_draw1", the next "patch_draw2".
        /// </summary>
        private static int _alloc;
        [NonSerialized]
        public PatchWorker.Atlas _atlas;
        public Patch _patch;
        public string _text = string.Empty;
        /// <summary>
        /// Passed to PatchFont.Print in the order background, fill, stroke.
        /// </summary>
        public Color _backgroundColor = Color.clear;
        public Color _fillColor = Color.white;
        public Color _strokeColor = Color.clear;

        /// <summary>
        /// Every constructor and Clone takes a new atlas name, so no two Draw pieces print into the
        /// same atlas.
        /// </summary>
        public Draw () {
            _atlas = new PatchWorker.Atlas("patch_draw" + (++_alloc));
        }

        public Draw (Frame frame) {
            _frame = frame;
            _atlas = new PatchWorker.Atlas("patch_draw" + (++_alloc));
        }

        /// <summary>
        /// Unlike Text.text, an empty _text with a negative _string is still looked up through
        /// StringForKey.
        /// </summary>
        public string text { get {
            if (_string >= 0) {
                return (_text.Length > 0) ? _text : _worker._strings[_string];
            }
            return _worker.StringForKey(_text);
        } set {
            _string = (value.Length > 0) ? 0 : -1;
            _text = value;
        } }

        /// <summary>
        /// The clone gets its own atlas and no patch; its text is printed again when Update sees it
        /// changed.
        /// </summary>
        public override Piece Clone (Frame frame) {
            Draw clone = (Draw) MemberwiseClone();
            clone._frame = frame;
            clone._unchanged = false;
            clone._atlas = new PatchWorker.Atlas("patch_draw" + (++_alloc));
            clone._patch = null;
            return clone;
        }

        /// <summary>
        /// Copies size, pivot, font, string source and colors; the target keeps its own atlas and
        /// patch.
        /// </summary>
        public override void CopyTo (Piece piece) {
            Draw draw = (Draw) piece;
            draw._unchanged = false;
            draw._width = _width;
            draw._height = _height;
            draw._pivot = _pivot;
            draw._font = _font;
            draw._string = _string;
            draw._text = _text;
            draw._backgroundColor = _backgroundColor;
            draw._fillColor = _fillColor;
            draw._strokeColor = _strokeColor;
        }

        public override void DropPatch () {
            if (_patch != null) {
                _patch.Drop();
                _patch = null;
            }
        }

        public void UncachePatch () {
            if (_patch != null) {
                _patch.Uncache();
            }
        }
    }

    public int _selected = -1;
    /// <summary>
    /// Incremented at the start of every Update and compared with Control._updated.
    /// </summary>
    private int _updateCount;
    [HideInInspector]
    public int _alloc;
    [NonSerialized]
    public List<Frame> _group = new List<Frame>();
    [HideInInspector]
    public List<int> _groupIds = new List<int>();
    [HideInInspector]
    public List<PatchBlock.Sprite> _sprites = new List<PatchBlock.Sprite>();
    [HideInInspector]
    public List<PatchBlock.Sprite3> _sprite3s = new List<PatchBlock.Sprite3>();
    [HideInInspector]
    public List<PatchBlock.Sprite9> _sprite9s = new List<PatchBlock.Sprite9>();
    [HideInInspector]
    public List<PatchBlock.Text> _texts = new List<PatchBlock.Text>();
    [HideInInspector]
    public List<PatchBlock.Draw> _draws = new List<PatchBlock.Draw>();
    [HideInInspector]
    public List<PatchBlock.Control> _controls = new List<PatchBlock.Control>();
    /// <summary>
    /// Pool of frames not in use, keyed by id; filled by CollectFrames and DropFrame, and drawn
    /// from by PickFrame.
    /// </summary>
    private Dictionary<int, Frame> _frames = new Dictionary<int, Frame>();
    [HideInInspector]
    public List<string> _atlasNames = new List<string>();

    /// <summary>
    /// The worker is instantiated first because AwakeFrames reads PatchWorker.singleton's atlases;
    /// a PatchUI found on this object gets this block as its patcher.
    /// </summary>
    void Awake () {
        PatchWorker.Instantiate();
        AwakeRoot();
        AwakeFrames();
        if (_ui == null) {
            _ui = GetComponent<PatchUI>();
            if (_ui != null) {
                _ui._patcher = this;
            }
        }
        ResizeSorters();
        FindRenderers();
    }

    /// <summary>
    /// Releases every patch for good, then frees the cacher and destroys its renderer when this
    /// block is its own root.
    /// </summary>
    void OnDestroy () {
        for (int i = 0; i < _sprites.Count; ++i) {
            _sprites[i].DropPatch();
        }
        for (int i = 0; i < _sprite3s.Count; ++i) {
            _sprite3s[i].DropPatch();
        }
        for (int i = 0; i < _sprite9s.Count; ++i) {
            _sprite9s[i].DropPatch();
        }
        for (int i = 0; i < _texts.Count; ++i) {
            _texts[i].DropPatch();
        }
        for (int i = 0; i < _draws.Count; ++i) {
            _draws[i].DropPatch();
        }
        ClearCaches(true);
    }

    /// <summary>
    /// Marks the block changed and reserves a cache rebuild. It then gathers the distinct atlas and
    /// font indices used by default-group pieces into the block's atlas and font sets before
    /// SortPatcher registers the block.
    /// </summary>
    void OnEnable () {
        _unchanged = false;
        ReserveRebuildCache();
        foreach (Frame frame in _group) {
            switch (frame._type) {
              case Type.Sprite: {
                int atlas = ((Sprite) frame._piece)._atlas;
                if (_atlases.IndexOf(atlas) < 0) {
                    _atlases.Add(atlas);
                }
                break; }
              case Type.Sprite3: {
                int atlas = ((Sprite3) frame._piece)._atlas;
                if (_atlases.IndexOf(atlas) < 0) {
                    _atlases.Add(atlas);
                }
                break; }
              case Type.Sprite9: {
                int atlas = ((Sprite9) frame._piece)._atlas;
                if (_atlases.IndexOf(atlas) < 0) {
                    _atlases.Add(atlas);
                }
                break; }
              case Type.Text: {
                int font;
                Text text = (Text) frame._piece;
                font = text._font;
                if (_fonts.IndexOf(font) < 0) {
                    _fonts.Add(font);
                }
                // Each text is formed here with the font set collected so far, so its formed
                // string and escapes are ready before the cache is rebuilt.
                text.FormStyle(_fonts);
                break; }
              case Type.Draw: {
                int font;
                font = ((Draw) frame._piece)._font;
                if (_fonts.IndexOf(font) < 0) {
                    _fonts.Add(font);
                }
                break; }
            }
        }
        SortPatcher(this);
    }

    /// <summary>
    /// Leaves the root's patcher list and uncaches the patches rather than dropping them;
    /// ClearCaches(false) then clears the cacher rather than freeing it.
    /// </summary>
    void OnDisable () {
        if (_root != null) {
            _root._patchers.Remove(this);
        }
        for (int i = 0; i < _sprites.Count; ++i) {
            _sprites[i].UncachePatch();
        }
        for (int i = 0; i < _sprite3s.Count; ++i) {
            _sprite3s[i].UncachePatch();
        }
        for (int i = 0; i < _sprite9s.Count; ++i) {
            _sprite9s[i].UncachePatch();
        }
        for (int i = 0; i < _texts.Count; ++i) {
            _texts[i].UncachePatch();
        }
        for (int i = 0; i < _draws.Count; ++i) {
            _draws[i].UncachePatch();
        }
        ClearCaches(false);
    }

    /// <summary>
    /// Does nothing without a cacher. A block that is not its own root asks for a rebuild of the
    /// shared cache. The root itself clears (free false) or frees (free true) its cacher, and
    /// clears or destroys its first mesh renderer if it has one.
    /// </summary>
    public void ClearCaches (bool free) {
        if (_cacher == null) return;
        if (_root != this) {
            RebuildCache();
        } else {
            if (!free) {
                _cacher.Clear();
                if (_meshRenderers.Count > 0) {
                    ClearRenderer(0);
                }
            } else {
                _cacher.Free();
                if (_meshRenderers.Count > 0) {
                    DestroyRenderer(0);
                }
            }
        }
    }

    /// <summary>
    /// Marks every frame and piece of every group changed and reforms all Text pieces before the
    /// base reset.
    /// </summary>
    public override void Reset () {
        for (int g = 0; g < _groups.Count; ++g) {
            List<Frame> frames = _groups[g]._frames;
            for (int i = 0; i < frames.Count; ++i) {
                Frame frame = frames[i];
                frame._unchanged = false;
                frame._piece._unchanged = false;
                if (frame._type == Type.Text) {
                    ((Text) frame._piece).FormStyle(_fonts);
                }
            }
        }
        base.Reset();
    }

    /// <summary>
    /// Marks every frame changed but leaves pieces alone, so frames are re-placed while unchanged
    /// pieces skip rebuilding their patch contents.
    /// </summary>
    public override void Invalidate () {
        for (int g = 0; g < _groups.Count; ++g) {
            List<Frame> frames = _groups[g]._frames;
            for (int i = 0; i < frames.Count; ++i) {
                frames[i]._unchanged = false;
            }
        }
        base.Invalidate();
    }

    public override void UpdateSelf () {
        Update();
    }

    /// <summary>
    /// Runs one refresh pass over all groups; the early return below makes it cheap when nothing
    /// changed since the last pass.
    /// </summary>
    void Update () {
        ++_updateCount;
        // PatchUI.UpdateAll runs before any frame is read. A block without its own UI updates the
        // root itself and disables its clip.
        PatchUI.UpdateAll();
        if (_ui == null) {
            UpdateRoot();
            _clip.Disable();
        }
        // LockCache reports whether the cache is fresh; a fresh cache means every patch must be
        // relinked into the sorters below.
        bool fresh = LockCache();
        // Without a fresh cache, the pass is skipped when a rebuild is already reserved, or when
        // the block, its local transform and its clip are all unchanged.
        if (!fresh && (cacheRebuildingReserved || (_unchanged && !_localChanged && _clip._unchanged))) {
            return;
        }
        // On a fresh cache every font in use is loaded and the UI bounds count is reset, since
        // each control re-registers through AddBounds later in this pass.
        if (fresh) {
            foreach (int font in _fonts) {
                _worker.LoadFont(font);
            }
            if (_ui != null) {
                _ui._boundsCount = 0;
            }
        }
        // Each sorter is the sentinel of a circular doubly linked list, with _link[0] pointing
        // back and _link[1] forward; pointing both at itself empties the list before patches are
        // spliced in.
        for (int i = 0; i < _sorters.Length; ++i) {
            Patch sorter = _sorters[i];
            sorter._link[0] = sorter;
            sorter._link[1] = sorter;
        }
        // Group frames come first: each group's layout depth restarts at 0, and its frame
        // transform and color are recomputed when anything feeding them changed.
        for (int g = 0; g < _groups.Count; ++g) {
            Group group = _groups[g];
            group._layout = 0;
            Frame groupFrame = group._frame;
            // Stays true only if it was already true and there is no fresh cache, no local change,
            // an unchanged clip, and no change in the group's transition transform or color.
            groupFrame._unchanged &= !fresh & !_localChanged & _clip._unchanged & groupFrame._transited._unchangedTransform & groupFrame._transited._unchangedColor;
            if (!groupFrame._unchanged) {
                Vector3 pos = groupFrame._position;
                // The position is snapped with GridFloor before the TRS, and the block's local
                // transform is applied first, so group frames live in the block's space.
                pos.x = Patch.GridFloor(pos.x);
                pos.y = Patch.GridFloor(pos.y);
                groupFrame._transform = _localTransform * Matrix4x4.TRS(pos, Quaternion.Euler(groupFrame._rotation), groupFrame._scale);
                // The group color starts from the block's own transition color and is multiplied
                // by the group transition color when the group has one.
                groupFrame._color = _transited._colors[0];
                if (groupFrame._transited != PatchTransition.Params._null) {
                    groupFrame._transform *= groupFrame._transited._transform;
                    MultiplyColor32(ref groupFrame._color, groupFrame._transited._colors[0]);
                }
            }
        }
        // Head of a chain of controls changed in this pass, linked through their frames' _control
        // fields and cleared after the loop.
        Control pushedControl = null;
        bool complete = false;
        // Steps interleave the groups by _order: a group waits until step _order times its own
        // frame count, then handles one frame per step. With _order 1 and 4 frames, a group starts
        // at step 4 and handles frame j = step - 4. The loop ends after a step in which no group
        // waited or handled a frame.
        for (int step = 0; !complete; ++step) {
            complete = true;
            for (int g = 0; g < _groups.Count; ++g) {
                Group group = _groups[g];
                List<Frame> frames = group._frames;
                if (step < group._order * frames.Count) {
                    complete = false;
                    continue;
                }
                int j = step - group._order * frames.Count;
                Frame baseFrame = group._frame;
                // Once past its last frame, the group marks its frame unchanged and no longer
                // keeps the loop going.
                if (j >= frames.Count) {
                    baseFrame._unchanged = true;
                    continue;
                }
                complete = false;
                Frame frame = frames[j];
                Piece piece = frame._piece;
                Patch.Params params_ = frame._patched;
                // A transform-related change is one in the frame itself, its group frame, or any
                // part of the frame's transition.
                bool transChanged = !frame._unchanged | !baseFrame._unchanged | !frame._transited._unchangedTransform | !frame._transited._unchangedColor | !frame._transited._unchangedSprite;
                int layout = group._layout;
                bool stateChanged;
                Control control;
                // A non-control frame may be bound to a control; stateChanged then says whether
                // that control or its frame changed. Such a frame is skipped only when nothing
                // changed and it is outside a layout, since inside a layout its position depends
                // on the frames before it.
                if (frame._type != Type.Control) {
                    control = (Control) frame._control;
                    stateChanged = control != null && !frame._unchanged | !control._unchanged | !control._frame._transited._unchangedTransform | !control._frame._transited._unchangedColor;
                    if (!transChanged && !stateChanged && piece._unchanged && layout <= 0) {
                        continue;
                    }
                } else {
                    // A control folds its own transition changes into its flag. It is skipped only
                    // when unchanged, opening no layout and using Push: group._layout was reset
                    // above, so a control that opens, pops or clears a layout must run every pass
                    // to restore the depth later frames see.
                    control = (Control) piece;
                    stateChanged = false;
                    control._unchanged &= frame._transited._unchangedTransform & frame._transited._unchangedColor;
                    if (!transChanged && control._unchanged && frame._offset == 0 && control._layout == Control.Layout.Push) {
                        continue;
                    }
                }
                if (stateChanged) {
                    // A frame with a state mask and no Overlay bit is shown only in the states its
                    // mask shares with the control's state; thumbs of Slider, ScrollBar and Switch
                    // are also moved along the long axis.
                    if ((frame._states & Frame.State.Overlay) != Frame.State.Overlay && frame._states != 0) {
                        frame._hidden = (frame._states & control._state) == 0;
                        if (control._type == Control.Type.Slider || control._type == Control.Type.ScrollBar || control._type == Control.Type.Switch) {
                            if (!control.vertical) {
                                // Horizontal thumb: with width 100, _thumb 10 and value 0.75, the
                                // x position is 80 × 0.25 = 20.
                                frame._position.x = (control._width - control._thumb * 2) * (control._value - 0.5f);
                            } else {
                                // Vertical thumb: a ScrollBar uses 1 - value, so value 0 puts it
                                // at the top; the other types put value 0 at the bottom.
                                frame._position.y = (control._height - control._thumb * 2) * ((control._type != Control.Type.ScrollBar ? control._value : 1f - control._value) - 0.5f);
                            }
                        }
                    } else if (frame._type == Type.Sprite3) {
                        piece._unchanged = false;
                    }
                }
                Layout[] layouts = group._layouts;
                Vector3 pos = frame._position;
                // Inside a layout, the innermost level k moves a running cursor. Horizontal: the
                // cursor advances by the previous frame's width plus this frame's x, which becomes
                // its x, and y is offset by the layout's bottom. For a layout starting at x 10, a
                // first frame with x 0 and width 20, then a frame with x 5, the first lands at 10
                // and the second at 10 + 20 + 5 = 35.
                if (layout > 0) {
                    int k = layout - 1;
                    switch (layouts[k]._arrange) {
                      case Layout.Arrange.Horizontal: {
                        layouts[k]._right += group._layoutWidth + pos.x;
                        pos.x = layouts[k]._right;
                        pos.y += layouts[k]._bottom;
                        break; }
                      // Vertical: the cursor drops by the previous frame's height minus this
                      // frame's y. With the cursor at 0, a previous height of 30 and y -4, the
                      // frame lands at -34, and x is offset by the layout's right edge.
                      case Layout.Arrange.Vertical: {
                        layouts[k]._bottom -= group._layoutHeight - pos.y;
                        pos.x += layouts[k]._right;
                        pos.y = layouts[k]._bottom;
                        break; }
                    }
                }
                // The tint starts white and becomes the group color; for controlled frames it is
                // multiplied by the control's state color (Overlay only) and by the control's
                // transition color.
                Color32 hue = PatchFont._white32;
                if (control != null) {
                    Frame controlFrame = control._frame;
                    // The control's frame transform is computed at most once per pass, relative to
                    // the group frame; a hidden control frame gets the null transform.
                    if (control._updated != _updateCount) {
                        if (!control._unchanged || !baseFrame._unchanged) {
                            if (!controlFrame._hidden) {
                                Vector3 controlPos = controlFrame._position;
                                controlPos.x = Patch.GridFloor(controlPos.x);
                                controlPos.y = Patch.GridFloor(controlPos.y);
                                controlFrame._transform = baseFrame._transform * Matrix4x4.TRS(controlPos, Quaternion.Euler(controlFrame._rotation), controlFrame._scale);
                                if (controlFrame._transited != PatchTransition.Params._null) {
                                    controlFrame._transform *= controlFrame._transited._transform;
                                }
                            } else {
                                controlFrame._transform = _nullTransform;
                            }
                        }
                        control._updated = _updateCount;
                    }
                    // Overlay frames take the control's state color, or its state text color for
                    // Text, on top of the group color.
                    if ((frame._states & Frame.State.Overlay) == Frame.State.Overlay) {
                        hue = (frame._type != Type.Text) ? control.stateColor : control.stateTextColor;
                        MultiplyColor32(ref hue, baseFrame._color);
                    } else {
                        hue = baseFrame._color;
                    }
                    MultiplyColor32(ref hue, controlFrame._transited._colors[0]);
                    // Dependent frames are placed relative to the control frame instead of the
                    // group frame.
                    baseFrame = controlFrame;
                } else {
                    hue = baseFrame._color;
                }
                // Non-control frames get their world transform: the base frame, then their
                // transition, then their own position, rotation and scale. Hidden frames get the
                // null transform and count as color-unchanged.
                if (transChanged || stateChanged) {
                    if (frame._type != Type.Control) {
                        if (!frame._hidden) {
                            frame._transform = baseFrame._transform;
                            if (frame._transited != PatchTransition.Params._null) {
                                frame._transform *= frame._transited._transform;
                                MultiplyColor32(ref hue, frame._transited._colors[0]);
                            }
                            pos.x = Patch.GridFloor(pos.x);
                            pos.y = Patch.GridFloor(pos.y);
                            // When _rotated is false, the matrix is built by hand: scale on the
                            // diagonal, translation in the last column, and rotation.x and
                            // rotation.y placed at m01 and m10, so they act as shear terms rather
                            // than angles.
                            if (!frame._rotated) {
                                frame._transform *= new Matrix4x4 { m00 = frame._scale.x, m11 = frame._scale.y, m22 = frame._scale.z, m01 = frame._rotation.x, m10 = frame._rotation.y, m03 = pos.x, m13 = pos.y, m23 = pos.z, m33 = 1f };
                            } else {
                                frame._transform *= Matrix4x4.TRS(pos, Quaternion.Euler(frame._rotation), frame._scale);
                            }
                            // The frame color times the tint is stored as colors[0]; the
                            // comparison records for the patch whether it changed.
                            Color32 color = frame._color;
                            MultiplyColor32(ref color, hue);
                            params_._unchangedColor = params_._colors[0].Equals(color);
                            params_._colors[0] = color;
                        } else {
                            frame._transform = _nullTransform;
                            params_._unchangedColor = true;
                        }
                        // The params record whether the transform differs from the previous value
                        // before overwriting it.
                        params_._unchangedTransform = params_._transform == frame._transform;
                        params_._transform = frame._transform;
                        // A change in the transition's sprite invalidates the piece, so its
                        // texture map is reselected.
                        piece._unchanged &= frame._transited._unchangedSprite;
                    }
                }
                switch (frame._type) {
                  case Type.Sprite: {
                    Sprite sprite = (Sprite) piece;
                    Patch patch = sprite._patch;
                    // Each sprite patch uses the block clip. A changed sprite picks its map
                    // rectangle from the transition when one sets a sprite (its z is the map
                    // index), and otherwise from its own _map.
                    patch._clip = _clip;
                    if (!sprite._unchanged) {
                        PatchWorker.Atlas atlas = _worker._atlases[sprite._atlas];
                        Rect textureMap;
                        Vector4 clip = sprite._trim;
                        if (frame._transited != PatchTransition.Params._null && frame._transited._sprite != Vector3.zero) {
                            textureMap = atlas._maps[(int) frame._transited._sprite.z];
                        } else {
                            textureMap = atlas._maps[sprite._map];
                        }
                        // Fill None, or a 0 by 0 size, takes the size of the map.
                        if (sprite._fill == Sprite.Fill.None || (sprite._width == 0 && sprite._height == 0)) {
                            sprite._width = textureMap.width;
                            sprite._height = textureMap.height;
                        }
                        if (sprite._fill != Sprite.Fill.Tile) {
                            patch.UpdateFill(1, 1);
                        } else {
                            // The tile count rounds each ratio up by adding 0.999 and is at least
                            // 1: a width of 250 over a 100-wide map gives 3.
                            patch.UpdateFill(Mathf.Max((int) (sprite._width / textureMap.width + 0.999f), 1), Mathf.Max((int) (sprite._height / textureMap.height + 0.999f), 1));
                        }
                        // Sizes are snapped up with GridCeil; an unchanged sprite still gets its
                        // snapped size and pivot reapplied every pass.
                        patch.UpdateSize(Patch.GridCeil(sprite._width), Patch.GridCeil(sprite._height));
                        patch.Update(atlas, sprite._texture,
                            textureMap.x + clip.x, textureMap.y + clip.y,
                            textureMap.width - clip.x - clip.z, textureMap.height - clip.y - clip.w, sprite._flip);
                        sprite._unchanged = true;
                    } else {
                        patch.UpdateSize(Patch.GridCeil(sprite._width), Patch.GridCeil(sprite._height));
                    }
                    patch.UpdatePivot(sprite._pivot);
                    // The size is left in the group for the next frame's layout step.
                    group._layoutWidth = sprite._width;
                    group._layoutHeight = sprite._height;
                    // On a fresh cache, the patch is spliced in just before the sorter selected by
                    // the frame's offset, at the tail of that list, so list order follows the
                    // order frames are visited.
                    if (fresh) {
                        Patch pivot = _sorters[frame._offset];
                        patch._link[0] = pivot._link[0];
                        patch._link[1] = pivot;
                        pivot._link[0]._link[1] = patch;
                        pivot._link[0] = patch;
                    }
                    break; }
                  case Type.Sprite3: {
                    Sprite3 sprite3 = (Sprite3) piece;
                    TriPatch patch = sprite3._patch;
                    patch._cap = sprite3._cap;
                    patch._gap = sprite3._gap;
                    // A Sprite3 bound to a control with no state mask shows progress: its ratio is
                    // 1 - value and, for Slider and Switch, _fixed is set, which also decides
                    // below whether the second stretch is linked.
                    if (stateChanged && frame._states == 0) {
                        if (control._type == Control.Type.Slider || control._type == Control.Type.ProgressBar || control._type == Control.Type.Switch) {
                            patch._ratio = 1f - control._value;
                            patch._fixed = control._type == Control.Type.Slider || control._type == Control.Type.Switch;
                        }
                    }
                    patch.clip = _clip;
                    if (!sprite3._unchanged) {
                        PatchWorker.Atlas atlas = _worker._atlases[sprite3._atlas];
                        Rect textureMap;
                        Vector4 clip = sprite3._trim;
                        if (frame._transited != PatchTransition.Params._null && frame._transited._sprite != Vector3.zero) {
                            textureMap = atlas._maps[(int) frame._transited._sprite.z];
                        } else {
                            textureMap = atlas._maps[sprite3._map];
                        }
                        // The trim is applied to the map rectangle as for Sprite; the TriPatch
                        // then gets size, pivot, tiling flag, atlas, texture and map in one call.
                        textureMap.Set(textureMap.x + clip.x, textureMap.y + clip.y, textureMap.width - clip.x - clip.z, textureMap.height - clip.y - clip.w);
                        patch.Update(sprite3._width, sprite3._height, sprite3._pivot, sprite3._fill == Sprite.Fill.Tile, atlas, sprite3._texture, textureMap, sprite3._flip);
                        sprite3._unchanged = true;
                    } else {
                        patch.UpdateSize(sprite3._width, sprite3._height, sprite3._pivot);
                    }
                    group._layoutWidth = sprite3._width;
                    group._layoutHeight = sprite3._height;
                    // The parts are chained in the order left cap, middle stretch, second stretch
                    // when _fixed, right cap, and the chain is spliced at the tail of the sorter
                    // list.
                    if (fresh) {
                        Patch pivot = _sorters[frame._offset];
                        patch._leftCap._link[0] = pivot._link[0];
                        patch._leftCap._link[1] = patch._middleStretch;
                        patch._middleStretch._link[0] = patch._leftCap;
                        if (!patch._fixed) {
                            patch._middleStretch._link[1] = patch._rightCap;
                            patch._rightCap._link[0] = patch._middleStretch;
                        } else {
                            patch._middleStretch._link[1] = patch._secondStretch;
                            patch._secondStretch._link[0] = patch._middleStretch;
                            patch._secondStretch._link[1] = patch._rightCap;
                            patch._rightCap._link[0] = patch._secondStretch;
                        }
                        patch._rightCap._link[1] = pivot;
                        pivot._link[0]._link[1] = patch._leftCap;
                        pivot._link[0] = patch._rightCap;
                    }
                    break; }
                  case Type.Sprite9: {
                    Sprite9 sprite9 = (Sprite9) piece;
                    NinePatch patch = sprite9._patch;
                    patch._edge = sprite9._edge;
                    patch._bordersOnly = sprite9._bordersOnly;
                    patch.clip = _clip;
                    if (!sprite9._unchanged) {
                        PatchWorker.Atlas atlas = _worker._atlases[sprite9._atlas];
                        Rect textureMap;
                        Vector4 clip = sprite9._trim;
                        if (frame._transited != PatchTransition.Params._null && frame._transited._sprite != Vector3.zero) {
                            textureMap = atlas._maps[(int) frame._transited._sprite.z];
                        } else {
                            textureMap = atlas._maps[sprite9._map];
                        }
                        textureMap.Set(textureMap.x + clip.x, textureMap.y + clip.y, textureMap.width - clip.x - clip.z, textureMap.height - clip.y - clip.w);
                        patch.Update(sprite9._width, sprite9._height, sprite9._pivot, sprite9._fill == Sprite.Fill.Tile, atlas, sprite9._texture, textureMap, sprite9._flip);
                        sprite9._unchanged = true;
                    } else {
                        patch.UpdateSize(sprite9._width, sprite9._height, sprite9._pivot);
                    }
                    group._layoutWidth = sprite9._width;
                    group._layoutHeight = sprite9._height;
                    if (fresh) {
                        Patch pivot = _sorters[frame._offset];
                        patch._leftTopCorner._link[0] = pivot._link[0];
                        patch._leftTopCorner._link[1] = patch._topBorder;
                        patch._topBorder._link[0] = patch._leftTopCorner;
                        patch._topBorder._link[1] = patch._rightTopCorner;
                        patch._rightTopCorner._link[0] = patch._topBorder;
                        patch._rightTopCorner._link[1] = patch._leftBorder;
                        patch._leftBorder._link[0] = patch._rightTopCorner;
                        // The nine parts are chained row by row; with _bordersOnly, the centre is
                        // bypassed in the chain and uncached.
                        if (!patch._bordersOnly) {
                            patch._leftBorder._link[1] = patch._centerStretch;
                            patch._centerStretch._link[0] = patch._leftBorder;
                            patch._centerStretch._link[1] = patch._rightBorder;
                            patch._rightBorder._link[0] = patch._centerStretch;
                        } else {
                            patch._leftBorder._link[1] = patch._rightBorder;
                            patch._centerStretch.Uncache();
                            patch._rightBorder._link[0] = patch._leftBorder;
                        }
                        patch._rightBorder._link[1] = patch._leftBottomCorner;
                        patch._leftBottomCorner._link[0] = patch._rightBorder;
                        patch._leftBottomCorner._link[1] = patch._bottomBorder;
                        patch._bottomBorder._link[0] = patch._leftBottomCorner;
                        patch._bottomBorder._link[1] = patch._rightBottomCorner;
                        patch._rightBottomCorner._link[0] = patch._bottomBorder;
                        patch._rightBottomCorner._link[1] = pivot;
                        pivot._link[0]._link[1] = patch._leftTopCorner;
                        pivot._link[0] = patch._rightBottomCorner;
                    }
                    break; }
                  case Type.Text: {
                    Text text = (Text) piece;
                    StringPatch patch = text._patch;
                    // Params color slot 0 is the frame color; slots from 1 up hold each text color
                    // times the tint, and any difference clears _unchangedColor.
                    System.Array.Resize(ref params_._colors, text._colors.Length + 1);
                    for (int c = 0; c < text._colors.Length; ++c) {
                        Color32 color = text._colors[c];
                        MultiplyColor32(ref color, hue);
                        params_._unchangedColor &= params_._colors[c + 1].Equals(color);
                        params_._colors[c + 1] = color;
                    }
                    // A changed text resets the word and line settings and reformats the patch
                    // from the piece. Every pass then lays it out against the clip, width and
                    // pivot, and its extent becomes the layout size.
                    if (!text._unchanged) {
                        patch._word._font = text._font;
                        patch._word._color = 0;
                        patch._word._letterSpace = text._letterSpace;
                        patch._lines[0]._space = text._lineSpace;
                        patch._lines[0]._align = text._align;
                        patch._valign = PatchForms.VAlign.Middle;
                        patch.Update(text, 0);
                        text._unchanged = true;
                    }
                    patch.Update(_clip, text._width, text._pivot, _cacher._fonts);
                    group._layoutWidth = patch._extent.x;
                    group._layoutHeight = patch._extent.y;
                    // Glyphs are grouped by texture in the sorter list. The dictionary keeps the
                    // last glyph inserted for each texture; a new glyph goes right after it, or at
                    // the list tail for a new texture. Letters A and C on texture 1 and B on
                    // texture 2 end up in the order A, C, B.
                    if (fresh) {
                        Patch pivot = _sorters[frame._offset];
                        Dictionary<Texture2D, Patch> tail = new Dictionary<Texture2D, Patch>();
                        for (int l = 0; l < patch._lineCount; ++l) {
                            StringPatch.Line line = patch._lines[l];
                            for (int c = 0; c < line._count; ++c) {
                                StringPatch.Letter letter = line._letters[c];
                                Patch glyph = letter._glyph;
                                if (letter._glyph == null) continue;
                                Texture2D texture = glyph._atlas._textures[glyph._texture];
                                Patch tailed;
                                if (!tail.TryGetValue(texture, out tailed)) {
                                    tailed = pivot;
                                } else {
                                    tailed = tailed._link[1];
                                }
                                tail[texture] = glyph;
                                glyph._link[0] = tailed._link[0];
                                glyph._link[1] = tailed;
                                tailed._link[0]._link[1] = glyph;
                                tailed._link[0] = glyph;
                            }
                        }
                    }
                    break; }
                  case Type.Draw: {
                    Draw draw = (Draw) piece;
                    Patch patch = draw._patch;
                    patch._clip = _clip;
                    // Empty text uncaches the patch and continues with the next group, so in this
                    // step the frame is neither sized, sorted nor marked unchanged.
                    if (draw.text.Length <= 0) {
                        draw.UncachePatch();
                        draw._unchanged = true;
                        continue;
                    }
                    if (!draw._unchanged) {
                        PatchFont font = _worker._fonts[draw._font];
                        PatchFont master = font._master ?? font;
                        // The text is printed with the master font into the piece's atlas, then
                        // scaled by the ratio of this font's height to the master's height times
                        // HeightCompensation.
                        float factor = font._height / (master._height * PatchFont.HeightCompensation);
                        master.Print(draw._atlas, draw.text, new Color[] {
                            draw._backgroundColor,
                            draw._fillColor,
                            draw._strokeColor
                        });
                        // The piece size is the atlas size minus one, times the factor: a 129 by
                        // 33 atlas with factor 0.5 gives 64 by 16. The patch samples that same
                        // unscaled width and height from texture 0.
                        float width = draw._atlas._size.x - 1;
                        float height = draw._atlas._size.y - 1;
                        draw._width = width * factor;
                        draw._height = height * factor;
                        patch.UpdateSize(Patch.GridCeil(draw._width), Patch.GridCeil(draw._height));
                        patch.Update(draw._atlas, 0, 0, 0, width, height, Patch.Flip.None);
                        // The cacher is told to clear, and when the cache was not rebuilt this
                        // pass, an already cached material switches to the newly printed texture.
                        _cacher._clear = true;
                        if (!fresh && patch._cache != null) {
                            patch._cache._material.mainTexture = draw._atlas._textures[0];
                        }
                        draw._unchanged = true;
                    } else {
                        patch.UpdateSize(Patch.GridCeil(draw._width), Patch.GridCeil(draw._height));
                    }
                    patch.UpdatePivot(draw._pivot);
                    group._layoutWidth = draw._width;
                    group._layoutHeight = draw._height;
                    if (fresh) {
                        Patch pivot = _sorters[frame._offset];
                        patch._link[0] = pivot._link[0];
                        patch._link[1] = pivot;
                        pivot._link[0]._link[1] = patch;
                        pivot._link[0] = patch;
                    }
                    break; }
                  case Type.Control: {
                    // The progress clip is built from the m03 and m13 translation entries of the
                    // frame's params transform.
                    if (control._type == Control.Type.ProgressBar) {
                        control.UpdateClip(params_._transform.m03, params_._transform.m13, _clip);
                    }
                    // On a fresh cache, each control re-registers its bounds with the UI after the
                    // count was reset above.
                    if (_ui != null && fresh) {
                        _ui.AddBounds(_root._behaved, control, group);
                    }
                    int bottom = 0;
                    // Pop drops one level and Clear drops all levels, each level from the top down
                    // being folded into the one beneath. A horizontal parent takes the child's
                    // right cursor, the larger top and the smaller bottom; a vertical parent takes
                    // the child's bottom cursor and widens left and right. With depth 2, Pop folds
                    // level 1 into level 0 and leaves depth 1.
                    switch (control._layout) {
                      case Control.Layout.Pop:
                      case Control.Layout.Clear: {
                        if (control._layout == Control.Layout.Pop) {
                            bottom = Mathf.Max(layout - 1, 0);
                        }
                        int above;
                        for (--layout; layout >= bottom && layout > 0; layout = above) {
                            above = layout - 1;
                            switch (layouts[above]._arrange) {
                              case Layout.Arrange.Horizontal: {
                                layouts[above]._right = layouts[layout]._right;
                                if (layouts[above]._top < layouts[layout]._top) layouts[above]._top = layouts[layout]._top;
                                if (layouts[above]._bottom > layouts[layout]._bottom) layouts[above]._bottom = layouts[layout]._bottom;
                                break; }
                              case Layout.Arrange.Vertical: {
                                layouts[above]._bottom = layouts[layout]._bottom;
                                if (layouts[above]._left > layouts[layout]._left) layouts[above]._left = layouts[layout]._left;
                                if (layouts[above]._right < layouts[layout]._right) layouts[above]._right = layouts[layout]._right;
                                break; }
                            }
                        }
                        layout = bottom;
                        group._layout = layout;
                        break; }
                    }
                    // A nonzero offset opens a layout at the current depth. Its arrangement comes
                    // from the offset and its origin from the control's position plus the parent's
                    // origin. The cursors start at the origin and the previous size is zeroed, so
                    // the first frame lands on the origin plus its own offset.
                    if (frame._offset != 0) {
                        layouts[layout]._arrange = (Layout.Arrange) frame._offset;
                        layouts[layout]._left = frame._position.x;
                        layouts[layout]._top = frame._position.y;
                        if (layout > 0) {
                            layouts[layout]._left += layouts[layout - 1]._left;
                            layouts[layout]._top += layouts[layout - 1]._top;
                        }
                        layouts[layout]._right = layouts[layout]._left;
                        layouts[layout]._bottom = layouts[layout]._top;
                        ++group._layout;
                        group._layoutWidth = 0;
                        group._layoutHeight = 0;
                    }
                    // Changed controls are pushed onto the chain instead of being marked unchanged
                    // now, since frames later in this pass still need to see them as changed.
                    if (!control._unchanged) {
                        Control control2 = pushedControl;
                        pushedControl = control;
                        control._frame._control = control2;
                    }
                    break; }
                }
                // A changed frame inside a layout shifts every frame after it, and a changed
                // control that opens a layout moves its content. In both cases the frames that
                // follow are marked changed up to the next Pop or Clear control.
                if ((frame._type != Type.Control && group._layout > 0 && !frame._unchanged) ||
                    (frame._type == Type.Control && frame._offset != 0 && !control._unchanged)) {
                    for (int i = j + 1; i < frames.Count; ++i) {
                        Frame next = frames[i];
                        if (next._type == Type.Control && ((Control) next._piece)._layout != Control.Layout.Push) {
                            break;
                        }
                        next._unchanged = false;
                    }
                }
                frame._unchanged = true;
            }
        }
        // Walks the chain, marking each control unchanged and unlinking it, so _control on control
        // frames is null again between passes.
        while (pushedControl != null) {
            Control control = pushedControl;
            control._unchanged = true;
            pushedControl = (Control) control._frame._control;
            control._frame._control = null;
        }
        // Sorting is redone and the block is marked unchanged, so the next Update can return
        // early.
        SortPatcher(this);
        _unchanged = true;
    }

    // Frame Management

    public Frame FindGroup (string name) {
        return FindGroup(name, _group);
    }

    /// <summary>
    /// Returns the first frame in the list whose name matches, or null.
    /// </summary>
    public Frame FindGroup (string name, List<Frame> frames) {
        for (int f = 0; f < frames.Count; ++f) {
            if (frames[f]._name == name) {
                return frames[f];
            }
        }
        return null;
    }

    /// <summary>
    /// Typed view over the block's pieces for scripts. Every indexer falls back to one shared
    /// placeholder per piece type when no frame matches or the piece has another type, so lookups
    /// never return null; the placeholder is built lazily with a Frame of id 0.
    /// </summary>
    public struct PieceDictionary<PieceType> where PieceType: Piece, new() {
        private PatchBlock _block;
        /// <summary>
        /// A static field in a generic struct exists once per closed type, so there is one
        /// placeholder per PieceType.
        /// </summary>
        private static PieceType _nullPiece;
        public PieceDictionary (PatchBlock block) {
            _block = block;
        }
        private static PieceType nullPiece { get {
            if (_nullPiece == null) {
                _nullPiece = new PieceType();
                _nullPiece._frame = new Frame(0);
            }
            return _nullPiece;
        } }
        /// <summary>
        /// Indexes into the default group's frames; an index out of range throws rather than
        /// falling back.
        /// </summary>
        public PieceType this[int index] { get {
            PieceType piece = _block._group[index]._piece as PieceType;
            if (piece == null) {
                piece = nullPiece;
            }
            return piece;
        } }
        /// <summary>
        /// Name lookup goes through FindPiece, which searches the first group's frames when it has
        /// any, and otherwise the default group.
        /// </summary>
        public PieceType this[string name] { get {
            PieceType piece = _block.FindPiece<PieceType>(name);
            if (piece == null) {
                piece = nullPiece;
            }
            return piece;
        } }
        public PieceType this[int group, int index] { get {
            PieceType piece = _block._groups[group]._frames[index]._piece as PieceType;
            if (piece == null) {
                piece = nullPiece;
            }
            return piece;
        } }
        public PieceType this[int group, string name] { get {
            PieceType piece = _block.FindPiece<PieceType>(name, _block._groups[group]._frames);
            if (piece == null) {
                piece = nullPiece;
            }
            return piece;
        } }
        /// <summary>
        /// Each Invalidate overload resolves the piece like the matching indexer and forwards the
        /// optional changes to InvalidatePiece; arguments left null are not touched.
        /// </summary>
        public void Invalidate (int index, bool? hidden = null, Color32? color = null,
                                Vector3? position = null, Vector3? rotation = null, Vector3? scale = null,
                                float? width = null, float? height = null, TextAnchor? pivot = null,
                                Frame.State? state = null, float? value = null,
                                int? atlas = null, int? map = null, int? texture = null, int? font = null, string text = null) {
            _block.InvalidatePiece(this[index], hidden, color, position, rotation, scale, width, height, pivot, state, value, atlas, map, texture, font, text);
        }
        public void Invalidate (string name, bool? hidden = null, Color32? color = null,
                                Vector3? position = null, Vector3? rotation = null, Vector3? scale = null,
                                float? width = null, float? height = null, TextAnchor? pivot = null,
                                Frame.State? state = null, float? value = null,
                                int? atlas = null, int? map = null, int? texture = null, int? font = null, string text = null) {
            _block.InvalidatePiece(this[name], hidden, color, position, rotation, scale, width, height, pivot, state, value, atlas, map, texture, font, text);
        }
        public void Invalidate (int group, int index, bool? hidden = null, Color32? color = null,
                                Vector3? position = null, Vector3? rotation = null, Vector3? scale = null,
                                float? width = null, float? height = null, TextAnchor? pivot = null,
                                Frame.State? state = null, float? value = null,
                                int? atlas = null, int? map = null, int? texture = null, int? font = null, string text = null) {
            _block.InvalidatePiece(this[group, index], hidden, color, position, rotation, scale, width, height, pivot, state, value, atlas, map, texture, font, text);
        }
        public void Invalidate (int group, string name, bool? hidden = null, Color32? color = null,
                                Vector3? position = null, Vector3? rotation = null, Vector3? scale = null,
                                float? width = null, float? height = null, TextAnchor? pivot = null,
                                Frame.State? state = null, float? value = null,
                                int? atlas = null, int? map = null, int? texture = null, int? font = null, string text = null) {
            _block.InvalidatePiece(this[group, name], hidden, color, position, rotation, scale, width, height, pivot, state, value, atlas, map, texture, font, text);
        }
    }

    /// <summary>
    /// Each access makes a new view that holds only this block.
    /// </summary>
    public PieceDictionary<Sprite > sprites  { get {return new PieceDictionary<Sprite >(this);}}
    public PieceDictionary<Sprite3> sprite3s { get {return new PieceDictionary<Sprite3>(this);}}
    public PieceDictionary<Sprite9> sprite9s { get {return new PieceDictionary<Sprite9>(this);}}
    public PieceDictionary<Text   > texts    { get {return new PieceDictionary<Text   >(this);}}
    public PieceDictionary<Draw   > draws    { get {return new PieceDictionary<Draw   >(this);}}
    public PieceDictionary<Control> controls { get {return new PieceDictionary<Control>(this);}}

    public PieceType FindPiece<PieceType> (string name) where PieceType: Piece {
        return FindPiece(name) as PieceType;
    }

    public PieceType FindPiece<PieceType> (string name, List<Frame> frames) where PieceType: Piece {
        return FindPiece(name, frames) as PieceType;
    }

    /// <summary>
    /// Searches the first group when it has frames, and otherwise the default group.
    /// </summary>
    public Piece FindPiece (string name) {
        return FindPiece(name, _groups.Count > 0 && _groups[0]._frames.Count > 0 ? _groups[0]._frames : _group);
    }

    public  Piece FindPiece (string name, List<Frame> frames) {
        Frame frame = FindGroup(name, frames);
        return (frame != null) ? frame._piece : null;
    }

    /// <summary>
    /// New groups get a fresh group frame with id 0, and every change to the group set calls
    /// RebuildCache.
    /// </summary>
    public Group AddGroup () {
        Group group = new Group(this, new Frame(0));
        _groups.Add(group);
        RebuildCache();
        return group;
    }

    /// <summary>
    /// Binds each frame's _control to the named controller in the same list before the group is
    /// added.
    /// </summary>
    public Group AddGroup (List<Frame> frames) {
        Group group = new Group(frames, this, new Frame(0));
        RecontrolFrames(frames);
        _groups.Add(group);
        RebuildCache();
        return group;
    }

    public void RemoveGroup (Group group) {
        int groupIndex = _groups.IndexOf(group);
        if (groupIndex >= 0) {
            RemoveGroupAt(groupIndex);
        }
    }

    /// <summary>
    /// The group's frames go back to the pool with their pieces released.
    /// </summary>
    public void RemoveGroupAt (int index) {
        DropFrames(_groups[index]._frames);
        _groups.RemoveAt(index);
        RebuildCache();
    }

    /// <summary>
    /// Removes the group whose frame list is the very _group list, leaving its frames untouched.
    /// </summary>
    public void RemoveDefaultGroup () {
        for (int g = 0; g < _groups.Count; ++g) {
            if (_groups[g]._frames == _group) {
                _groups.RemoveAt(g);
                break;
            }
        }
    }

    /// <summary>
    /// The default group is taken out first so its frames are not dropped; only the other groups'
    /// frames go back to the pool.
    /// </summary>
    public void ClearGroups () {
        RemoveDefaultGroup();
        foreach (Group group in _groups) {
            DropFrames(group._frames);
        }
        _groups.Clear();
        RebuildCache();
    }

    /// <summary>
    /// Sums the sizes of the six per-type piece lists.
    /// </summary>
    public int frameCount { get {
        return _sprites.Count + _sprite3s.Count + _sprite9s.Count + _texts.Count + _draws.Count + _controls.Count;
    } }

    /// <summary>
    /// Moves every piece out of a serialized list into the frame pool: the frame's transition is
    /// reset, its piece pointer is restored, and it is stored under its id. The list ends empty.
    /// </summary>
    private void CollectFrames<PieceType> (List<PieceType> pieces) where PieceType: Piece {
        while (pieces.Count > 0) {
            Piece piece = pieces[0];
            Frame frame = piece._frame;
            frame._transited = PatchTransition.Params._null;
            frame._piece = piece;
            _frames[frame._id] = frame;
            pieces.RemoveAt(0);
        }
    }

    /// <summary>
    /// Maps the stored atlas names onto the given list. Extra names in the new list are first
    /// appended to the stored list, so the result covers them. Each entry of the result is the new
    /// index of stored name i, or -1 if that name is gone: stored ["ui", "icons"] against ["icons",
    /// "ui", "fx"] gives [1, 0, 2]. The stored list is then replaced, and Sprite timelines of a
    /// PatchTransition on this object are remapped the same way.
    /// </summary>
    public int[] LocateAtlases (List<string> atlasNames) {
        if (_atlasNames.Count < atlasNames.Count) {
            _atlasNames.AddRange(atlasNames.GetRange(_atlasNames.Count, atlasNames.Count - _atlasNames.Count));
        }
        int[] indices = new int[_atlasNames.Count];
        for (int i = 0; i < _atlasNames.Count; ++i) {
            indices[i] = atlasNames.IndexOf(_atlasNames[i]);
        }
        _atlasNames = atlasNames;
        PatchTransition transition = GetComponent<PatchTransition>();
        if (transition != null) {
            foreach (PatchTransition.Timeline timeline in transition._timelines) {
                if (timeline._type == PatchTransition.Type.Sprite) {
                    foreach (PatchTransition.Value value in timeline._values) {
                        value.atlas = indices[value.atlas];
                    }
                }
            }
        }
        return indices;
    }

    /// <summary>
    /// Sprite atlas indices are remapped, and any frame with a z rotation is marked rotated. All
    /// pieces then go to the pool, and the default group is rebuilt from it in stored id order.
    /// Each frame taken gets params if it had none, and its piece is re-registered through
    /// Piece._thisAllocator. A block with no groups gets the default group added.
    /// </summary>
    public void AwakeFrames () {
        int[] atlasRelation = LocateAtlases(PatchWorker.singleton._atlases.ConvertAll<string>(
            delegate (PatchWorker.Atlas a) { return a._name; }
        ));
        foreach (Sprite sprite in _sprites) {
            sprite._atlas = atlasRelation[sprite._atlas];
            sprite._frame._rotated |= sprite._frame._rotation.z != 0;
        }
        foreach (Sprite3 sprite3 in _sprite3s) {
            sprite3._atlas = atlasRelation[sprite3._atlas];
            sprite3._frame._rotated |= sprite3._frame._rotation.z != 0;
        }
        foreach (Sprite9 sprite9 in _sprite9s) {
            sprite9._atlas = atlasRelation[sprite9._atlas];
            sprite9._frame._rotated |= sprite9._frame._rotation.z != 0;
        }
        foreach (Text text in _texts) {
            text._frame._rotated |= text._frame._rotation.z != 0;
        }
        foreach (Draw draw in _draws) {
            draw._frame._rotated |= draw._frame._rotation.z != 0;
        }
        foreach (Control control in _controls) {
            control._frame._rotated |= control._frame._rotation.z != 0;
        }
        CollectFrames<Sprite>(_sprites);
        CollectFrames<Sprite3>(_sprite3s);
        CollectFrames<Sprite9>(_sprite9s);
        CollectFrames<Text>(_texts);
        CollectFrames<Draw>(_draws);
        CollectFrames<Control>(_controls);
        _group.Clear();
        foreach (int id in _groupIds) {
            Frame frame = _frames[id];
            if (frame._patched == null) {
                frame._patched = new Patch.Params();
            }
            _group.Add(frame);
            AllocPiece(frame, Piece._thisAllocator);
            _frames.Remove(id);
        }
        if (_groups.Count <= 0) {
            AddGroup(_group);
        }
    }

    /// <summary>
    /// True when the default group holds the stored ids in the stored order, as after AwakeFrames.
    /// </summary>
    public bool awaken { get {
        return _group.Count == _groupIds.Count &&
            _group.TrueForAll(delegate (Frame f) { return f._id == _groupIds[_group.IndexOf(f)]; });
    } }

    /// <summary>
    /// The frame is taken from the pool when one of the type exists and created otherwise; a reused
    /// frame only gets its name set.
    /// </summary>
    public Frame AddFrame (Type type, string name, List<Frame> frames) {
        Frame frame = NewFrame(type, name);
        frames.Add(frame);
        return frame;
    }

    public Frame InsertFrame (int index, Type type, string name, List<Frame> frames) {
        Frame frame = NewFrame(type, name);
        frames.Insert(index, frame);
        return frame;
    }

    /// <summary>
    /// A pooled frame of the same type gets this frame's data copied in. Otherwise the frame is
    /// cloned under a new id, and its piece is cloned through the piece's Clone, which drops the
    /// patch so AllocPiece creates one.
    /// </summary>
    public Frame CloneFrame (Frame frame, List<Frame> frames) {
        Frame result;
        if ((result = PickFrame(frame._type)) != null) {
            frame.CopyTo(result);
        } else {
            result = frame.Clone(++_alloc);
            result._piece = AllocPiece(result, frame._piece.Clone);
        }
        frames.Add(result);
        return result;
    }

    /// <summary>
    /// Frames bound to a control being replaced are unbound first; the frame keeps its id and gets
    /// a new default piece of the new type.
    /// </summary>
    public void ChangeFrame (Frame frame, Type type, List<Frame> frames) {
        if (frame._type == Type.Control) {
            UncontrolFrame((Control) frame._piece, frames);
        }
        DeallocPiece(frame);
        frame._type = type;
        frame._piece = AllocPiece(frame, null);
    }

    /// <summary>
    /// Unlike DropFrame, the removed frame does not go back to the pool.
    /// </summary>
    public void RemoveFrame (Frame frame, List<Frame> frames) {
        if (frame._type == Type.Control) {
            UncontrolFrame((Control) frame._piece, frames);
        }
        DeallocPiece(frame);
        frames.Remove(frame);
    }

    /// <summary>
    /// Releases every piece, empties the list and reports whether it had any frames; the frames are
    /// not pooled.
    /// </summary>
    public bool ClearFrames (List<Frame> frames) {
        foreach (Frame frame in frames) {
            DeallocPiece(frame);
        }
        bool changed = frames.Count > 0;
        frames.Clear();
        return changed;
    }

    /// <summary>
    /// A new frame takes the next id from _alloc and a default piece of its type.
    /// </summary>
    private Frame NewFrame (Type type, string name) {
        Frame frame = PickFrame(type);
        if (frame == null) {
            frame = new Frame(++_alloc);
            frame._type = type;
            frame._piece = AllocPiece(frame, null);
        }
        frame._name = name;
        return frame;
    }

    /// <summary>
    /// Takes the first pooled frame of the type in dictionary enumeration order, marks it changed,
    /// gives it params if missing, re-registers its piece and removes it from the pool; returns
    /// null when none match.
    /// </summary>
    private Frame PickFrame (Type type) {
        Frame picked = null;
        foreach (Frame frame in _frames.Values) {
            if (frame._type == type) {
                picked = frame;
                break;
            }
        }
        if (picked == null) {
            return picked;
        }
        picked._unchanged = false;
        if (picked._patched == null) {
            picked._patched = new Patch.Params();
        }
        AllocPiece(picked, Piece._thisAllocator);
        _frames.Remove(picked._id);
        return picked;
    }

    /// <summary>
    /// Unbinds each frame from its controller and returns it to the pool, then empties the list.
    /// </summary>
    public void DropFrames (List<Frame> frames) {
        foreach (Frame frame in frames) {
            frame._control = null;
            frame._controller = string.Empty;
            DropFrame(frame);
        }
        frames.Clear();
    }

    /// <summary>
    /// The frame goes into the pool under its id; its piece's patch is dropped and the piece is
    /// removed from its type list.
    /// </summary>
    public void DropFrame (Frame frame) {
        _frames[frame._id] = frame;
        DeallocPiece(frame);
    }

    /// <summary>
    /// Obtains the piece from the allocator, or constructs a new one bound to the frame, creates
    /// the patch for the type if the piece has none, and registers the piece in its type list.
    /// Sprite and Draw use Patch.Pick, Sprite3 and Sprite9 use TriPatch and NinePatch, Text uses a
    /// StringPatch, and controls get no patch. An unknown type yields null.
    /// </summary>
    private Piece AllocPiece (Frame frame, Func<Frame, Piece> allocator) {
        switch (frame._type) {
          case Type.Sprite: {
            Sprite sprite = (allocator != null) ? (Sprite) allocator(frame) : new Sprite(frame);
            if (sprite._patch == null) {
                sprite._patch = Patch.Pick(frame._patched);
            }
            _sprites.Add(sprite);
            return sprite; }
          case Type.Sprite3: {
            Sprite3 sprite3 = (allocator != null) ? (Sprite3) allocator(frame) : new Sprite3(frame);
            if (sprite3._patch == null) {
                sprite3._patch = new TriPatch(frame._patched);
            }
            _sprite3s.Add(sprite3);
            return sprite3; }
          case Type.Sprite9: {
            Sprite9 sprite9 = (allocator != null) ? (Sprite9) allocator(frame) : new Sprite9(frame);
            if (sprite9._patch == null) {
                sprite9._patch = new NinePatch(frame._patched);
            }
            _sprite9s.Add(sprite9);
            return sprite9; }
          case Type.Text: {
            Text text = (allocator != null) ? (Text) allocator(frame) : new Text(frame);
            if (text._patch == null) {
                text._patch = new StringPatch(frame._patched);
            }
            _texts.Add(text);
            return text; }
          case Type.Draw: {
            Draw draw = (allocator != null) ? (Draw) allocator(frame) : new Draw(frame);
            if (draw._patch == null) {
                draw._patch = Patch.Pick(frame._patched);
            }
            _draws.Add(draw);
            return draw; }
          case Type.Control: {
            Control control = (allocator != null) ? (Control) allocator(frame) : new Control(frame);
            _controls.Add(control);
            return control; }
        }
        return null;
    }

    /// <summary>
    /// Reverses AllocPiece: drops the patch, then removes the piece from its type list.
    /// </summary>
    private void DeallocPiece (Frame frame) {
        frame._piece.DropPatch();
        switch (frame._type) {
          case Type.Sprite:   _sprites.Remove((Sprite  ) frame._piece); break;
          case Type.Sprite3: _sprite3s.Remove((Sprite3) frame._piece); break;
          case Type.Sprite9: _sprite9s.Remove((Sprite9) frame._piece); break;
          case Type.Text:       _texts.Remove((Text   ) frame._piece); break;
          case Type.Draw:       _draws.Remove((Draw   ) frame._piece); break;
          case Type.Control: _controls.Remove((Control) frame._piece); break;
        }
    }

    /// <summary>
    /// For each frame naming a controller, binds _control to the piece of the first frame in the
    /// same list with that name, or to null when none is found; frames naming no controller keep
    /// their binding.
    /// </summary>
    public static void RecontrolFrames (List<Frame> frames) {
        foreach (Frame frame in frames) {
            if (frame._controller.Length > 0) {
                int f = 0;
                for (; f < frames.Count; ++f) {
                    if (frame._controller == frames[f]._name) {
                        frame._control = (Control) frames[f]._piece;
                        break;
                    }
                }
                if (f >= frames.Count) {
                    frame._control = null;
                }
            }
        }
    }

    /// <summary>
    /// Clears both the binding and the controller name of every frame bound to this control.
    /// </summary>
    public static void UncontrolFrame (Control control, List<Frame> frames) {
        foreach (Frame frame in frames) {
            if (frame._control == control) {
                frame._control = null;
                frame._controller = string.Empty;
            }
        }
    }

    // Cache Rebuilding

    public void InvalidateFrame (Frame frame) {
        // Recomputes _rotated from all three rotation angles and marks the frame changed; a
        // control piece is marked changed too, while other pieces keep their flag.
        frame._rotated = frame._rotation != Vector3.zero;
        frame._unchanged = false;
        frame._piece._unchanged &= frame._type != Type.Control;
        _unchanged = false;
    }

    public void InvalidateSprite (Sprite sprite) {
        InvalidateSprite(sprite, sprite._patch, sprite._atlas, sprite._texture);
    }

    public void InvalidateSprite3 (Sprite3 sprite3) {
        InvalidateSprite(sprite3, sprite3._patch._leftCap, sprite3._atlas, sprite3._texture);
    }

    public void InvalidateSprite9 (Sprite9 sprite9) {
        InvalidateSprite(sprite9, sprite9._patch._leftTopCorner, sprite9._atlas, sprite9._texture);
    }

    /// <summary>
    /// The piece is always marked changed. When the patch already uses the target atlas and
    /// texture, marking the block changed is enough; otherwise the cache is rebuilt.
    /// </summary>
    public void InvalidateSprite (Piece sprite, Patch patch, int newAtlas, int newTexture) {
        sprite._unchanged = false;
        if (patch._atlas == _worker._atlases[newAtlas] && patch._texture == newTexture) {
            _unchanged = false;
        } else {
            RebuildCache();
        }
    }

    public void InvalidateText (Text text) {
        InvalidateText(text, text.text);
    }

    /// <summary>
    /// FormStyle returning true means the formed text differs from the patch, so the cache is
    /// rebuilt; identical output only needs the block marked changed.
    /// </summary>
    public void InvalidateText (Text text, string tagged) {
        text._unchanged = false;
        if (!text.FormStyle(tagged, _fonts)) {
            _unchanged = false;
        } else {
            RebuildCache();
        }
    }

    /// <summary>
    /// A Draw patch that is already cached is reprinted in the next Update; without a cache entry,
    /// the cache is rebuilt.
    /// </summary>
    public void InvalidateDraw (Draw draw) {
        draw._unchanged = false;
        if (draw._patch._cache != null) {
            _unchanged = false;
        } else {
            RebuildCache();
        }
    }

    public void InvalidateControl (Control control) {
        // When not being dragged, a Switch snaps to 0 or 1 at the 0.5 threshold: 0.6 becomes 1 and
        // 0.4 becomes 0.
        if (!control._dragging && control._type == Control.Type.Switch) {
            if (control._value != 0 || control._value != 1) {
                control._value = (control._value >= 0.5f) ? 1 : 0;
            }
        }
        control._unchanged = false;
        // The first UI bounds entry for this control is marked changed as well.
        if (_ui != null) {
            foreach (PatchUI.Bounds2D bounds in _ui._bounds) {
                if (bounds._control == control) {
                    bounds._unchanged = false;
                    break;
                }
            }
        }
        _unchanged = false;
    }

    /// <summary>
    /// Applies any combination of changes to one piece, named by a Frame, a Piece or a string name.
    /// Each given value clears the frame or piece flag only when it differs from the current value,
    /// so repeating the same values costs nothing. Transform changes on a control frame also mark
    /// the control changed. At the end, a changed frame marks the block changed, and a changed
    /// piece goes through its type's Invalidate method, which may rebuild the cache.
    /// </summary>
    public void InvalidatePiece (object id, bool? hidden = null, Color32? color = null,
                                 Vector3? position = null, Vector3? rotation = null, Vector3? scale = null,
                                 float? width = null, float? height = null, TextAnchor? pivot = null,
                                 Frame.State? state = null, float? value = null,
                                 int? atlas = null, int? map = null, int? texture = null, int? font = null, string text = null) {
        Frame frame;
        Piece piece;
        if (id is Frame) {
            frame = (Frame) id;
            piece = frame._piece;
        } else if (id is Piece) {
            piece = (Piece) id;
            frame = piece._frame;
        } else {
            // Any other id is cast to a string and looked up with FindPiece.
            piece = FindPiece<Piece>((string) id);
            frame = piece._frame;
        }
        if (hidden.HasValue) {
            frame._unchanged &= frame._hidden == hidden.Value;
            // For a control, this follows the frame flag; for other types it has no effect.
            piece._unchanged &= frame._type != Type.Control | frame._unchanged;
            frame._hidden = hidden.Value;
        }
        if (position.HasValue) {
            frame._unchanged &= frame._position == position.Value;
            piece._unchanged &= frame._type != Type.Control | frame._unchanged;
            frame._position = position.Value;
        }
        if (rotation.HasValue) {
            frame._unchanged &= frame._rotation == rotation.Value;
            piece._unchanged &= frame._type != Type.Control | frame._unchanged;
            // Unlike AwakeFrames, any nonzero angle marks the frame rotated here.
            frame._rotated = rotation.Value != Vector3.zero;
            frame._rotation = rotation.Value;
        }
        if (scale.HasValue) {
            frame._unchanged &= frame._scale == scale.Value;
            piece._unchanged &= frame._type != Type.Control | frame._unchanged;
            frame._scale = scale.Value;
        }
        // Color affects only the frame flag, not the piece flag.
        if (color.HasValue) {
            frame._unchanged &= frame._color.Equals(color.Value);
            frame._color = color.Value;
        }
        if (width.HasValue) {
            piece._unchanged &= piece._width == width.Value;
            piece._width = width.Value;
        }
        if (height.HasValue) {
            piece._unchanged &= piece._height == height.Value;
            piece._height = height.Value;
        }
        if (pivot.HasValue) {
            piece._unchanged &= piece._pivot == pivot.Value;
            piece._pivot = pivot.Value;
        }
        // On an ordinary frame the state is its visibility mask; on a control it is the current
        // state, and a CheckBox's value becomes 1 when the state is Selected and 0 otherwise.
        if (state.HasValue) {
            if (frame._type != Type.Control) {
                frame._unchanged &= frame._states == state.Value;
                frame._states = state.Value;
            } else {
                Control control = (Control) piece;
                control._unchanged &= control._state == state.Value;
                control._state = state.Value;
                if (control._type == Control.Type.CheckBox) {
                    control._value = (state == Frame.State.Selected) ? 1 : 0;
                }
            }
        }
        // A value is applied only to controls.
        if (value.HasValue) {
            if (frame._type == Type.Control) {
                Control control = (Control) piece;
                control._unchanged &= control._value == value.Value;
                control._value = value.Value;
            }
        }
        // Atlas, map and texture apply to the three sprite types and are ignored elsewhere; font
        // and text apply only to Text and Draw.
        if (atlas.HasValue) {
            switch (frame._type) {
              case Type.Sprite: {
                Sprite sprite = (Sprite) piece;
                sprite._unchanged &= sprite._atlas == atlas.Value;
                sprite._atlas = atlas.Value;
                break; }
              case Type.Sprite3: {
                Sprite3 sprite3 = (Sprite3) piece;
                sprite3._unchanged &= sprite3._atlas == atlas.Value;
                sprite3._atlas = atlas.Value;
                break; }
              case Type.Sprite9: {
                Sprite9 sprite9 = (Sprite9) piece;
                sprite9._unchanged &= sprite9._atlas == atlas.Value;
                sprite9._atlas = atlas.Value;
                break; }
            }
        }
        if (map.HasValue) {
            switch (frame._type) {
              case Type.Sprite: {
                Sprite sprite = (Sprite) piece;
                sprite._unchanged &= sprite._map == map.Value;
                sprite._map = map.Value;
                break; }
              case Type.Sprite3: {
                Sprite3 sprite3 = (Sprite3) piece;
                sprite3._unchanged &= sprite3._map == map.Value;
                sprite3._map = map.Value;
                break; }
              case Type.Sprite9: {
                Sprite9 sprite9 = (Sprite9) piece;
                sprite9._unchanged &= sprite9._map == map.Value;
                sprite9._map = map.Value;
                break; }
            }
        }
        if (texture.HasValue) {
            switch (frame._type) {
              case Type.Sprite: {
                Sprite sprite = (Sprite) piece;
                sprite._unchanged &= sprite._texture == texture.Value;
                sprite._texture = texture.Value;
                break; }
              case Type.Sprite3: {
                Sprite3 sprite3 = (Sprite3) piece;
                sprite3._unchanged &= sprite3._texture == texture.Value;
                sprite3._texture = texture.Value;
                break; }
              case Type.Sprite9: {
                Sprite9 sprite9 = (Sprite9) piece;
                sprite9._unchanged &= sprite9._texture == texture.Value;
                sprite9._texture = texture.Value;
                break; }
            }
        }
        if (font.HasValue) {
            switch (frame._type) {
              case Type.Text: {
                Text text1 = (Text) piece;
                text1._unchanged &= text1._font == font.Value;
                text1._font = font.Value;
                break; }
              case Type.Draw: {
                Draw draw = (Draw) piece;
                draw._unchanged &= draw._font == font.Value;
                draw._font = font.Value;
                break; }
            }
        }
        if (text != null) {
            switch (frame._type) {
              case Type.Text: {
                Text text1 = (Text) piece;
                // The comparison uses the resolved text from the getter, while the setter stores
                // the new string as literal text.
                text1._unchanged &= text1.text == text;
                text1.text = text;
                break; }
              case Type.Draw: {
                Draw draw = (Draw) piece;
                draw._unchanged &= draw.text == text;
                draw.text = text;
                break; }
            }
        }
        if (!frame._unchanged) {
            _unchanged = false;
        }
        // Only a changed piece goes through the type-specific path, where Text is reformed and
        // sprites may trigger a cache rebuild.
        if (!piece._unchanged) {
            switch (frame._type) {
              case Type.Sprite:
                InvalidateSprite((Sprite) piece);
                break;
              case Type.Sprite3:
                InvalidateSprite3((Sprite3) piece);
                break;
              case Type.Sprite9:
                InvalidateSprite9((Sprite9) piece);
                break;
              case Type.Text:
                InvalidateText((Text) piece);
                break;
              case Type.Draw:
                InvalidateDraw((Draw) piece);
                break;
              case Type.Control:
                InvalidateControl((Control) piece);
                break;
            }
        }
    }
}
