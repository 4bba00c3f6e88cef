/*
 * Lays out a strip of Patch pieces along one axis: a left cap, a stretching middle, an optional
 * second stretch and a right cap, stacked vertically when the flip swaps axes. _cap holds the two
 * cap lengths and _ratio splits the space. Without _fixed, the caps shrink so together they take
 * at most 1 - _ratio of the length, and _secondStretch gets no new size. With _fixed, the space
 * between the caps is shared by both stretches. UpdateSize only resizes, while Update also assigns
 * atlas source rectangles and tiling counts. Both finish with a pivot pass that places the pieces
 * end to end.
 */
using UnityEngine;

public class TriPatch {
    public Vector2 _cap;
    public float _ratio;
    /// <summary>
    /// Each stretch's source strip is _gap shorter, and the second strip begins _gap past the
    /// halfway split.
    /// </summary>
    public float _gap;
    public bool _fixed;
    public Patch _leftCap;
    public Patch _middleStretch;
    public Patch _secondStretch;
    public Patch _rightCap;
    /// <summary>
    /// Four pieces from the same Params, in the order left cap, middle, second stretch, right cap.
    /// </summary>
    public TriPatch(Patch.Params patched) {
        _leftCap = Patch.Pick(patched);
        _middleStretch = Patch.Pick(patched);
        _secondStretch = Patch.Pick(patched);
        _rightCap = Patch.Pick(patched);
    }

    public Patch.Clip clip {
        set {
            _leftCap._clip = value;
            _middleStretch._clip = value;
            _secondStretch._clip = value;
            _rightCap._clip = value;
        }
    }

    public void Drop() {
        _leftCap.Drop();
        _middleStretch.Drop();
        _secondStretch.Drop();
        _rightCap.Drop();
    }

    public void Uncache() {
        _leftCap.Uncache();
        _middleStretch.Uncache();
        _secondStretch.Uncache();
        _rightCap.Uncache();
    }

    public void Update() {
        var unchangedTransform = _leftCap._patched._unchangedTransform;
        var unchangedColor = _leftCap._patched._unchangedColor;
        _leftCap._unchangedVertices &= unchangedTransform;
        _leftCap._unchangedColors &= unchangedColor;
        _middleStretch._unchangedVertices &= unchangedTransform;
        _middleStretch._unchangedColors &= unchangedColor;
        _secondStretch._unchangedVertices &= unchangedTransform;
        _secondStretch._unchangedColors &= unchangedColor;
        _rightCap._unchangedVertices &= unchangedTransform;
        _rightCap._unchangedColors &= unchangedColor;
    }

    public void UpdateSize(float width, float height, TextAnchor pivot) {
        float cap0 = Patch.GridCeil(_cap.x);
        float cap1 = Patch.GridCeil(_cap.y);
        float w = Patch.GridCeil(width);
        float h = Patch.GridCeil(height);
        // The axis comes from _leftCap.flipXY here; in the vertical branch widths and heights swap
        // roles and the left cap is placed at the bottom offset.
        if (!_leftCap.flipXY) {
            float m0;
            float m1;
            if (!_fixed) {
                CalcSize(ref cap0, ref cap1, w, out m0, out m1);
            } else {
                CalcFixedSize(cap0, cap1, w, out m0, out m1);
                // Only in fixed mode does the second stretch get its share m1; otherwise it keeps
                // whatever size it had.
                _secondStretch.UpdateSize(m1, h);
            }
            _leftCap.UpdateSize(cap0, h);
            _middleStretch.UpdateSize(m0, h);
            _rightCap.UpdateSize(cap1, h);
            w = Patch.GridFloor(width * Patch.PivotXs[(int)pivot]);
            // Pieces sit end to end, and each offset subtracts the lengths before it. Example:
            // pivot 50, cap0 20, m0 30, m1 10 give 50, 30, 0 and -10.
            UpdatePivot(w, w - cap0, w - cap0 - m0, w - cap0 - m0 - m1, Patch.GridFloor(height * Patch.PivotYs[(int)pivot]), _leftCap._flip);
        } else {
            float m0;
            float m1;
            if (!_fixed) {
                CalcVerticalSize(ref cap0, ref cap1, h, out m0, out m1);
            } else {
                CalcFixedVerticalSize(cap0, cap1, h, out m0, out m1);
                _secondStretch.UpdateSize(w, m1);
            }
            _leftCap.UpdateSize(w, cap0);
            _middleStretch.UpdateSize(w, m0);
            _rightCap.UpdateSize(w, cap1);
            h = Patch.GridFloor(height * Patch.PivotYs[(int)pivot]);
            UpdateVerticalPivot(Patch.GridFloor(width * Patch.PivotXs[(int)pivot]), h, h - cap0, h - cap0 - m0, h - cap0 - m0 - m1, _leftCap._flip);
        }
        // Keeps the caps' source widths in step with their possibly scaled lengths, and any change
        // clears the matching _unchangedUV flag. The right cap keeps its right source edge and
        // moves its x. Example: mapX 80, mapW 20, cap1 15 give mapX 85 and mapW 15, with the edge
        // still at 100.
        _leftCap._unchangedUV &= (_leftCap._mapW == cap0);
        _leftCap._mapW = cap0;
        float rightMapX = _rightCap._mapX + _rightCap._mapW - cap1;
        _rightCap._unchangedUV &= (_rightCap._mapX == rightMapX && _rightCap._mapW == cap1);
        _rightCap._mapX = rightMapX;
        _rightCap._mapW = cap1;
    }

    /// <summary>
    /// Because 1 - middle / w equals (cap0 + cap1) / w, scale is (1 - _ratio) * w / (cap0 + cap1),
    /// capped at 1. Example: w 100, caps 40 and 40, _ratio 0.5 give middle 20, scale 0.625, caps of
    /// 25 each, and m0 clamped to 0. m1 is always 0 here.
    /// </summary>
    private void CalcSize(ref float cap0, ref float cap1, float w, out float m0, out float m1) {
        float middle = w - cap0 - cap1;
        float scale = Mathf.Min((1f - _ratio) / (1f - middle / w), 1f);
        m0 = Mathf.Max(middle - Patch.GridFloor(_ratio * w), 0f);
        m1 = 0f;
        cap0 *= scale;
        cap1 *= scale;
    }

    /// <summary>
    /// The space between the caps is divided: m1 takes _ratio of it after GridFloor and m0 the
    /// rest. Example: w 100, caps 20 and 20, _ratio 0.25 leave 60, so m1 is GridFloor(15) and m0
    /// the remainder.
    /// </summary>
    private void CalcFixedSize(float cap0, float cap1, float w, out float m0, out float m1) {
        m0 = w - cap0 - cap1;
        m1 = Patch.GridFloor(m0 * _ratio);
        m0 -= m1;
    }

    /// <summary>
    /// CalcSize with height as the length.
    /// </summary>
    private void CalcVerticalSize(ref float cap0, ref float cap1, float h, out float m0, out float m1) {
        float middle = h - cap0 - cap1;
        float scale = Mathf.Min((1f - _ratio) / (1f - middle / h), 1f);
        m0 = Mathf.Max(middle - Patch.GridFloor(_ratio * h), 0f);
        m1 = 0f;
        cap0 *= scale;
        cap1 *= scale;
    }

    /// <summary>
    /// CalcFixedSize with height as the length.
    /// </summary>
    private void CalcFixedVerticalSize(float cap0, float cap1, float h, out float m0, out float m1) {
        m0 = h - cap0 - cap1;
        m1 = Patch.GridFloor(m0 * _ratio);
        m0 -= m1;
    }

    /// <summary>
    /// Same layout as UpdateSize plus source rectangles and tiling, with the axis taken from the
    /// flip argument instead of from _leftCap.
    /// </summary>
    public void Update(float width, float height, TextAnchor pivot, bool tiled, PatchWorker.Atlas atlas, int texture, Rect map, Patch.Flip flip) {
        float cap0 = Patch.GridCeil(_cap.x);
        float cap1 = Patch.GridCeil(_cap.y);
        float w = Patch.GridCeil(width);
        float h = Patch.GridCeil(height);
        float m0;
        float m1;
        float x = map.x;
        float y = map.y;
        float mapW = map.width;
        float mapH = map.height;
        // Source length between the unrounded caps. In fixed mode it is halved: the middle stretch
        // reads the first half and the second stretch the next. Example: mapW 100 and caps 20 and
        // 20 give 60, split 30 and 30.
        float middleW = mapW - _cap.x - _cap.y;
        float secondW = 0f;
        if (!Patch.FlipXY(flip)) {
            if (!_fixed) {
                CalcSize(ref cap0, ref cap1, w, out m0, out m1);
            } else {
                secondW = middleW / 2f;
                middleW -= secondW;
                CalcFixedSize(cap0, cap1, w, out m0, out m1);
                // Tile count against the source strip less _gap, rounded up by adding 0.999 and
                // kept at least 1.
                _secondStretch.UpdateFill((!tiled) ? 1 : Mathf.Max((int)(m1 / (secondW - _gap) + 0.999f), 1), 1);
                _secondStretch.UpdateSize(m1, h);
                _secondStretch.Update(atlas, texture, x + _cap.x + middleW + _gap, y, secondW - _gap, mapH, flip);
            }
            _leftCap.UpdateSize(cap0, h);
            // Caps read cap0 and cap1 of source width, using the possibly scaled lengths; the
            // right cap's strip ends at the map's right edge.
            _leftCap.Update(atlas, texture, x, y, cap0, mapH, flip);
            _middleStretch.UpdateFill((!tiled) ? 1 : Mathf.Max((int)(m0 / (middleW - _gap) + 0.999f), 1), 1);
            _middleStretch.UpdateSize(m0, h);
            _middleStretch.Update(atlas, texture, x + _cap.x, y, middleW - _gap, mapH, flip);
            _rightCap.UpdateSize(cap1, h);
            _rightCap.Update(atlas, texture, x + mapW - cap1, y, cap1, mapH, flip);
            w = Patch.GridFloor(width * Patch.PivotXs[(int)pivot]);
            UpdatePivot(w, w - cap0, w - cap0 - m0, w - cap0 - m0 - m1, Patch.GridFloor(height * Patch.PivotYs[(int)pivot]), flip);
        } else {
            // The vertical layout still reads the same horizontal source rectangles; only screen
            // sizes, fill direction and pivots switch axis.
            if (!_fixed) {
                CalcVerticalSize(ref cap0, ref cap1, h, out m0, out m1);
            } else {
                secondW = middleW / 2f;
                middleW -= secondW;
                CalcFixedVerticalSize(cap0, cap1, h, out m0, out m1);
                _secondStretch.UpdateFill(1, (!tiled) ? 1 : Mathf.Max((int)(m1 / (secondW - _gap) + 0.999f), 1));
                _secondStretch.UpdateSize(w, m1);
                _secondStretch.Update(atlas, texture, x + _cap.x + middleW + _gap, y, secondW - _gap, mapH, flip);
            }
            _leftCap.UpdateSize(w, cap0);
            _leftCap.Update(atlas, texture, x, y, cap0, mapH, flip);
            _middleStretch.UpdateFill(1, (!tiled) ? 1 : Mathf.Max((int)(m0 / (middleW - _gap) + 0.999f), 1));
            _middleStretch.UpdateSize(w, m0);
            _middleStretch.Update(atlas, texture, x + _cap.x, y, middleW - _gap, mapH, flip);
            _rightCap.UpdateSize(w, cap1);
            _rightCap.Update(atlas, texture, x + mapW - cap1, y, cap1, mapH, flip);
            h = Patch.GridFloor(height * Patch.PivotYs[(int)pivot]);
            UpdateVerticalPivot(Patch.GridFloor(width * Patch.PivotXs[(int)pivot]), h, h - cap0, h - cap0 - m0, h - cap0 - m0 - m1, flip);
        }
    }

    private void UpdatePivot(float pivotL, float pivotC0, float pivotC1, float pivotR, float pivotY, Patch.Flip flip) {
        // Merges the vertex flags of the two caps and the middle stretch and writes the result to
        // all four pieces before placing them.
        bool _unchangedVertices = _leftCap._unchangedVertices & _middleStretch._unchangedVertices & _rightCap._unchangedVertices;
        _leftCap._unchangedVertices = _unchangedVertices;
        _middleStretch._unchangedVertices = _unchangedVertices;
        _secondStretch._unchangedVertices = _unchangedVertices;
        _rightCap._unchangedVertices = _unchangedVertices;
        // Flips CCW180 and X swap which cap takes the left and which the right offset; the
        // stretches keep their own offsets.
        if (flip != Patch.Flip.CCW180 && flip != Patch.Flip.X) {
            _leftCap.UpdatePivot(pivotL, pivotY);
            _rightCap.UpdatePivot(pivotR, pivotY);
        } else {
            _leftCap.UpdatePivot(pivotR, pivotY);
            _rightCap.UpdatePivot(pivotL, pivotY);
        }
        _middleStretch.UpdatePivot(pivotC0, pivotY);
        _secondStretch.UpdatePivot(pivotC1, pivotY);
    }

    /// <summary>
    /// Vertical counterpart: the caps go to the bottom and top offsets, swapped only for CCW270,
    /// and the stretches sit at the two middle offsets.
    /// </summary>
    private void UpdateVerticalPivot(float pivotX, float pivotB, float pivotM0, float pivotM1, float pivotT, Patch.Flip flip) {
        bool _unchangedVertices = _leftCap._unchangedVertices & _middleStretch._unchangedVertices & _rightCap._unchangedVertices;
        _leftCap._unchangedVertices = _unchangedVertices;
        _middleStretch._unchangedVertices = _unchangedVertices;
        _secondStretch._unchangedVertices = _unchangedVertices;
        _rightCap._unchangedVertices = _unchangedVertices;
        if (flip != Patch.Flip.CCW270) {
            _leftCap.UpdatePivot(pivotX, pivotB);
            _rightCap.UpdatePivot(pivotX, pivotT);
        } else {
            _leftCap.UpdatePivot(pivotX, pivotT);
            _rightCap.UpdatePivot(pivotX, pivotB);
        }
        _middleStretch.UpdatePivot(pivotX, pivotM0);
        _secondStretch.UpdatePivot(pivotX, pivotM1);
    }
}
