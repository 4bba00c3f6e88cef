/*
 * Loads, measures and draws one string of glyphs for one PatchFont through PatchFont's static
 * calls. A static map keeps one registered PatchGlyphs per font. Load skips the work when an equal
 * instance is already registered and otherwise registers itself, while Unload acts only for the
 * registered instance. Measure loads on demand, so call it or MeasureForDraw before Draw.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class PatchGlyphs : IDisposable
{
    private PatchFont _font;
    private string _text;
    private int _id;

    public PatchGlyphs(PatchFont font, string text)
    {
        _font = font;
        _text = text;
        _id = font._id;
    }

    /// <summary>
    /// Replacing an entry here does not unload the previous instance.
    /// </summary>
    private static Dictionary<PatchFont, PatchGlyphs> _locks = new Dictionary<PatchFont, PatchGlyphs>();

    ~PatchGlyphs()
    {
        Unload();
    }

    /// <summary>
    /// Equal when the instances share the same font object and text, or when base equality holds.
    /// Load relies on this to skip reloading identical text.
    /// </summary>
    public override bool Equals(object obj)
    {
        return obj is PatchGlyphs && object.ReferenceEquals(((PatchGlyphs)obj)._font, _font) &&
            ((PatchGlyphs)obj)._text == _text || base.Equals(obj);
    }

    public override int GetHashCode()
    {
        return base.GetHashCode();
    }

    public void Dispose()
    {
        GC.SuppressFinalize(this);
        Unload();
    }

    public void Load()
    {
        PatchGlyphs glyphs;

        if (_locks.TryGetValue(_font, out glyphs) && Equals(glyphs))
        {
            return;
        }

        // A font without an id gets one loaded for the current locale. If that load also fails,
        // nothing is registered.
        if (_id < 0)
        {
            _id = PatchFont.LoadFont(_font._height, _font._outline, _font._bold, _font.loadName, ULocale.currentLocale);
        }

        if (_id < 0)
        {
            return;
        }

        char[] chars = _text.ToCharArray();
        if (!PatchFont.LoadGlyphs(_id, PatchFont.ToByte(chars), chars.Length))
        {
            Debug.LogError("Not all characters in \"" + _text + "\" have loaded");
        }

        _locks[_font] = this;
    }

    public void Unload()
    {
        PatchGlyphs glyphs;

        if (_locks.TryGetValue(_font, out glyphs) && object.ReferenceEquals(this, glyphs))
        {
            _locks.Remove(_font);

            if (_id >= 0)
            {
                // The id is unloaded only when this instance loaded it itself and no worker font
                // uses it.
                if (_font._id != _id && PatchWorker.singleton._fonts.Find(f => { return f._id == _id; }) == null)
                {
                    PatchFont.UnloadFont(_id);
                }

                _id = -1;
            }
        }
    }

    public PatchFont.Metric[] Measure()
    {
        PatchFont.Metric[] metrics = new PatchFont.Metric[_text.Length];
        Load();
        PatchFont.MeasureGlyphs(_id, metrics);

        // For example, padding 3 adds 3 to each glyph's width and height and subtracts 1 from both
        // margins.
        int outline = _font._outlinePadding + _font._boldPadding;

        if (outline > 0)
        {
            int half = outline / 2;

            for (int i = 0; i < metrics.Length; i++)
            {
                metrics[i]._width += outline;
                metrics[i]._height += outline;
                metrics[i]._leftMargin -= half;
                metrics[i]._topMargin -= half;
            }
        }

        return metrics;
    }

    public PatchFont.Metric[] MeasureForDraw(out RectOffset bounds)
    {
        PatchFont.Metric[] metrics = Measure();
        bounds = _font.MeasureBounds(metrics);
        // Every glyph gets the shared bounds top. metrics[0] carries the overall height, so _text
        // must not be empty.
        metrics[0]._height = bounds.bottom - bounds.top - 1;

        for (int i = 0; i < metrics.Length; i++)
        {
            metrics[i]._topMargin = bounds.top;
        }

        return metrics;
    }

    public void Draw(PatchFont.Metric[] metrics, IntPtr buffer, int x, int y, int pitch, int rows, params PatchFont.Color[] colors)
    {
        PatchFont.Offset[] offsets = new PatchFont.Offset[] { new PatchFont.Offset() };
        offsets[0]._range = _text.Length;
        offsets[0]._x = x;
        offsets[0]._y = y;

        // Two colors are expanded to three by repeating the second, so at least two are required.
        if (colors.Length < 3)
        {
            colors = new PatchFont.Color[] { colors[0], colors[1], colors[1] };
        }

        PatchFont.DrawGlyphs(_id, metrics, buffer, pitch << 2, rows, offsets, colors);
    }
}
