/* Stand-in for the native font library "patch" (PatchFont/PatchGlyphs [DllImport("patch")]), built by Game.csproj as libpatch.so.
 * No typeface: every glyph is a plain box scaled from the font height (narrow for Latin, wide for CJK, none for spaces),
 * measured by MeasureGlyphs and drawn by DrawGlyphs into RGBA rows stored bottom-up (as Unity's textures are). */
#include <stdlib.h>

typedef struct { int width, height, leftMargin, topMargin, horizontalAdvance, verticalAdvance; } Metric;
typedef struct { int range, x, y; } Offset;
typedef struct { unsigned char r, g, b, a; } Color;
typedef struct { int used, height, bold, outline, count; unsigned short *chars; } Font;

static Font *fonts;
static int fontCount;

static Font *find(int id) { return id >= 0 && id < fontCount && fonts[id].used ? &fonts[id] : NULL; }

int LoadFont(float height, float outline, int bold, const char *faceName, const char *locale)
{
	int id = 0;
	while (id < fontCount && fonts[id].used)
		++id;
	if (id == fontCount) {
		fonts = realloc(fonts, sizeof(Font) * ++fontCount);
		fonts[id].chars = NULL;
	}
	fonts[id].used = 1;
	fonts[id].height = (int)(height + 0.999f);
	fonts[id].bold = bold;
	fonts[id].outline = outline >= 1.0f;
	fonts[id].count = 0;
	return fonts[id].height > 0 ? id : (fonts[id].used = 0, -1);
}

void UnloadFont(int id)
{
	Font *font = find(id);
	if (font) {
		free(font->chars);
		font->chars = NULL;
		font->used = 0;
	}
}

/* characters: UTF-16 code units; all are measurable, so true for a loaded font. */
int LoadGlyphs(int id, const unsigned short *characters, int count)
{
	Font *font = find(id);
	if (!font || count < 0)
		return 0;
	font->chars = realloc(font->chars, sizeof(unsigned short) * (count > 0 ? count : 1));
	for (int i = 0; i < count; ++i)
		font->chars[i] = characters[i];
	font->count = count;
	return 1;
}

static Metric measure(const Font *font, unsigned short c)
{
	int h = font->height;
	Metric m = { 0, 0, 0, 0, 0, h };
	if (c == ' ' || c == '\t' || c == '\r' || c == '\n' || c == 0x3000) {
		m.horizontalAdvance = c == 0x3000 ? h : (h / 3 > 0 ? h / 3 : 1);
		return m;
	}
	m.width = c >= 0x1100 ? h - h / 8 : (h / 2 > 0 ? h / 2 : 1);
	if (font->bold)
		m.width += h / 20 + 1;
	m.topMargin = h / 8;
	m.height = h - h / 5 - m.topMargin;
	if (m.height < 1)
		m.height = 1;
	m.leftMargin = h >= 8 ? 1 : 0;
	m.horizontalAdvance = m.width + 2 * m.leftMargin;
	return m;
}

/* Fills metrics for the glyphs of the last LoadGlyphs. */
void MeasureGlyphs(int id, Metric *metrics)
{
	Font *font = find(id);
	if (!font)
		return;
	for (int i = 0; i < font->count; ++i)
		metrics[i] = measure(font, font->chars[i]);
}

static void fill(unsigned char *buffer, int pitch, int rows, int x0, int y0, int w, int h, Color color)
{
	for (int y = y0; y < y0 + h; ++y) {
		if (y < 0 || y >= rows)
			continue;
		for (int x = x0; x < x0 + w; ++x) {
			if (x < 0 || x >= pitch / 4)
				continue;
			unsigned char *p = buffer + (rows - 1 - y) * pitch + x * 4;
			p[0] = color.r; p[1] = color.g; p[2] = color.b; p[3] = color.a;
		}
	}
}

/* Each offset draws its range of the loaded glyphs from (x + 1, y + 1) (y from the top), advancing to the right:
 * colors[0] under the run, each box in colors[1], ringed with colors[2] for an outline font. */
void DrawGlyphs(int id, const Metric *metrics, unsigned char *buffer, int pitch, int rows, const Offset *offsets, const Color *colors)
{
	Font *font = find(id);
	if (!font)
		return;
	for (int g = 0, k = 0; g < font->count; ++k) {
		int pen = offsets[k].x + 1, top = offsets[k].y + 1, end = g + offsets[k].range, advance = 0, span = 0, height = 0;
		for (int i = g; i < end && i < font->count; ++i) {
			span = advance + metrics[i].width;
			advance += metrics[i].horizontalAdvance;
			if (height < metrics[i].height)
				height = metrics[i].height;
		}
		fill(buffer, pitch, rows, pen, top, span, height, colors[0]);
		for (; g < end && g < font->count; ++g) {
			const Metric *m = &metrics[g];
			if (m->width > 0 && m->height > 0) {
				fill(buffer, pitch, rows, pen, top, m->width, m->height, font->outline ? colors[2] : colors[1]);
				if (font->outline)
					fill(buffer, pitch, rows, pen + 1, top + 1, m->width - 2, m->height - 2, colors[1]);
			}
			pen += m->horizontalAdvance;
		}
		if (offsets[k].range <= 0)
			break;
	}
}
