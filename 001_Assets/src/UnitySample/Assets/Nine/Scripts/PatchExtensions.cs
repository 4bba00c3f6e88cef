/*
 * Rect helpers for overlap and containment tests and for clipping one rectangle to another.
 */
using UnityEngine;

public static class PatchExtensions {
    public static bool Intersects(this Rect rect, Rect rect1) {
        // Strict comparisons: rectangles that only share an edge do not intersect.
        return rect.xMax > rect1.x && rect.x < rect1.xMax && rect.yMax > rect1.y && rect.y < rect1.yMax;
    }

    /// <summary>
    /// True when this rect lies wholly inside rect1; edges may touch.
    /// </summary>
    public static bool Contains(this Rect rect, Rect rect1) {
        return rect.x >= rect1.x && rect.y >= rect1.y && rect.xMax <= rect1.xMax && rect.yMax <= rect1.yMax;
    }

    public static Rect Intersection(this Rect rect, Rect rect1) {
        float x = rect.x;
        float y = rect.y;
        float xMax = rect.xMax;
        float yMax = rect.yMax;
        if (x < rect1.x) {
            x = rect1.x;
        }
        if (y < rect1.y) {
            y = rect1.y;
        }
        if (xMax > rect1.xMax) {
            xMax = rect1.xMax;
        }
        if (yMax > rect1.yMax) {
            yMax = rect1.yMax;
        }
        // Disjoint inputs collapse to a zero-size rect at the clamped corner instead of a negative
        // one.
        if (xMax < x) {
            xMax = x;
        }
        if (yMax < y) {
            yMax = y;
        }
        return Rect.MinMaxRect(x, y, xMax, yMax);
    }
}
