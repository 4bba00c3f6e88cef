/*
 * Builds quads for a sprite-like patch and writes their positions, UVs and colors into shared mesh
 * arrays starting at slot _index*4. The patch can be tiled into a grid of cells and clipped to a
 * rectangle. The setter methods (UpdateSize, UpdatePivot, UpdateFill, the atlas Update and the
 * parameterless Update) compare new inputs with stored ones and clear the _unchangedVertices,
 * _unchangedUV and _unchangedColors flags. Each Copy method rewrites its array and sets its flag
 * back to true. CopyVertices must run before CopyUV, because it fills _clipped with the edge
 * fractions CopyUV uses to narrow the texture coordinates of clipped cells. Unused patches sit in
 * a static circular doubly linked list headed by a sentinel; Pick takes from it and Drop returns
 * to it.
 */
using System;
using UnityEngine;

public class Patch
{
	/// <summary>
	/// Shared drawing inputs that a patch reaches through _patched; its _unchangedTransform and
	/// _unchangedColor flags feed the patch's own change flags in Update and UpdateSize.
	/// </summary>
	public class Params
	{
		public Color32[]       _colors           = new Color32[1];
		public Matrix4x4       _transform;
		public bool            _unchangedTransform;
		public bool            _unchangedColor;

		public Params()
		{
		}

		/// <summary>
		/// Copies the color array so the clone's palette can change on its own, and clears both
		/// unchanged flags so patches using the clone rebuild vertices and colors on their first
		/// update.
		/// </summary>
		public Params Clone()
		{
			Params clone       = (Params)MemberwiseClone();
			clone._colors      = (Color32[])_colors.Clone();
            clone._unchangedTransform = false;
            clone._unchangedColor     = false;

            return clone;
		}
	}

	/// <summary>
	/// Clip rectangle plus _unchanged, which records whether the last Disable or Update call left
	/// the clip state as it was.
	/// </summary>
	public class Clip
	{
		/// <summary>
		/// Spans all finite coordinates, so a disabled clip's rect never limits anything.
		/// </summary>
		private static Rect    _infinity = Rect.MinMaxRect(float.MinValue, float.MinValue, float.MaxValue, float.MaxValue);

		public bool            _enable;
		public bool            _unchanged;
		public Rect            _rect = _infinity;

		public Clip()
		{
		}

		public Clip(Rect rect)
		{
			_enable = true;
			_rect   = rect;
		}

		/// <summary>
		/// _unchanged is true only when the clip was already disabled.
		/// </summary>
		public void Disable()
		{
			_unchanged = !_enable;
			_enable    = false;
			_rect      = _infinity;
		}

		/// <summary>
		/// _unchanged is true only when the clip was already enabled with an equal rect, so
		/// enabling it or moving the rect reports a change.
		/// </summary>
		public void Update(Rect rect)
		{
			_unchanged = _enable && _rect == rect;
			_enable    = true;
			_rect      = rect;
		}
	}

	/// <summary>
	/// Each value indexes a row of _flips.
	/// </summary>
	public enum Flip { None, CCW90, CCW180, CCW270, X, Y }

	public static Vector2   D3DUVCompensation = new Vector2(.5f, .5f);
	public static float     PixelGrid = 1f;
	/// <summary>
	/// Indexed by TextAnchor value, from UpperLeft to LowerRight; the Y table uses 1 for the upper
	/// row and 0 for the lower row, so local y grows upward.
	/// </summary>
	public static float[]   PivotXs = new float[] { 0f, .5f, 1f, 0f, .5f, 1f, 0f, .5f, 1f };
	public static float[]   PivotYs = new float[] { 1f, 1f, 1f, .5f, .5f, .5f, 0f, 0f, 0f };
    /// <summary>
    /// For each flip, the vertex offset (0 to 3) that receives each UV corner in the order
    /// bottom-left, bottom-right, top-right, top-left; CCW90 shifts every corner by one vertex,
    /// while X and Y swap corners pairwise.
    /// </summary>
    private static int[][]  _flips = new int[][]
	{
		new int[] { 0, 1, 2, 3 },
		new int[] { 1, 2, 3, 0 },
		new int[] { 2, 3, 0, 1 },
		new int[] { 3, 0, 1, 2 },
		new int[] { 1, 0, 3, 2 },
		new int[] { 3, 2, 1, 0 }
	};
    /// <summary>
    /// Sentinel of the free list; both of its links point to itself while the list is empty.
    /// </summary>
    private static Patch    _pool = MakePool();

	public const int        ClipFill = Int32.MinValue + 1;
	/// <summary>
	/// Indexes into _link; the previous link is written as 0 elsewhere.
	/// </summary>
	public const int        Previous = 0;
	public const int        Next = 1;

	public Params           _patched;
	public float            _width;
	public float            _height;
	public bool             _unchangedVertices;
    public Vector3          _pivot = Vector3.zero;
	public Clip             _clip;
	/// <summary>
	/// Holds four entries per cell, written by CopyVertices in vertex order: the left, start-y,
	/// right and end-y edges as fractions of a full cell, where 0 and 1 mean unclipped. Its length
	/// divided by four is the cell count.
	/// </summary>
	public float[]          _clipped = new float[4];
    public PatchWorker.Atlas _atlas;
	public int              _texture;
	public float            _mapX;
	public float            _mapY;
	public float            _mapW;
	public float            _mapH;
	public bool             _unchangedUV;
	public Flip             _flip;
    public int              _color;
    public bool             _unchangedColors;
	public PatchCache       _cache;

    /// <summary>
    /// Number of cell columns, set by UpdateFill.
    /// </summary>
    private int             _fill = 1;
	public int              _batch;
    public Patch[]          _link = new Patch[2];
    public int              _index;

    /// <summary>
    /// Snaps down to a multiple of PixelGrid. The int cast truncates toward zero, so negative
    /// values are first pushed down by almost one step. With PixelGrid 1, 2.7 gives 2, and -0.5
    /// becomes -1.499 and then -1.
    /// </summary>
    public static float GridFloor(float value)
	{
		value /= PixelGrid;
		if (value < 0f) value -= .999f;
		return (int)value * PixelGrid;
	}

	public static Vector4 GridFloor4(Vector3 value, float w)
	{
		return new Vector4(GridFloor(value.x), GridFloor(value.y), GridFloor(value.z), w);
	}

    /// <summary>
    /// Snaps up: positive values are raised by almost one step before truncation, so with PixelGrid
    /// 1, 2.2 becomes 3 while an exact 2 stays 2.
    /// </summary>
    public static float GridCeil(float value)
	{
		value /= PixelGrid;
		if (value > 0f) value += .999f;
		return (int)value * PixelGrid;
	}

    /// <summary>
    /// Writes four corners per cell, row by row, from slot _index*4. It applies only the x and y
    /// columns and the translation of the transform, with z input taken as 0. It always returns
    /// false.
    /// </summary>
    public bool CopyVertices(Vector3[] vertices)
    {
        var startIndex  = _index << 2;
        var clippedSize = 0;
        var rawX        = 0f;
        var rawY        = 0f;
        float patchedWidth;
        float patchedHeight;
        var pivotX      = _pivot.x;
        var pivotY      = _pivot.y;
        var matrix00    = _patched._transform.m00;
        var matrix01    = _patched._transform.m01;
        var matrix03    = _patched._transform.m03;
        var matrix10    = _patched._transform.m10;
        var matrix11    = _patched._transform.m11;
        var matrix13    = _patched._transform.m13;
        var matrix20    = _patched._transform.m20;
        var matrix21    = _patched._transform.m21;
        var matrix23    = _patched._transform.m23;
        // The clip rect is shifted only by the transform's translation, so the clip tests below
        // compare pivot-relative coordinates before the rest of the matrix is applied.
        var clipX       = _clip._rect.x - matrix03;
        var clipXMax    = _clip._rect.xMax - matrix03;
        var clipY       = _clip._rect.y - matrix13;
        var clipYMax    = _clip._rect.yMax - matrix13;

        // With more than one cell, each cell is the snapped-up atlas map size, so the grid tiles
        // the texture; a single cell spans the whole patch.
        if (_clipped.Length > 4)
        {
            patchedWidth  = GridCeil(_mapW);
            patchedHeight = GridCeil(_mapH);
        }
        else
        {
            patchedWidth  = _width;
            patchedHeight = _height;
        }

        for (;;)
        {
            var xLeftClipped   = false;
            var yTopClipped    = false;
            var xRightClipped  = false;
            var yBottomClipped = false;
            var localX         = rawX - pivotX;
            var localY         = rawY - pivotY;
            var x              = localX;
            var y              = localY;
            var xRight         = rawX + patchedWidth;

            // The last column or row is cut at the patch size, and the cut is recorded as a right
            // or end clip so the UVs shrink to match.
            if (xRight > _width)
            {
                xRight        = _width;
                xRightClipped = true;
            }

            xRight -= pivotX;

            var yBottom = rawY + patchedHeight;

            if (yBottom > _height)
            {
                yBottom        = _height;
                yBottomClipped = true;
            }

            yBottom -= pivotY;

            var skipFace = false;

            if (_clip._enable)
            {
                if (localX < clipX)
                {
                    x            = clipX;
                    xLeftClipped = true;
                }

                if (xRight > clipXMax)
                {
                    xRight        = clipXMax;
                    xRightClipped = true;
                }

                // A cell that lies entirely outside the clip on either axis is skipped.
                skipFace = x >= xRight;

                if (localY < clipY)
                {
                    y           = clipY;
                    yTopClipped = true;
                }
                
                if (yBottom > clipYMax)
                {
                    yBottom        = clipYMax;
                    yBottomClipped = true;
                }

                skipFace |= y >= yBottom;
            }

            if (!skipFace)
            {
                // Fractions are measured against the full cell, not the clamped one: with
                // patchedWidth 32, localX -10 and clipX 0, the left edge gets 10/32 = 0.3125.
                _clipped[clippedSize  ] = xLeftClipped   ? (x      - localX) / patchedWidth  : 0f;
                vertices[startIndex + clippedSize++].Set(matrix00 * x + matrix01 * y + matrix03, matrix10 * x + matrix11 * y + matrix13, matrix20 * x + matrix21 * y + matrix23);
                _clipped[clippedSize  ] = yTopClipped    ? (y      - localY) / patchedHeight : 0f;
                vertices[startIndex + clippedSize++].Set(matrix00 * xRight + matrix01 * y + matrix03, matrix10 * xRight + matrix11 * y + matrix13, matrix20 * xRight + matrix21 * y + matrix23);
                _clipped[clippedSize  ] = xRightClipped  ? (xRight - localX) / patchedWidth  : 1f;
                vertices[startIndex + clippedSize++].Set(matrix00 * xRight + matrix01 * yBottom + matrix03, matrix10 * xRight + matrix11 * yBottom + matrix13, matrix20 * xRight + matrix21 * yBottom + matrix23);
                _clipped[clippedSize  ] = yBottomClipped ? (yBottom - localY) / patchedHeight : 1f;
                vertices[startIndex + clippedSize++].Set(matrix00 * x + matrix01 * yBottom + matrix03, matrix10 * x + matrix11 * yBottom + matrix13, matrix20 * x + matrix21 * yBottom + matrix23);
            }
            else
            {
                // Skipped cells get four zero positions, a degenerate quad that draws nothing;
                // their _clipped entries are left as they were.
                vertices[startIndex + clippedSize++] = Vector3.zero;
                vertices[startIndex + clippedSize++] = Vector3.zero;
                vertices[startIndex + clippedSize++] = Vector3.zero;
                vertices[startIndex + clippedSize++] = Vector3.zero;
            }

            // Moves to the next column until _fill cells fill the row, then to the next row while
            // entries remain. With _fill 2 and 16 entries: after 4 entries 1%2 steps right, after
            // 8 entries 2%2 is 0 so a new row starts, and after 16 the loop ends.
            if ((clippedSize >> 2) % _fill > 0)
            {
                rawX += patchedWidth;
            }
            else if (clippedSize < _clipped.Length)
            {
                rawX = 0f;
                rawY += patchedHeight;
            }
            else
            {
                break;
            }
        }

        _unchangedVertices = true;

        return false;
    }

    /// <summary>
    /// Places the pivot at the anchor's fraction of the size, snapped down to the grid; for
    /// MiddleCenter on a 15 by 10 patch, 7.5 snaps to 7 and 5 stays 5.
    /// </summary>
    public void UpdatePivot(TextAnchor pivot)
    {
        UpdatePivot(GridFloor(_width * PivotXs[(int)pivot]), GridFloor(_height * PivotYs[(int)pivot]));
    }

    public void UpdatePivot(float x, float y)
    {
        // Any pivot change invalidates the vertices; the non-short-circuit & evaluates both
        // comparisons.
        _unchangedVertices &= _pivot.x == x & _pivot.y == y;
        _pivot.x            = x;
        _pivot.y            = y;
        // UVs depend on vertices only through the clip fractions, so they stay valid while no clip
        // is enabled.
        _unchangedUV       &= !_clip._enable || _unchangedVertices;
    }

    public bool flipXY
	{
		get { return FlipXY(_flip); }
	}

	public static bool FlipXY(Flip flip)
	{
		return flip == Flip.CCW90 || flip == Flip.CCW270;
	}

    /// <summary>
    /// Converts the atlas pixel rect to normalized coordinates, counting _mapY from the top of the
    /// texture. It then narrows the rect for each cell by that cell's _clipped fractions and places
    /// the corners according to the flip row.
    /// </summary>
    public bool CopyUV(Vector2[] uv)
    {
        var flip       = _flips[(int)_flip];
        var startIndex = _index << 2;
        int index0;
        int index1;
        int index2;
        int index3;
        var atlasWidth  = _atlas._widths  [_texture];
        var atlasHeight = _atlas._heights [_texture];
        var left        = _mapX           / atlasWidth;
        // Example: a 256-high atlas with _mapY 0 and _mapH 32 gives bottom 224/256 = 0.875 and top
        // 1.
        var bottom      = (atlasHeight - _mapY - _mapH) / atlasHeight;
        var right       = (_mapX + _mapW) / atlasWidth ;
        var top         = (atlasHeight - _mapY       ) / atlasHeight;
        
        for (var i = 0; i < _clipped.Length; i += 4)
        {
            var left_i   = left   + _clipped[i]     * (right - left  );
            var right_i  = left   + _clipped[i + 2] * (right - left  );
            var bottom_i = bottom + _clipped[i + 1] * (top   - bottom);
            var top_i    = bottom + _clipped[i + 3] * (top   - bottom);

            index0 = startIndex + i + flip[0];
            index1 = startIndex + i + flip[1];
            index2 = startIndex + i + flip[2];
            index3 = startIndex + i + flip[3];
            uv[index0].x = left_i;
            uv[index0].y = bottom_i;
            uv[index1].x = right_i;
            uv[index1].y = bottom_i;
            uv[index2].x = right_i;
            uv[index2].y = top_i;
            uv[index3].x = left_i;
            uv[index3].y = top_i;
        }

        _unchangedUV = true;

        return false;
    }

    public bool CopyColors(Color32[] colors)
    {
        // The palette entry is converted through Color, and every vertex of every cell receives
        // the same value.
        Color   color      = _patched._colors[_color];
        int     startIndex = _index << 2;
        int     i          = 0;

        while (i < _clipped.Length)
        {
            colors[startIndex + i++] = color;
            colors[startIndex + i++] = color;
            colors[startIndex + i++] = color;
            colors[startIndex + i++] = color;
        }

        _unchangedColors = true;

        return false;
    }

    /// <summary>
    /// Folds the shared Params change flags into this patch's flags; a transform change also
    /// invalidates UVs when a clip is enabled, since the clip fractions depend on positions.
    /// </summary>
    public void Update()
    {
        _unchangedVertices &= _patched._unchangedTransform;
        _unchangedUV       &= !_clip._enable || _unchangedVertices;
        _unchangedColors   &= _patched._unchangedColor;
    }

    /// <summary>
    /// Sets a grid of x columns by y rows with four _clipped entries per cell, so a 3 by 2 grid
    /// needs 24. A change in column count or cell count invalidates all three outputs, and resizing
    /// keeps the existing fractions.
    /// </summary>
    public void UpdateFill(int x, int y)
    {
        var fill           = x * y << 2;
        var unchanged      = _fill == x && _clipped.Length == fill;
        _unchangedVertices &= unchanged;
        _unchangedUV       &= unchanged;
        _unchangedColors   &= unchanged;
        _fill               = x;
        Array.Resize(ref _clipped, fill);
    }

    public void UpdateSize(float w, float h)
    {
        _unchangedVertices &= _width == w & _height == h & _patched._unchangedTransform;
        _width              = w;
        _height             = h;
        // Reads as (no clip and a single cell) or unchanged vertices, because the cells of a tiled
        // patch are cut at the size and their UVs follow size changes.
        _unchangedUV       &= !_clip._enable & _clipped.Length >> 2 == 1 || _unchangedVertices;
        _unchangedColors   &= _patched._unchangedColor;
    }

    public void Update(PatchWorker.Atlas atlas, int texture, float mapX, float mapY, float mapW, float mapH, Flip flip)
    {
        // The atlas is compared by reference; any differing input invalidates the UVs.
        _unchangedUV &= ReferenceEquals(_atlas, atlas) & _texture == texture & _mapX == mapX & _mapY == mapY & _mapW == mapW & _mapH == mapH & _flip == flip;
        _atlas        = atlas;
        _texture      = texture;
        _mapX         = mapX;
        _mapY         = mapY;
        _mapW         = mapW;
        _mapH         = mapH;
        _flip         = flip;
    }

    /// <summary>
    /// Subtracts this patch's vertices from its cache's counters only while the cache still has the
    /// same batch number, then unlinks the patch from its list. Neighbors are rewired only where
    /// they still point back here, and this patch's own links are left as they are.
    /// </summary>
    public void Uncache()
    {
        if (_cache != null && _cache._batch == _batch)
        {
            if (_cache._count > 0)
            {
                _cache._count--;
                _cache._vertexCount -= _clipped.Length;
            }

            _cache = null;
        }

        if (_link[0] != null && _link[0]._link[Next] == this)
        {
            _link[0]._link[Next] = _link[Next];
        }

        if (_link[Next] != null && _link[Next]._link[0] == this)
        {
            _link[Next]._link[0] = _link[0];
        }
    }
        
    /// <summary>
    /// Creates a sentinel whose links point at itself, which marks an empty circular list.
    /// </summary>
    public static Patch MakePool()
    {
        var patch = new Patch();

        patch._link[0] = patch;
        patch._link[1] = patch;

        return patch;
    }

    /// <summary>
    /// Reuses the first pooled patch, unlinking it from the sentinel and resetting it to one
    /// unflipped cell with all change flags cleared. Fields not reset here, such as size, pivot and
    /// clip, keep their previous values. A new patch is created when the pool is empty.
    /// </summary>
    public static Patch Pick(Params patched)
    {
        Patch patch;

        if (_pool._link[Next] != _pool)
        {
            patch                = _pool._link[Next];
            _pool._link[Next]    = patch._link[Next];
            _pool._link[Next]._link[0] = _pool;
            patch._link[0]       = null;
            patch._link[Next]    = null;
            patch._fill          = 1;
            Array.Resize(ref patch._clipped, 4);
            patch._unchangedVertices   = false;
            patch._texture       = 0;
            patch._flip          = Flip.None;
            patch._unchangedUV         = false;
            patch._color         = 0;
            patch._unchangedColors     = false;
        }
        else
        {
            patch = new Patch();
        }

        patch._patched = patched;
            
        return patch;
    }

    /// <summary>
    /// Detaches from any cache and list, clears references to shared data, and appends this patch
    /// just before the sentinel at the tail of the pool, so Pick reuses patches in the order they
    /// were dropped.
    /// </summary>
    public void Drop()
    {
        Uncache();
        _patched = null;
        _atlas   = null;
        _link[0] = _pool._link[0];
        _link[Next] = _pool;
        _pool._link[0]._link[Next] = this;
        _pool._link[0] = this;
    }
}
