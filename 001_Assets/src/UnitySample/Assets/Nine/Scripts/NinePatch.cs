/*
 * Lays out a rectangle as a 3x3 grid of Patch objects: four corners sized by the edges, four
 * borders that stretch along one axis, and a center that stretches along both. Sizes come from
 * _edge and the requested width and height. Update also gives each piece its source rectangle
 * inside an atlas map and, when tiled, a repeat count. Both layout methods end in UpdatePivot,
 * which offsets every piece from the pivot. When _bordersOnly is set, the center is skipped in
 * sizing, flag merging and pivoting, though it still receives clip, Drop and Uncache.
 */
using UnityEngine;

public class NinePatch {
    public bool _bordersOnly;
    /// <summary>
    /// Border thicknesses: x left, y top, z right, w bottom. Layout rounds them with
    /// Patch.GridCeil, while source rectangles in Update use them unrounded.
    /// </summary>
    public Vector4 _edge = Vector4.zero;
    public Patch _leftTopCorner;
    public Patch _topBorder;
    public Patch _rightTopCorner;
    public Patch _leftBorder;
    public Patch _centerStretch;
    public Patch _rightBorder;
    public Patch _leftBottomCorner;
    public Patch _bottomBorder;
    public Patch _rightBottomCorner;
    /// <summary>
    /// All nine pieces are taken from the same Params through Patch.Pick, in row order from
    /// top-left to bottom-right.
    /// </summary>
    public NinePatch(Patch.Params patched) {
        _leftTopCorner = Patch.Pick(patched);
        _topBorder = Patch.Pick(patched);
        _rightTopCorner = Patch.Pick(patched);
        _leftBorder = Patch.Pick(patched);
        _centerStretch = Patch.Pick(patched);
        _rightBorder = Patch.Pick(patched);
        _leftBottomCorner = Patch.Pick(patched);
        _bottomBorder = Patch.Pick(patched);
        _rightBottomCorner = Patch.Pick(patched);
    }

    /// <summary>
    /// Write-only; assigns one shared clip object to every piece.
    /// </summary>
    public Patch.Clip clip {
        set {
            _leftTopCorner._clip = value;
            _topBorder._clip = value;
            _rightTopCorner._clip = value;
            _leftBorder._clip = value;
            _centerStretch._clip = value;
            _rightBorder._clip = value;
            _leftBottomCorner._clip = value;
            _bottomBorder._clip = value;
            _rightBottomCorner._clip = value;
        }
    }

    public void Drop() {
        _leftTopCorner.Drop();
        _topBorder.Drop();
        _rightTopCorner.Drop();
        _leftBorder.Drop();
        _centerStretch.Drop();
        _rightBorder.Drop();
        _leftBottomCorner.Drop();
        _bottomBorder.Drop();
        _rightBottomCorner.Drop();
    }

    public void Uncache() {
        _leftTopCorner.Uncache();
        _topBorder.Uncache();
        _rightTopCorner.Uncache();
        _leftBorder.Uncache();
        _centerStretch.Uncache();
        _rightBorder.Uncache();
        _leftBottomCorner.Uncache();
        _bottomBorder.Uncache();
        _rightBottomCorner.Uncache();
    }

    /// <summary>
    /// Folds the shared transform and color flags, read through _leftTopCorner._patched, into each
    /// piece's own flags. The &amp;= can only clear a flag, so a piece already marked changed stays
    /// so until its flag is assigned again.
    /// </summary>
    public void Update() {
        var unchangedTransform = _leftTopCorner._patched._unchangedTransform;
        var unchangedColor = _leftTopCorner._patched._unchangedColor;
        _leftTopCorner._unchangedVertices &= unchangedTransform;
        _leftTopCorner._unchangedColors &= unchangedColor;
        _topBorder._unchangedVertices &= unchangedTransform;
        _topBorder._unchangedColors &= unchangedColor;
        _rightTopCorner._unchangedVertices &= unchangedTransform;
        _rightTopCorner._unchangedColors &= unchangedColor;
        _leftBorder._unchangedVertices &= unchangedTransform;
        _leftBorder._unchangedColors &= unchangedColor;
        if (!_bordersOnly) {
            _centerStretch._unchangedVertices &= unchangedTransform;
            _centerStretch._unchangedColors &= unchangedColor;
        }
        _rightBorder._unchangedVertices &= unchangedTransform;
        _rightBorder._unchangedColors &= unchangedColor;
        _leftBottomCorner._unchangedVertices &= unchangedTransform;
        _leftBottomCorner._unchangedColors &= unchangedColor;
        _bottomBorder._unchangedVertices &= unchangedTransform;
        _bottomBorder._unchangedColors &= unchangedColor;
        _rightBottomCorner._unchangedVertices &= unchangedTransform;
        _rightBottomCorner._unchangedColors &= unchangedColor;
    }

    /// <summary>
    /// Recomputes only sizes and pivot offsets and leaves source rectangles as they are; Update
    /// does the same layout and also sets sources and tiling.
    /// </summary>
    public void UpdateSize(float width, float height, TextAnchor pivot) {
        float left = Patch.GridCeil(_edge.x);
        float top = Patch.GridCeil(_edge.y);
        float right = Patch.GridCeil(_edge.z);
        float bottom = Patch.GridCeil(_edge.w);
        float w = Patch.GridCeil(width);
        float h = Patch.GridCeil(height);
        // The middle band gets whatever the corners leave. Example: w 100 with left and right 12
        // gives middleW 76. Nothing clamps it, so edges wider than the size give a negative value.
        float middleW = w - left - right;
        float middleH = h - top - bottom;
        // Pivot point inside the unrounded size, using the per-anchor fractions in Patch.PivotXs
        // and PivotYs indexed by the TextAnchor value.
        float pivotX = Patch.GridFloor(width * Patch.PivotXs[(int)pivot]);
        float pivotY = Patch.GridFloor(height * Patch.PivotYs[(int)pivot]);
        _leftTopCorner.UpdateSize(left, top);
        _topBorder.UpdateSize(middleW, top);
        _rightTopCorner.UpdateSize(right, top);
        _leftBorder.UpdateSize(left, middleH);
        if (!_bordersOnly) {
            _centerStretch.UpdateSize(middleW, middleH);
        }
        _rightBorder.UpdateSize(right, middleH);
        _leftBottomCorner.UpdateSize(left, bottom);
        _bottomBorder.UpdateSize(middleW, bottom);
        _rightBottomCorner.UpdateSize(right, bottom);
        // Offsets per column and row. Example: w 100, left and right 10, pivotX 50 give columns
        // 50, 40 and -40; h 50, top and bottom 5, middleH 40, pivotY 25 give rows -20 (top), 20
        // (middle) and 25 (bottom).
        UpdatePivot(pivotX, pivotX - left, right - w + pivotX, top - h + pivotY, middleH + top - h + pivotY, pivotY);
    }

    public void Update(float width, float height, TextAnchor pivot, bool tiled, PatchWorker.Atlas atlas, int texture, Rect map, Patch.Flip flip) {
        float left = Patch.GridCeil(_edge.x);
        float top = Patch.GridCeil(_edge.y);
        float right = Patch.GridCeil(_edge.z);
        float bottom = Patch.GridCeil(_edge.w);
        float w = Patch.GridCeil(width);
        float h = Patch.GridCeil(height);
        float middleW = w - left - right;
        float middleH = h - top - bottom;
        // Source rectangle in the atlas; the top row is read at map.y and the bottom row at y +
        // mapH - _edge.w.
        float x = map.x;
        float y = map.y;
        float mapW = map.width;
        float mapH = map.height;
        float pivotX = Patch.GridFloor(width * Patch.PivotXs[(int)pivot]);
        float pivotY = Patch.GridFloor(height * Patch.PivotYs[(int)pivot]);
        _leftTopCorner.UpdateSize(left, top);
        // Corners read their unrounded _edge extent from the source, while on screen they use the
        // rounded size.
        _leftTopCorner.Update(atlas, texture, x, y, _edge.x, _edge.y, flip);
        // Tiled borders repeat their source strip about ceil(middleW / strip) times and at least
        // once; adding 0.999 rounds up except for a ratio within 0.001 above a whole number.
        // Example: middleW 100 over a 30-wide strip gives 3.33 + 0.999, so 4 tiles, while exactly
        // 90 gives 3.
        _topBorder.UpdateFill((!tiled) ? 1 : Mathf.Max((int)(middleW / (mapW - _edge.x - _edge.z) + 0.999f), 1), 1);
        _topBorder.UpdateSize(middleW, top);
        // The top strip lies between the two top corners in the source: it starts _edge.x in and
        // is mapW - _edge.x - _edge.z wide. Example: a 64-wide map with 16 on each side reads 32
        // units from x + 16.
        _topBorder.Update(atlas, texture, x + _edge.x, y, mapW - _edge.x - _edge.z, _edge.y, flip);
        _rightTopCorner.UpdateSize(right, top);
        _rightTopCorner.Update(atlas, texture, x + mapW - _edge.z, y, _edge.z, _edge.y, flip);
        // Side borders tile only vertically, counting against the source height left between the
        // top and bottom edges.
        _leftBorder.UpdateFill(1, (!tiled) ? 1 : Mathf.Max((int)(middleH / (mapH - _edge.y - _edge.w) + 0.999f), 1));
        _leftBorder.UpdateSize(left, middleH);
        _leftBorder.Update(atlas, texture, x, y + _edge.y, _edge.x, mapH - _edge.y - _edge.w, flip);
        if (!_bordersOnly) {
            if (!tiled) {
                _centerStretch.UpdateFill(1, 1);
            } else {
                // The center tiles in both directions, using the same counts as the top and side
                // borders.
                _centerStretch.UpdateFill(Mathf.Max((int)(middleW / (mapW - _edge.x - _edge.z) + 0.999f), 1), Mathf.Max((int)(middleH / (mapH - _edge.y - _edge.w) + 0.999f), 1));
            }
            _centerStretch.UpdateSize(middleW, middleH);
            _centerStretch.Update(atlas, texture, x + _edge.x, y + _edge.y, mapW - _edge.x - _edge.z, mapH - _edge.y - _edge.w, flip);
        }
        _rightBorder.UpdateFill(1, (!tiled) ? 1 : Mathf.Max((int)(middleH / (mapH - _edge.y - _edge.w) + 0.999f), 1));
        _rightBorder.UpdateSize(right, middleH);
        _rightBorder.Update(atlas, texture, x + mapW - _edge.z, y + _edge.y, _edge.z, mapH - _edge.y - _edge.w, flip);
        _leftBottomCorner.UpdateSize(left, bottom);
        _leftBottomCorner.Update(atlas, texture, x, y + mapH - _edge.w, _edge.x, _edge.w, flip);
        _bottomBorder.UpdateFill((!tiled) ? 1 : Mathf.Max((int)(middleW / (mapW - _edge.x - _edge.z) + 0.999f), 1), 1);
        _bottomBorder.UpdateSize(middleW, bottom);
        _bottomBorder.Update(atlas, texture, x + _edge.x, y + mapH - _edge.w, mapW - _edge.x - _edge.z, _edge.w, flip);
        _rightBottomCorner.UpdateSize(right, bottom);
        _rightBottomCorner.Update(atlas, texture, x + mapW - _edge.z, y + mapH - _edge.w, _edge.z, _edge.w, flip);
        // Same pivot offsets as UpdateSize, computed from the rounded sizes above.
        UpdatePivot(pivotX, pivotX - left, right - w + pivotX, top - h + pivotY, middleH + top - h + pivotY, pivotY);
    }

    public void UpdatePivot(float pivotL, float pivotC, float pivotR, float pivotT, float pivotM, float pivotB) {
        // Merges every piece's vertex flag into one value and writes it back, so a change in any
        // piece marks all of them as changed before their pivots are applied.
        bool _unchangedVertices = _leftTopCorner._unchangedVertices & _topBorder._unchangedVertices & _rightTopCorner._unchangedVertices & _leftBorder._unchangedVertices & _centerStretch._unchangedVertices & _rightBorder._unchangedVertices & _leftBottomCorner._unchangedVertices & _bottomBorder._unchangedVertices & _rightBottomCorner._unchangedVertices;
        _leftTopCorner._unchangedVertices = _unchangedVertices;
        // Each piece gets its column offset (L, C or R) and its row offset (T, M or B).
        _leftTopCorner.UpdatePivot(pivotL, pivotT);
        _topBorder._unchangedVertices = _unchangedVertices;
        _topBorder.UpdatePivot(pivotC, pivotT);
        _rightTopCorner._unchangedVertices = _unchangedVertices;
        _rightTopCorner.UpdatePivot(pivotR, pivotT);
        _leftBorder._unchangedVertices = _unchangedVertices;
        _leftBorder.UpdatePivot(pivotL, pivotM);
        if (!_bordersOnly) {
            _centerStretch._unchangedVertices = _unchangedVertices;
            _centerStretch.UpdatePivot(pivotC, pivotM);
        }
        _rightBorder._unchangedVertices = _unchangedVertices;
        _rightBorder.UpdatePivot(pivotR, pivotM);
        _leftBottomCorner._unchangedVertices = _unchangedVertices;
        _leftBottomCorner.UpdatePivot(pivotL, pivotB);
        _bottomBorder._unchangedVertices = _unchangedVertices;
        _bottomBorder.UpdatePivot(pivotC, pivotB);
        _rightBottomCorner._unchangedVertices = _unchangedVertices;
        _rightBottomCorner.UpdatePivot(pivotR, pivotB);
    }
}
