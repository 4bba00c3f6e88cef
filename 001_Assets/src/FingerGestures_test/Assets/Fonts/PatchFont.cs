/*
 * Packs glyphs from a native font library into dynamic atlas textures and keeps each character's
 * placement and metrics. Load opens a native face and registers prebaked textures and glyph maps.
 * It then maps every character of the baked strings: SortChar packs new glyphs onto pages, and
 * FlushTypes later draws each page's queue into locked pixels. Each page's placed glyphs form a
 * circular list in row-then-column order, which the packer walks to reuse gaps, and all fonts
 * recycle CharMap nodes through one static pool. Reference counts on maps decide what CollectChars
 * and Unload release, and every instance shares the static 32-entry glyph buffers.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;

using UnityEngine;

[Serializable]
public class PatchFont
{
  /// <summary>
  /// FaceMax doubles as the bit shift that splits each _bakedAtlases entry: the low 16 bits hold a
  /// signed atlas index and the bits above hold a texture index.
  /// </summary>
  public const int FaceMax = 16, FontMax = 32;
  public const string DefaultFace = "(Default)";
  /// <summary>
  /// Characters listed here are skipped when Load and Unload walk the baked strings, so they never
  /// get a map or a reference count.
  /// </summary>
  const string _symbols = "<>=";
  public const int CharacterMax = 32, BitmapPadding = 1;


  public string loadName { get { return _faceName; } }
  /// <summary>
  /// Falls back to this font when no master is assigned; Load clears _master, so a freshly loaded
  /// font is its own master until a caller sets one.
  /// </summary>
  public PatchFont master { get { return _master ?? this; } }
  /// <summary>
  /// Ratio of this font's height to its master's compensated height; for example, height 24 with a
  /// master of 16 and HeightCompensation 1 gives 1.5.
  /// </summary>
  public float masterScale { get { return _height / (master._height * HeightCompensation); } }
  /// <summary>
  /// Glyphs not yet placed (texture -1), or placed on a page with a sort list, scale by
  /// masterScale; glyphs on textures beyond the list, or on textures without a sort list, use 1.
  /// </summary>
  public float MapScale(CharMap charMap)
  {
    if(charMap._texture < 0)
      return masterScale;
    else if(charMap._texture >= _charSorts.Length)
      return 1.0f;
    else if(_charSorts[charMap._texture] != null)
      return masterScale;
    else
      return 1.0f;
  }
  /// <summary>
  /// Collects the indices of every other font in the list with the same outline, boldness, face and
  /// colors, ignoring height and family; returns an empty array when none match.
  /// </summary>
  public int[] FindFamily(List<PatchFont> fonts)
  {
    List<int> fontList = new List<int>();

    for(int i = 0;i < fonts.Count;++i) {
      PatchFont font = fonts[i];

      if(font == this)
        continue;

      if(font._outline == _outline &&
          font._bold == _bold &&
          font._faceName == _faceName &&
          font._fillColor == _fillColor &&
          font._strokeColor == _strokeColor) {
        fontList.Add(i);
      }
    }
    return fontList.ToArray();
  }
  /// <summary>
  /// Returns the first index marked Family.Master whose style matches this font's, which can be
  /// this font itself, or -1 when there is none.
  /// </summary>
  public int FindMaster(List<PatchFont> fonts)
  {
    for(int i = 0;i < fonts.Count;++i) {
      PatchFont font = fonts[i];

      if(font._family == Family.Master &&
          font._outline == _outline &&
          font._bold == _bold &&
          font._faceName == _faceName &&
          font._fillColor == _fillColor &&
          font._strokeColor == _strokeColor) {
        return i;
      }
    }
    return -1;
  }
  /// <summary>
  /// Uses the same matching rule as FindMaster.
  /// </summary>
  public int IndexOfMaster(List<PatchFont> fonts)
  {
    for(int i = 0;i < fonts.Count;++i) {
      PatchFont font = fonts[i];

      if(font._family == Family.Master &&
          font._outline == _outline &&
          font._bold == _bold &&
          font._faceName == _faceName &&
          font._fillColor == _fillColor &&
          font._strokeColor == _strokeColor) {
        return i;
      }
    }
    return -1;
  }

  /// <summary>
  /// A non-negative _id means the native face is already open, so a second Load is a no-op
  /// returning true; index only names the new atlas.
  /// </summary>
  public bool   Load(int index)
  {
    if(_id >= 0)
      return true;

    float hc = _height * HeightCompensation;
    // Only fonts with a positive bitmap size open their own native face. Others borrow the id of
    // the first loaded font in the worker list, or open one with the settings of _fonts[0]; Unload
    // frees an id only when no listed font still holds it.
    if(_bitmapWidth > 0 && _bitmapHeight > 0) {
      _id = PatchFont.LoadFont(hc, _outline, _bold, loadName, ULocale.currentLocale);
      if(_id < 0) {
        Debug.LogError("Load font failed");
        return false;
      }
    }
    else {
      PatchFont font = PatchBehaviour._worker._fonts.Find((f) => { return f._id >= 0; });
      if(font != null)
        _id = font._id;
      else {
        font = PatchBehaviour._worker._fonts[0];
        _id = PatchFont.LoadFont(font._height * HeightCompensation, font._outline, font._bold,font.loadName, ULocale.currentLocale);
      }
    }
    _master = null;

    // Rounds up to whole pixels, e.g. hc 13.2 gives 14 and outline 1.5 gives padding 2.
    _intHeight = (int)(hc + 0.999f);
    _outlinePadding = (int)(_outline + 0.999f);
    // Bold padding is always even and at least 2: hc 48 gives (48/20)<<1 = 4, while hc 10 gives 0
    // and is raised to 2.
    _boldPadding = _bold ? Mathf.Max(((int)hc / 20) << 1, 2) : 0;
    _charMaps = new Dictionary<int, CharMap>();
    _charAtlas = new PatchWorker.Atlas("patch_font" + index, new Vector2(_bitmapWidth, _bitmapHeight), new Rect[] { });
    _charAtlas._quality = -1;
    _charAtlas._format = 1;
    _charAtlas._dynamic = true;
    // Entries whose low half is non-negative reuse a texture of an already loaded worker atlas;
    // the short cast sign-extends that half, so 0xFFFF reads as -1.
    for(int i = 0;i < _bakedAtlases.Count;++i) {
      int atlasIndex = (short)(_bakedAtlases[i] & 0xFFFF);
      if(atlasIndex >= 0) {
        PatchWorker.Atlas atlas = PatchBehaviour._worker.LoadAtlas(atlasIndex);
        _charAtlas.AllocTexture(atlas._textures[_bakedAtlases[i] >> FaceMax], false, (int)atlas._size.x, (int)atlas._size.y);
      }
    }
    // Textures appended from here on belong to this font alone and get sort lists; earlier,
    // borrowed textures keep a null sort slot, so SortChar never packs into them.
    int masterTextures = _charAtlas._textures.Length;
    // Entries with a negative atlas half load their texture under TruetypePath with the name "_"
    // plus the texture index, unless the atlas already has it.
    for(int i = 0;i < _bakedAtlases.Count;++i) {
      int atlasIndex = (short)(_bakedAtlases[i] & 0xFFFF);
      int textureIndex = _bakedAtlases[i] >> FaceMax;
      if(atlasIndex < 0 && !_charAtlas.IsLoaded(textureIndex))
        _charAtlas.LoadTexture(textureIndex, TruetypePath + '/', "_" + textureIndex);
    }

    Array.Resize<CharMap>(ref _charSorts, _charAtlas._textures.Length);
    for(int i = masterTextures;i < _charAtlas._textures.Length;++i)
      _charSorts[i] = CharMap.MakePool();

    // Each baked map gains one reference. Maps on owned pages are insertion-sorted by y, then x,
    // into that page's list, which keeps the row order that SortChar's gap scan depends on.
    foreach(CharMap charMap in _bakedMaps) {
      _charMaps.Add(charMap._character, charMap);
      ++charMap._count;
      if(masterTextures <= charMap._texture && charMap._texture < _charAtlas._textures.Length) {
        CharMap charSort = _charSorts[charMap._texture];
        CharMap next;
        for(next = charSort._next;next != charSort;next = next._next) {
          if(charMap._offset.y < next._offset.y ||
              (charMap._offset.y == next._offset.y && charMap._offset.x < next._offset.x)) {
            break;
          }
        }
        // If the scan ran to the end, next is the sentinel, so the map is spliced in as the new
        // tail.
        charMap._previous = next._previous;
        charMap._next = next;
        next._previous._next = charMap;
        next._previous = charMap;
      }
    }

    Array.Resize<CharMap>(ref _charTypes, _charAtlas._textures.Length);

    // Every occurrence of a character adds one reference, so a character used three times has
    // count 3; glyphs MapChar has just created still carry texture -1 and are packed here.
    for(int i = 0;i < _bakedStrings.Count;++i) {
      string buffer = PatchBehaviour._worker._strings[_bakedStrings[i]];
      for(int j = 0;j < buffer.Length;++j) {
        char character = buffer[j];
        if(_symbols.IndexOf(character) >= 0)
          continue;
        CharMap charMap = MapChar(character);
        if(charMap._texture < 0)
          SortChar(charMap);
        ++charMap._count;
      }
    }
    // Glyphs packed above sit queued in _charTypes and reach the texture only when FlushTypes
    // draws them.
    if(_charTyping)
      FlushTypes();

    return true;
  }
  public void Unload()
  {
    if(_id < 0)
      return;

    if(_charMaps != null) {
      // Undoes the per-occurrence references that Load added for the baked strings.
      for(int i = 0;i < _bakedStrings.Count;++i) {
        string buffer = PatchBehaviour._worker._strings[_bakedStrings[i]];
        for(int j = 0;j < buffer.Length;++j) {
          char character = buffer[j];
          CharMap charMap;
          if(_symbols.IndexOf(character) >= 0)
            continue;
          if(_charMaps.TryGetValue(character, out charMap))
            --charMap._count;
        }
      }

      // Maps that are not baked have their character code cleared, and any map whose count is zero
      // or below returns to the shared pool.
      foreach(CharMap charMap in _charMaps.Values) {
        if(_bakedMaps.IndexOf(charMap) < 0)
          charMap._character = 0;

        if(charMap._count <= 0)
          charMap.Drop();
      }
      _charMaps = null;
    }

    _charSorts = null;
    _charTypes = null;
    if(_charAtlas != null) {
      PatchBehaviour._worker.RemoveAtlas(_charAtlas);
      _charAtlas = null;
    }

    // _id is reset before the search so this font cannot match itself; the native face is released
    // only when no other font in the worker list shares the id.
    int id = _id;
    _id = -1;
    if(PatchBehaviour._worker._fonts.Find((f) => { return f._id == id; }) == null)
      PatchFont.UnloadFont(id);
  }

  /// <summary>
  /// Returns the cached map or creates one from native metrics. A new map has texture -1 and count
  /// 0, so the caller must pack it with SortChar and add its reference.
  /// </summary>
  public CharMap MapChar(char character)
  {
    CharMap charMap;
    if(!_charMaps.TryGetValue(character, out charMap)) {
      // Only slot 0 of the shared buffer is set; LoadGlyphs receives the whole buffer's bytes but
      // a count of 1.
      _charBuffer[0] = character;
      charMap = CharMap.Pick();
      charMap._character = character;
      if(PatchFont.LoadGlyphs(_id, ToByte(_charBuffer), 1)) {
        // Padding widens the glyph and shifts its origin by half. With outline padding 2 and bold
        // padding 2, extra is 4: width and height grow by 4, margins drop by 2 and advances grow
        // by 1.
        int extra = _outlinePadding + _boldPadding;
        PatchFont.MeasureGlyphs(_id, _metricBuffer);
        charMap._width = _metricBuffer[0]._width + extra;
        charMap._height = _metricBuffer[0]._height + extra;
        charMap._leftMargin = (_metricBuffer[0]._leftMargin - (extra >> 1));
        charMap._topMargin = (_metricBuffer[0]._topMargin - (extra >> 1));
        charMap._horizontalAdvance = _metricBuffer[0]._horizontalAdvance + (extra >> 2);
        charMap._verticalAdvance = _metricBuffer[0]._verticalAdvance + (extra >> 2);
      }
      else {
        charMap._width = 0;
        charMap._height = 0;
        charMap._leftMargin = 0;
        charMap._topMargin = 0;
        charMap._horizontalAdvance = 0;
        charMap._verticalAdvance = 0;
      }
      charMap._texture = -1;
      _charMaps[character] = charMap;
    }
    return charMap;
  }
  /// <summary>
  /// Encodes as UTF-16 little-endian, two bytes per char, so the 32-char buffer always yields 64
  /// bytes whatever count is passed alongside.
  /// </summary>
  public static byte[] ToByte(char[] c)
  {
    return System.Text.Encoding.Unicode.GetBytes(c);
  }

  public int   AddTexture(PatchWorker.Atlas atlas, int texture)
  {
    return AddTexture(atlas._textures[texture], (int)atlas._widths[texture], (int)atlas._heights[texture]);
  }
  public int   AddTexture(Texture2D texture)
  {
    return AddTexture(texture, texture.width, texture.height);
  }
  /// <summary>
  /// _charSorts and _charTypes run parallel to the atlas textures; new slots are null, so SortChar
  /// never packs into textures added here.
  /// </summary>
  public int   AddTexture(Texture2D texture, int width, int height)
  {
    int i;

    i = _charAtlas.AllocTexture(texture, false, width, height);
    if(i < _charSorts.Length)
      return i;

    Array.Resize<CharMap>(ref _charSorts, i + 1);
    Array.Resize<CharMap>(ref _charTypes, i + 1);
    return i;
  }
  public void  InsertTexture(int index, Texture2D texture)
  {
    InsertTexture(index, texture, texture.width, texture.height);
  }
  /// <summary>
  /// The atlas returns the new texture count. Both arrays grow to it and entries at or above index
  /// move up one, leaving index empty, and every map or file-loaded baked entry pointing at index
  /// or later is renumbered. For example, entry 0x0002FFFF with index 1 becomes 0x0003FFFF.
  /// </summary>
  public void  InsertTexture(int index, Texture2D texture, int width, int height)
  {
    int i;

    i = _charAtlas.InsertTexture(index, texture, false, width, height);
    Array.Resize<CharMap>(ref _charSorts, i);
    Array.Resize<CharMap>(ref _charTypes, i);
    for(--i;i > index;--i) {
      _charSorts[i] = _charSorts[i - 1];
      _charTypes[i] = _charTypes[i - 1];
    }
    _charSorts[index] = null;
    _charTypes[index] = null;
    foreach(CharMap charMap in _charMaps.Values) {
      if(charMap._texture >= index)
        ++charMap._texture;
    }
    for(i = 0;i < _bakedAtlases.Count;++i) {
      if((short)(_bakedAtlases[i] & 0xFFFF) < 0 && (_bakedAtlases[i] >> FaceMax) >= index)
        _bakedAtlases[i] = (0xFFFF | (((_bakedAtlases[i] >> FaceMax) + 1) << FaceMax));
    }
  }
  /// <summary>
  /// Maps on the freed texture leave the dictionary without returning to the pool, and maps on
  /// other textures keep their indices; the values are copied first because removing during
  /// enumeration of the dictionary would throw.
  /// </summary>
  public void  RemoveTexture(int texture)
  {
    _charAtlas.FreeTexture(texture);

    if(_charSorts.Length > texture) {
      _charSorts[texture] = null;
      _charTypes[texture] = null;
    }

    foreach(CharMap charMap in new List<CharMap>(_charMaps.Values)) {
      if(charMap._texture == texture)
        _charMaps.Remove(charMap._character);
    }
  }

  public CharMap AddChar(char character, int texture, Rect map)
  {
    return AddChar(character, texture, map, 0, 0, 0, 0);
  }
  /// <summary>
  /// An existing map is unlinked from whichever sort list holds it, and the new placement is not
  /// linked into any list. Zero advances default to the map's width and height.
  /// </summary>
  public CharMap AddChar(char character, int texture, Rect map,
      int leftMargin, int topMargin,
      int horizontalAdvance, int verticalAdvance)
  {
    CharMap charMap;

    if(!_charMaps.TryGetValue(character, out charMap)) {
      charMap = CharMap.Pick();
      _charMaps[character] = charMap;
    }
    else {
      for(int i = 0;i < _charSorts.Length;++i) {
        if(_charSorts[i] != null) {
          for(CharMap next = _charSorts[i]._next;next != _charSorts[i];next = next._next) {
            if(next == charMap) {
              next._previous._next = next._next;
              next._next._previous = next._previous;
            }
          }
        }
      }
    }

    int width = (int)map.width;
    int height = (int)map.height;

    charMap._character = character;
    charMap._texture = texture;
    charMap._width = width;
    charMap._height = height;
    charMap._leftMargin = leftMargin;
    charMap._topMargin = topMargin;
    charMap._horizontalAdvance = horizontalAdvance > 0 ? horizontalAdvance : width;
    charMap._verticalAdvance = verticalAdvance > 0 ? verticalAdvance : height;
    charMap._offset.x = map.x;
    charMap._offset.y = map.y;
    return charMap;
  }

  /// <summary>
  /// A colored font gets RGBA pages drawn with its own fill and stroke; otherwise pages use the
  /// alpha-only flag and the preset palettes.
  /// </summary>
  public bool colored { get { return (_fillColor != UnityEngine.Color.clear || _strokeColor != UnityEngine.Color.clear); } }
  /// <summary>
  /// Tries each page with a sort list in order and queues the glyph on the first that accepts it.
  /// The per-page draw queue is a stack through _typing, so FlushTypes draws the newest glyph
  /// first.
  /// </summary>
  public void SortChar(CharMap charMap)
  {
    int i;

    for(i = 0;i < _charSorts.Length;++i) {
      if(_charSorts[i] != null) {
        if(SortChar(_charSorts[i], charMap) != null) {
          charMap._texture = i;
          charMap._typing = _charTypes[i];
          _charTypes[i] = charMap;
          _charTyping = true;
          return;
        }
      }
      else if(PatchWorker.Atlas._nullTexture == _charAtlas._textures[i]) {
        // Scanning stops at the first slot holding the atlas's null texture, so that slot is
        // reused instead of appending past it.
        break;
      }
    }

    // Reaching here means no existing page had room. A page of _bitmapWidth by _bitmapHeight is
    // requested, and a new sort list starts at i with the glyph as its only entry.
    PatchBehaviour._worker.AddAtlas(_charAtlas, _bitmapWidth, _bitmapHeight, colored ? 0 : PatchWorker.TextureFlags.Alpha);
    if(_charSorts.Length < i + 1)
      Array.Resize<CharMap>(ref _charSorts, i + 1);
    _charSorts[i] = SortChar(CharMap.MakePool(), charMap);
    if(_charTypes.Length < i + 1)
      Array.Resize<CharMap>(ref _charTypes, i + 1);
    _charTypes[i] = charMap;
    charMap._typing = null;
    charMap._texture = i;
    _charTyping = true;
  }
  /// <summary>
  /// Calls are compiled away unless DEVELOPMENT_BUILD is defined. Each entry must be further right
  /// or lower than the one before, and the tail must fit inside the bitmap.
  /// </summary>
  [System.Diagnostics.Conditional("DEVELOPMENT_BUILD")]
  void AssertSort(CharMap charSort, int texture)
  {
    CharMap charMap = charSort._next;
    if(charMap == charSort) {
      Debug.LogError("Empty character sort! " + texture);
      return;
    }

    float x = charMap._offset.x;
    float y = charMap._offset.y;
    for(charMap = charMap._next;charMap != charSort;charMap = charMap._next) {
      if(x < charMap._offset.x || y < charMap._offset.y) {
        x = charMap._offset.x;
        y = charMap._offset.y;
      }
      else {
        Debug.LogError("Invalid character sort found! " + texture + ']' + charMap + ",p=" + charMap._previous + ",n=" + charMap._next);
      }
    }
    // The loop exits on the sentinel, so stepping back gives the tail entry.
    charMap = charMap._previous;
    if(charMap._offset.x + charMap._width > _bitmapWidth || charMap._offset.y + charMap._height > _bitmapHeight) {
      Debug.LogError("Exceeding bitmap size! " + charMap._character + '[' + texture + ']');
    }
  }
  /// <summary>
  /// Packs on fixed rows of line height L = _intHeight plus both paddings, with 1px gaps. The fast
  /// path appends right of the tail on its row, else starts a new row L+1 lower at x 1. For
  /// example, with width 512 and a tail at x 490 of width 16, a 10px glyph needs x 507 &lt;= 502,
  /// which fails, so it wraps.
  /// </summary>
  CharMap SortChar(CharMap charSort, CharMap charMap)
  {
    CharMap charLast;

    if((charLast = charSort._previous) != charSort) {
      int x;

      // add at near-right
      x = (int)charLast._offset.x + charLast._width + 1;
      if(x <= _bitmapWidth - charMap._width) {
        charMap._offset.x = x;
        charMap._offset.y = charLast._offset.y;
        return SortDummy(charSort, charMap, _intHeight + _outlinePadding + _boldPadding);
      }

      // add at near-bottom
      x = (int)charLast._offset.y + _intHeight + _outlinePadding + _boldPadding + 1;
      if(x <= _bitmapHeight - _intHeight - _outlinePadding - _boldPadding) {
        charMap._offset.x = 1;
        charMap._offset.y = x;
        return SortDummy(charSort, charMap, _intHeight + _outlinePadding + _boldPadding);
      }
    }
    else {
      charMap._offset.x = 1;
      charMap._offset.y = 1;
      return SortDummy(charSort, charMap, _intHeight + _outlinePadding + _boldPadding);
    }

    // Once the tail reaches the page end, glyphs as tall as a line are refused; shorter ones go
    // through the gap scan below.
    if(charMap._height >= _intHeight + _outlinePadding + _boldPadding)
      return null;

    // sort for fence-up
    {
      int x, y;

      x = 1;
      y = 1;
      for(CharMap charNext = charSort._next;charNext != charSort;charNext = charNext._next) {
        // A glyph with no references is unlinked and marked unplaced but stays in _charMaps, so a
        // later MapChar returns it for re-packing. Stepping back first lets the loop's _next
        // continue from its predecessor.
        if(charNext._count <= 0) {
          CharMap charDrop = charNext;

          charNext = charNext._previous;
          UnsortChar(charDrop);
          continue;
        }

        int cy = (int)charNext._offset.y;

        // skip current line
        if(y > cy)
          continue;

        int cx = (int)charNext._offset.x;

        // find empty slot
        if(y < cy || x + charMap._width <= cx - 1) {
          charMap._offset.x = x;
          charMap._offset.y = y;
          // Inserting before charNext keeps the list in row-then-column order.
          charMap._previous = charNext._previous;
          charMap._next = charNext;
          charNext._previous._next = charMap;
          charNext._previous = charMap;
          return charSort;
        }

        // fit for min x-stroke
        x = cx + charNext._width + 1;

        // go to next line
        if(x + charMap._width > _bitmapWidth) {
          if(_bitmapHeight <= 0)
            break;
          x = 1;
          y += _intHeight + _outlinePadding + _boldPadding + 1;
          // no more sort
          if(y + _intHeight + _outlinePadding + _boldPadding > _bitmapHeight)
            return null;
        }
      }
      charMap._offset.x = x;
      charMap._offset.y = y;
      charMap._previous = charSort._previous;
      charMap._next = charSort;
      charSort._previous._next = charMap;
      charSort._previous = charMap;
      return charSort;
    }
  }
  /// <summary>
  /// A glyph at least a line tall spills into the next row. It gets a dummy placeholder of the same
  /// size one line lower, holding count 1, so the gap scan treats that space as taken. Without room
  /// for the dummy, the glyph is refused only if it crosses the page bottom.
  /// </summary>
  CharMap SortDummy(CharMap charSort, CharMap charMap, int height)
  {
    CharMap charDummy = charMap;

    if(charMap._height >= height) {
      float dummyY;
      if((dummyY = charMap._offset.y + height + 1) <= _bitmapHeight - height) {
        charDummy = CharMap.Pick();
        charDummy._offset.x = charMap._offset.x;
        charDummy._offset.y = dummyY;
        charDummy._width = charMap._width;
        charDummy._height = charMap._height;
        charDummy._count = 1;
        charDummy._previous = charMap;
        charMap._next = charDummy;
        charMap._dummy = charDummy;
      }
      else if(charMap._offset.y + charMap._height > _bitmapHeight) {
        return null;
      }
    }
    // Splices the pair, or the glyph alone when charDummy is the glyph, at the tail; a non-null
    // result means success.
    charMap._previous = charSort._previous;
    charDummy._next = charSort;
    charSort._previous._next = charMap;
    charSort._previous = charDummy;
    return charSort;
  }
  /// <summary>
  /// Each neighbour link is rewired only if it still points at this node, and any dummy is unlinked
  /// and pooled with it.
  /// </summary>
  public void UnsortChar(CharMap sortMap)
  {
    // de-link sort
    if(sortMap._previous._next == sortMap)
      sortMap._previous._next = sortMap._next;
    if(sortMap._next._previous == sortMap)
      sortMap._next._previous = sortMap._previous;
    CharMap sortDummy = sortMap._dummy;
    if(sortDummy != null) {
      sortDummy._previous._next = sortDummy._next;
      sortDummy._next._previous = sortDummy._previous;
      sortDummy.Drop();
      sortMap._dummy = null;
    }
    // de-link typer
    // guard for invalidated character at texture free up
    if(_charTypes.Length > sortMap._texture) {
      if(sortMap == _charTypes[sortMap._texture]) {
        _charTypes[sortMap._texture] = sortMap._typing;
        sortMap._typing = null;
      }
      else if(_charTypes[sortMap._texture] != null) {
        for(CharMap charMap = _charTypes[sortMap._texture];charMap._typing != null;charMap = charMap._typing) {
          if(sortMap == charMap._typing) {
            charMap._typing = sortMap._typing;
            break;
          }
        }
      }
    }

    // Texture -1 marks the map as unplaced, which MapScale and Load both test.
    sortMap._texture = -1;
  }
  /// <summary>
  /// Draws every queued glyph into its page and uploads the pixels, then clears the queues and the
  /// pending flag.
  /// </summary>
  public void FlushTypes()
  {
    for(int textureIndex = 0;textureIndex < _charTypes.Length;++textureIndex) {
      CharMap charMap;

      charMap = _charTypes[textureIndex];
      if(charMap == null)
        continue;

      var addr = _charAtlas.LockPixels(textureIndex);
      var texture = _charAtlas._textures[textureIndex];
      int metrics = 0;
      // Pitch assumes 4 bytes per pixel, and the texture height is passed as the row count.
      int pitch = texture.width << 2;
      var offset = texture.height;
      // A colored font's palette is clear, fill, stroke; fonts with an outline of at least 1px use
      // the outline palette, all others the normal one.
      var colors = colored ? Color.FromColors(UnityEngine.Color.clear, _fillColor, _strokeColor) : _outline >= 1.0f ? _outlineColors : _normalColors;
      do {
        _charBuffer[metrics] = (char)charMap._character;
        charMap.CopyMetric(ref _metricBuffer[metrics]);
        _offsetBuffer[metrics]._range = 1;
        // Glyphs are drawn starting one pixel up and left of their stored offset.
        _offsetBuffer[metrics]._x = (int)charMap._offset.x - 1;
        _offsetBuffer[metrics]._y = (int)charMap._offset.y - 1;
        // The static buffers hold 32 entries, so glyphs go to the native side in batches of 32 and
        // the remainder is drawn after the loop.
        if(++metrics >= 32) {
          PatchFont.LoadGlyphs(_id, PatchFont.ToByte(_charBuffer), metrics);
          PatchFont.DrawGlyphs(_id, _metricBuffer, addr, pitch, offset, _offsetBuffer, colors);
          metrics = 0;
        }
        charMap = charMap._typing;
      } while(charMap != null);

      if(metrics > 0) {
        PatchFont.LoadGlyphs(_id, PatchFont.ToByte(_charBuffer), metrics);
        PatchFont.DrawGlyphs(_id, _metricBuffer, addr, pitch, offset, _offsetBuffer, colors);
        metrics = 0;
      }
      _charAtlas.SetPixels(textureIndex, false);
      _charTypes[textureIndex] = null;
    }
    _charTyping = false;
  }
  /// <summary>
  /// Walks pages from last to first so that removing an empty page only shifts pages already
  /// visited; page 0 is never removed.
  /// </summary>
  public void CollectChars()
  {
    int textureMax = _charSorts.Length;
    for(int textureIndex = textureMax - 1;textureIndex >= 0;--textureIndex) {
      CharMap charSort = _charSorts[textureIndex];
      if(charSort != null) {
        CharMap charMap = charSort._next;
        while(charMap != charSort) {
          if(charMap._count > 0) {
            charMap = charMap._next;
            continue;
          }
          // The successor is read before unlinking and skips the map's own dummy, since UnsortChar
          // pools the dummy too.
          CharMap charNext = charMap._next;
          if(charNext == charMap._dummy)
            charNext = charNext._next;
          UnsortChar(charMap);
          _charMaps.Remove(charMap._character);
          charMap.Drop();
          charMap = charNext;
        }
      }

      // remove empty atlas
      if(textureIndex > 0 && charSort != null && charSort._next == charSort) {
        for(int i = textureIndex;i < _charSorts.Length - 1;++i) {
          _charSorts[i] = _charSorts[i + 1];
          _charTypes[i] = _charTypes[i + 1];
        }
        Array.Resize<CharMap>(ref _charSorts, _charSorts.Length - 1);
        Array.Resize<CharMap>(ref _charTypes, _charTypes.Length - 1);
        PatchBehaviour._worker.RemoveAtlas(_charAtlas, textureIndex);
        foreach(CharMap map in _charMaps.Values) {
          if(map._texture > textureIndex)
            --map._texture;
        }
      }
    }
  }

  [Serializable]
  public class CharMap
  {
    public int _character, _texture;
    public int _width, _height, _leftMargin, _topMargin, _horizontalAdvance, _verticalAdvance;
    public Vector2 _offset;

    [NonSerialized]
    public int _count;
    [NonSerialized]
    public CharMap _typing, _dummy;
    [NonSerialized]
    public CharMap _previous, _next;

    /// <summary>
    /// A sentinel of the free list, shared by all fonts and pages.
    /// </summary>
    static CharMap _pool = MakePool();

    public void CopyMetric(ref PatchFont.Metric metric)
    {
      metric._width = _width;
      metric._height = _height;
      metric._leftMargin = _leftMargin;
      metric._topMargin = _topMargin;
      metric._horizontalAdvance = _horizontalAdvance;
      metric._verticalAdvance = _verticalAdvance;
    }
    /// <summary>
    /// Returns a sentinel whose links point to itself, which is how an empty circular list is
    /// represented throughout.
    /// </summary>
    public static CharMap MakePool()
    {
      CharMap charMap = new CharMap();

      charMap._previous = charMap._next = charMap;

      return charMap;
    }
    /// <summary>
    /// Recycled nodes keep every old field except their links, so callers set each field they rely
    /// on.
    /// </summary>
    public static CharMap Pick()
    {
      if(_pool._next == _pool)
        return new CharMap();

      CharMap charMap;

      charMap = _pool._next;
      _pool._next = charMap._next;
      _pool._next._previous = _pool;
      charMap._previous = null;
      charMap._next = null;

      return charMap;
    }
    /// <summary>
    /// Appends to the pool tail without unlinking from any current list; callers unlink first, as
    /// CollectChars does through UnsortChar.
    /// </summary>
    public void Drop()
    {
      _previous = _pool._previous;
      _next = _pool;
      _pool._previous._next = this;
      _pool._previous = this;
    }
    public override string ToString() { return _character + "(" + _offset.x + ',' + _offset.y + ',' + _width + ',' + _height + ')'; }
  }

  public struct Color
  {
    public byte _r, _g, _b, _a;

    public Color(byte r, byte g, byte b, byte a) { _r = r; _g = g; _b = b; _a = a; }
    /// <summary>
    /// Scales each channel to 0–255 and truncates, so 0.5 becomes 127.
    /// </summary>
    public Color(UnityEngine.Color color)
    {
      _r = (byte)(color.r * 255.0f);
      _g = (byte)(color.g * 255.0f);
      _b = (byte)(color.b * 255.0f);
      _a = (byte)(color.a * 255.0f);
    }

    public static Color[] FromColors(params UnityEngine.Color[] colors)
    {
      Color[] c3; c3 = new Color[colors.Length];
      for(int i = 0;i < colors.Length;++i)
        c3[i] = new Color(colors[i]);
      return c3;
    }
  }

  /// <summary>
  /// LoadFont yields a face id, and Load treats a negative id as failure.
  /// </summary>
  [DllImport("patch")] public static extern int LoadFont(float height, float outline, bool bold, string faceName, string locale);
  [DllImport("patch")] public static extern void UnloadFont(int font);
  [DllImport("patch", CharSet = CharSet.Unicode)] public static extern bool LoadGlyphs(int font, [In]byte[] characters, int count);
  [DllImport("patch")] public static extern void MeasureGlyphs(int font, [In, Out]Metric[] metrics);
  [DllImport("patch")] public static extern void DrawGlyphs(int font, [In]Metric[] metrics, IntPtr buffer, int pitch, int rows, [In]Offset[] offsets, [In]Color[] colors);

  public enum Family
  {
    Single, Master, Slave
  };
  /// <summary>
  /// Marshalled to native code in declaration order, since C# structs default to sequential layout,
  /// so reordering fields changes what the native side reads.
  /// </summary>
  public struct Metric
  {
    public int _width, _height;
    public int _leftMargin, _topMargin;
    public int _horizontalAdvance, _verticalAdvance;
  }
  public struct Offset
  {
    public int _range, _x, _y;
  }

  /// <summary>
  /// Indices into the worker's _strings whose characters Load maps and references.
  /// </summary>
  public List<int> _bakedStrings = new List<int>();
  /// <summary>
  /// Packed entries: texture index in the high bits, signed atlas index in the low 16, where -1
  /// marks a texture loaded from a file.
  /// </summary>
  public List<int> _bakedAtlases = new List<int>();
  public List<CharMap> _bakedMaps = new List<CharMap>();
  public static string TruetypePath = "Fonts";
  public static float HeightCompensation = 1.0f;
  public static PatchFont _null = new PatchFont(14.0f, 0, false, string.Empty);
  /// <summary>
  /// Shared by every instance and sized to the 32-glyph batch in FlushTypes.
  /// </summary>
  static char[] _charBuffer = new char[32];
  static Metric[] _metricBuffer = new Metric[32];
  static Offset[] _offsetBuffer = new Offset[32];
  static Color[] _normalColors = new Color[] { new Color(0, 0, 0, 0), new Color(255, 255, 255, 255), new Color(255, 255, 255, 255) };
  /// <summary>
  /// Three-entry palettes in the same order as the colored palette in FlushTypes.
  /// </summary>
  static Color[] _outlineColors = new Color[] { new Color(0, 0, 0, 0), new Color(255, 0, 0, 0), new Color(255, 255, 255, 255) };

  public float _height;
  public float _outline;
  public bool _bold;
  public string _faceName;
  [NonSerialized]
  public int _intHeight;
  [NonSerialized]
  public int _outlinePadding;
  [NonSerialized]
  public int _boldPadding;
  public Family _family;
  [NonSerialized]
  public PatchFont _master;
  /// <summary>
  /// -1 while the native face is not open; Load, Unload and the constructor rely on this.
  /// </summary>
  [NonSerialized]
  public int _id;
  public Dictionary<int, CharMap> _charMaps;
  [NonSerialized]
  CharMap[] _charSorts;
  [NonSerialized]
  CharMap[] _charTypes;
  [NonSerialized]
  public bool _charTyping;
  [NonSerialized]
  public PatchWorker.Atlas _charAtlas;
  public int _bitmapWidth = 512;
  public int _bitmapHeight = 512;
  public UnityEngine.Color _fillColor = UnityEngine.Color.clear;
  public UnityEngine.Color _strokeColor = UnityEngine.Color.clear;

  public static Color32 _clear32 = new Color32(0, 0, 0, 0);
  public static Color32 _black32 = new Color32(0, 0, 0, 255);
  public static Color32 _white32 = new Color32(255, 255, 255, 255);
  public static Color _clear = new Color(0, 0, 0, 0);
  public static Color _black = new Color(0, 0, 0, 255);
  public static Color _white = new Color(255, 255, 255, 255);
  public static Color _red = new Color(255, 0, 0, 255);

  public PatchFont(float height, float outline, bool bold, string faceName)
  {
    _height = height;
    _outline = outline;
    _bold = bold;
    _faceName = faceName;
    _id = -1;
  }

  /// <summary>
  /// Replaces page 0 of the atlas with a texture sized to the text bounds, inclusive of both edges,
  /// draws the text into it and unlocks it.
  /// </summary>
  public void Print(PatchWorker.Atlas atlas, string text, params UnityEngine.Color[] colors)
  {
    using(PatchGlyphs glyphs = new PatchGlyphs(this, text)) {
      RectOffset bounds;
      var metrics = glyphs.MeasureForDraw(out bounds);
      if(atlas._textures.Length > 0)
      PatchBehaviour._worker.RemoveAtlas(atlas, 0);
      PatchBehaviour._worker.AddAtlas(atlas, bounds.right - bounds.left + 1, bounds.bottom - bounds.top + 1, PatchWorker.TextureFlags.None);
      glyphs.Draw(metrics, atlas.LockPixels(0), 0, 0, atlas._textures[0].width, atlas._textures[0].height, PatchFont.Color.FromColors(colors));
      atlas.UnlockPixels(0);
    }
  }
  /// <summary>
  /// Reads the whole texture, draws, writes it back and applies without updating mipmaps.
  /// </summary>
  public void Draw(string text, Texture2D target, int x, int y, params Color[] colors)
  {
    Color32[] pixels = target.GetPixels32();
    Draw(text, pixels, target.width, target.height, x, y, colors);
    target.SetPixels32(pixels);
    target.Apply(false, false);
  }
  public void Draw(string text, Color32[] pixels, int w, int h, int x, int y, params Color[] colors)
  {
    using(PatchGlyphs glyphs = new PatchGlyphs(this, text)) {
      RectOffset bounds;
      // Pinning keeps the array's address fixed while native code writes into it; the handle is
      // freed right after drawing.
      var pixelsHandle = GCHandle.Alloc(pixels, GCHandleType.Pinned);
      glyphs.Draw(glyphs.MeasureForDraw(out bounds), pixelsHandle.AddrOfPinnedObject(), x, y, w, h, colors);
      pixelsHandle.Free();
    }
  }
  /// <summary>
  /// The first metric sets the start, so metrics must be non-empty. Padding is centred, e.g. extra
  /// 4 with leftMargin 2 and _intHeight 16 starts at left -1, right 1, top -2, bottom 18. Right
  /// then grows by each advance, and by margin plus width for the last glyph.
  /// </summary>
  public RectOffset MeasureBounds(Metric[] metrics)
  {
    RectOffset bounds;

    int extra = _outlinePadding + _boldPadding;
    int x = -metrics[0]._leftMargin + 1;
    int y = -(extra >> 1);
    bounds = new RectOffset(x, x + (extra >> 1), y, y + _intHeight + extra);
    for(int i = 0;i < metrics.Length;++i) {
      bounds.right += i < metrics.Length - 1 ? metrics[i]._horizontalAdvance : metrics[i]._leftMargin + metrics[i]._width;
      // A negative top margin raises the top while keeping the box height, then bottom grows to
      // cover the glyph.
      if(metrics[i]._topMargin < 0) {
        if(bounds.top > metrics[i]._topMargin) {
          bounds.bottom += bounds.top - metrics[i]._topMargin;
          bounds.top = metrics[i]._topMargin;
        }
        if(bounds.bottom < bounds.top - metrics[i]._topMargin + metrics[i]._height)
          bounds.bottom = bounds.top - metrics[i]._topMargin + metrics[i]._height;
      }
      else {
        if(bounds.bottom < metrics[i]._topMargin + metrics[i]._height)
          bounds.bottom = metrics[i]._topMargin + metrics[i]._height;
      }
    }
    return bounds;
  }
}
