/*
 * Converts a tagged markup string into plain text mixed with push and pop marker characters, plus
 * an array of style escapes, a shared color palette and a list of used font ids. Parse scans the
 * input one character at a time with two states: it gathers text until '<', then gathers and
 * lowercases the tag name until '>'. Each recognized opening style tag adds an Escape and an
 * EscPush, so the n-th EscPush in the output pairs with escapes[n]; a closing style tag adds an
 * EscPop while any push is open. ParseColorParam and AddColor turn color arguments into palette
 * entries, and StripTag removes tags for plain display.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

public class PatchForms
{
	public enum Style
	{
		Empty,
		Font,
		Color,
		Align,
		VAlign,
		LetterSpace,
		LineSpace
	}

	public enum Align
	{
		Left,
		Center,
		Right
	}

	public enum VAlign
	{
		Upper,
		Middle,
		Lower
	}

	/// <summary>
	/// One style change: _value holds an Align as int, a font id from FindFont, a letter or line
	/// spacing, or for Color a packed RGBA int that Parse later replaces with a 1-based index into
	/// the colors palette.
	/// </summary>
	public struct Escape
	{
		public Style _style;
        public int _value;

		public Escape(Style style, int value)
		{
			_style = style;
			_value = value;
		}
	}

	/// <summary>
	/// Marker characters that Parse writes into its output.
	/// </summary>
	public const char EscPush = (char)65535;
	public const char EscPop = (char)65534;

	/// <summary>
	/// Each tag has a long name and a one-letter name; tag text is lowercased before it is
	/// compared.
	/// </summary>
	private const string HeightTag = "height";
	private const string HeightTag0 = "h";
	private const string BoldTag = "bold";
	private const string BoldTag0 = "b";
	private const string LeftTag = "flushleft";
	private const string LeftTag0 = "l";
	private const string CenterTag = "center";
	private const string CenterTag0 = "n";
	private const string RightTag = "flushright";
	private const string RightTag0 = "r";
	private const string ColorTag = "color";
	private const string ColorTag0 = "c";
	private const string LetterSpaceTag = "letterspace";
	private const string LetterSpaceTag0 = "s";
	private const string LineSpaceTag = "linespace";
	private const string LineSpaceTag0 = "p";
	private const string ParamTag = "param";

    /// <summary>
    /// Compares element by element using the struct's field equality; returns false when either
    /// array is null, including when both are.
    /// </summary>
    public static bool SameEscapes(Escape[] escapes0, Escape[] escapes1)
	{
		if (escapes0 == null || escapes1 == null)
		{
			return false;
		}

		if (escapes0.Length != escapes1.Length)
		{
			return false;
		}

		for (int i = 0; i < escapes0.Length; i++)
		{
			if (!escapes0[i].Equals(escapes1[i]))
			{
				return false;
			}
		}

		return true;
	}

	/// <summary>
	/// Unpacks color with red in the lowest byte and alpha in the highest, e.g. 0xff0000ff becomes
	/// r=255, g=0, b=0, a=255. It then returns the index of an equal entry or appends a new one, so
	/// repeated colors share a slot.
	/// </summary>
	public static int AddColor(ref Color32[] colors, int color)
	{
		Color32 color32 = new Color32((byte)(color & 0xff), (byte)((color & 0xff00) >> 8),
			(byte)((color & 0xff0000) >> 16), (byte)((color & 0xff000000) >> 24));

		int index = Array.IndexOf(colors, color32);

		if (index < 0)
		{
			index = colors.Length;
			Array.Resize(ref colors, index + 1);
			colors[index] = color32;
		}

		return index;
	}

	/// <summary>
	/// Returns the text with markers; escapes, colors and fonts are filled as side outputs.
	/// </summary>
	public static string Parse(string tagged, PatchFont font, out Escape[] escapes, ref Color32[] colors, List<int> fonts)
	{
		StringBuilder builderOut = new StringBuilder();
		StringBuilder builderParse = new StringBuilder();
		List<Escape> list = new List<Escape>();
		// Holds the names of open tags and, inside a param tag, the argument text gathered so far.
		Stack stack = new Stack();
		string param;
		int state = 0;
		int scope = 0;
		bool closure = false;
		PatchWorker worker = PatchBehaviour._worker;
		// Current font settings; bold and height tags change them, and later font lookups use the
		// changed values.
		float height = font._height;
		float outline = font._outline;
		bool bold = font._bold;
        string faceName = font._faceName;

		for (int i = 0; i < tagged.Length; i++)
		{
			char ch = tagged[i];

			switch (state)
			{
				case 0:
					if (ch == '<')
					{
						// A doubled '<' stands for a literal '<' and starts no tag.
						if (i < tagged.Length - 1 && tagged[i + 1] == '<')
						{
							builderParse.Append(ch);
							i++;
						}
						else
						{
							if (i < tagged.Length - 1 && tagged[i + 1] == '/')
							{
								closure = true;
								i++;
							}
							else
							{
								closure = false;
							}

							// Inside a param tag the gathered text is the argument, so it is
							// pushed for the closing param tag instead of being written out.
							if (stack.Count > 0 && (string)stack.Peek() == ParamTag)
							{
								stack.Push(builderParse.ToString());
								builderParse.Remove(0, builderParse.Length);
							}
							else if (builderParse.Length > 0)
							{
								builderOut.Append(builderParse.ToString());
								builderParse.Remove(0, builderParse.Length);
							}

							state = 1;
						}
					}
					else if (ch < (char)0xfffe)
					{
						// Input characters equal to EscPush or EscPop are dropped, so markers in
						// the output come only from tags.
						builderParse.Append(ch);
					}
					break;

				case 1:
					if (ch == '>')
					{
						string stag = builderParse.ToString();

						if (!closure)
						{
							switch (stag)
							{
								case BoldTag:
								case BoldTag0:
									list.Add(new Escape(Style.Font, worker.FindFont(height, outline, bold = true, faceName)));
									builderOut.Append(EscPush);
									scope++;
									break;

								case LeftTag:
								case LeftTag0:
									list.Add(new Escape(Style.Align, (int)Align.Left));
									builderOut.Append(EscPush);
									scope++;
									break;

								case CenterTag:
								case CenterTag0:
									list.Add(new Escape(Style.Align, (int)Align.Center));
									builderOut.Append(EscPush);
									scope++;
									break;

								case RightTag:
								case RightTag0:
									list.Add(new Escape(Style.Align, (int)Align.Right));
									builderOut.Append(EscPush);
									scope++;
									break;

								// These tags take their argument from a following
								// <param>value</param>, and nothing is emitted until the param
								// closes.
								case HeightTag:
								case HeightTag0:
								case ColorTag:
								case ColorTag0:
								case LetterSpaceTag:
								case LetterSpaceTag0:
								case LineSpaceTag:
								case LineSpaceTag0:
								case ParamTag:
									// wait to parse params
									break;

								default:
									// Key=value form such as color=red or h=20; the key is matched
									// by prefix, so any key starting with a tag's short letter
									// counts.
									string[] pair = stag.Split('=');
									bool h = pair[0].StartsWith(HeightTag) || pair[0].StartsWith(HeightTag0);
									bool c = !h && (pair[0].StartsWith(ColorTag) || pair[0].StartsWith(ColorTag0));
									bool s = !c && (pair[0].StartsWith(LetterSpaceTag) || pair[0].StartsWith(LetterSpaceTag0));
									bool p = !s && (pair[0].StartsWith(LineSpaceTag) || pair[0].StartsWith(LineSpaceTag0));

									if (pair.Length > 1 && (h || c || s || p))
									{
										if (h)
										{
											// The parsed height stays current for later font
											// lookups until a closing height tag.
											list.Add(new Escape(Style.Font, worker.FindFont(height = int.Parse(pair[1].Trim()), outline, bold, faceName)));
											builderOut.Append(EscPush);
											scope++;
										}
										else if (c)
										{
											list.Add(new Escape(Style.Color, ParseColorParam(pair[1].Trim())));
											builderOut.Append(EscPush);
											scope++;
										}
										else if (s)
										{
											list.Add(new Escape(Style.LetterSpace, int.Parse(pair[1].Trim())));
											builderOut.Append(EscPush);
											scope++;
										}
										else if (p)
										{
											list.Add(new Escape(Style.LineSpace, int.Parse(pair[1].Trim())));
											builderOut.Append(EscPush);
											scope++;
										}
									}
									break;
							}

							// Every opening tag is pushed, recognized or not, so each closing tag
							// pops one entry.
							stack.Push(stag);
						}
						else
						{
							switch (stag)
							{
								case BoldTag:
								case BoldTag0:
									// Closing bold or height restores the font's base value, not
									// the value of an enclosing tag, and then falls through to the
									// shared pop.
									bold = font._bold;
									goto case LeftTag;
								case HeightTag:
								case HeightTag0:
									height = font._height;
									goto case LeftTag;
								case LeftTag:
								case LeftTag0:
								case CenterTag:
								case CenterTag0:
								case RightTag:
								case RightTag0:
								case ColorTag:
								case ColorTag0:
								case LetterSpaceTag:
								case LetterSpaceTag0:
								case LineSpaceTag:
								case LineSpaceTag0:
									// An EscPop is written only while pushes are open, so stray
									// closing tags add no marker; the stack pop does not check
									// that the names match.
									if (scope > 0)
									{
										builderOut.Append(EscPop);
										scope--;
									}
									if (stack.Count > 0)
									{
										stack.Pop();
									}
									break;

								case ParamTag:
									// For <color><param>red</param> the stack here holds color,
									// param, red: red is popped as the argument and param is
									// popped, while color stays in place for its own closing tag
									// and selects the style.
									param = (string)stack.Pop();
									stack.Pop();

									string stag1 = (string)stack.Peek();

									bool h = stag1 == HeightTag || stag1 == HeightTag0;
									bool c = !h && (stag1 == ColorTag || stag1 == ColorTag0);
									bool s = !c && (stag1 == LetterSpaceTag || stag1 == LetterSpaceTag0);
									bool p = !s && (stag1 == LineSpaceTag || stag1 == LineSpaceTag0);

									if (h || c || s || p)
									{
										if (h)
										{
											list.Add(new Escape(Style.Font, worker.FindFont(height = int.Parse(param), outline, bold, faceName)));
											builderOut.Append(EscPush);
											scope++;
										}
										else if (c)
										{
											// Param text was gathered as plain text and keeps its
											// case, so builtin color names match here only when
											// written in lowercase.
											list.Add(new Escape(Style.Color, ParseColorParam(param)));
											builderOut.Append(EscPush);
											scope++;
										}
										else if (s)
										{
											list.Add(new Escape(Style.LetterSpace, int.Parse(param)));
											builderOut.Append(EscPush);
											scope++;
										}
										else if (p)
										{
											list.Add(new Escape(Style.LineSpace, int.Parse(param)));
											builderOut.Append(EscPush);
											scope++;
										}
									}
									param = null;
									break;

								default:
									if (stack.Count > 0)
									{
										stack.Pop();
									}
									break;
							}
						}

						builderParse.Remove(0, builderParse.Length);
						state = 0;
					}
					else
					{
						// Only A to Z are lowercased, so tag names and key=value arguments match
						// without regard to case.
						builderParse.Append(ch >= 'A' && ch <= 'Z' ? (char)((int)ch + (int)('a' - 'A')) : ch);
					}
					break;
			}
		}

		escapes = list.ToArray();
		// The palette is rebuilt from this call's escapes alone; fonts is appended to without
		// being cleared, and ids already present are skipped.
		Array.Resize(ref colors, 0);

		for (int i = 0; i < escapes.Length; i++)
		{
			switch (escapes[i]._style)
			{
				case Style.Color:
					// For example, escapes for red, blue, red get values 1, 2, 1 with a two-entry
					// palette.
					escapes[i]._value = AddColor(ref colors, escapes[i]._value) + 1;
					break;

				case Style.Font:
					if (fonts.IndexOf(escapes[i]._value) < 0)
					{
						fonts.Add(escapes[i]._value);
					}
					break;
			}
		}

		// Leftover text is flushed; if the input ends inside an unclosed tag, the lowercased tag
		// text is emitted as plain text.
		if (builderParse.Length > 0)
		{
			builderOut.Append(builderParse.ToString());
		}

		return builderOut.ToString();
	}

	private static int ParseColorParam(string param)
	{
		string[] channels = param.Split(new char[] { ',' });

		// Comma form, scaled by 255 and truncated: 1,0.5 becomes 1,0.5,1,1, giving r=255, g=127,
		// b=255, a=255.
		if (channels.Length > 1)
		{
			// floats from 0 to 1; a channel left out is full, as in hex
			channels = (param + ",1,1").Split(new char[] { ',' });
			return (int)(float.Parse(channels[0].Trim(), System.Globalization.CultureInfo.InvariantCulture) * 0xff) |
				(int)(float.Parse(channels[1].Trim(), System.Globalization.CultureInfo.InvariantCulture) * 0xff) << 8 |
				(int)(float.Parse(channels[2].Trim(), System.Globalization.CultureInfo.InvariantCulture) * 0xff) << 16 |
				(int)(float.Parse(channels[3].Trim(), System.Globalization.CultureInfo.InvariantCulture) * 0xff) << 24;
		}

		// builtin colors
		switch (param)
		{
			// Packed as in AddColor with red in the low byte, so red is 0xff0000ff.
			case "black": return unchecked((int)(0xff000000));
			case "white": return unchecked((int)(0xffffffff));
			case "red": return unchecked((int)(0xff0000ff));
			case "green": return unchecked((int)(0xff00ff00));
			case "blue": return unchecked((int)(0xffff0000));
			case "yellow": return unchecked((int)(0xff00ffff));
			case "cyan": return unchecked((int)(0xffffff00));
			case "magenta": return unchecked((int)(0xffff00ff));
		}

		// Hex form RRGGBBAA is read pair by pair. A pair missing from a short string stays 255,
		// and a pair that fails to parse becomes 0 because TryParse sets its output to 0 on
		// failure. Example: ff8000 gives r=255, g=128, b=0, a=255.
		int color = 0;

		int value = 255;
		if (param.Length >= 2)
		{
			int.TryParse(param.Substring(0, 2), System.Globalization.NumberStyles.HexNumber, null, out value);
		}

		color |= value;

		value = 255;
		if (param.Length >= 4)
		{
			int.TryParse(param.Substring(2, 2), System.Globalization.NumberStyles.HexNumber, null, out value);
		}

		color |= value << 8;

		value = 255;
		if (param.Length >= 6)
		{
			int.TryParse(param.Substring(4, 2), System.Globalization.NumberStyles.HexNumber, null, out value);
		}

		color |= value << 16;

		value = 255;
		if (param.Length >= 8)
		{
			int.TryParse(param.Substring(6, 2), System.Globalization.NumberStyles.HexNumber, null, out value);
		}

		color |= value << 24;

		return color;
	}

	/// <summary>
	/// Removes every &lt;...&gt; span, then deletes lines left empty or holding only whitespace,
	/// together with their newline.
	/// </summary>
	public static string StripTag(string tag)
	{
		string stag = System.Text.RegularExpressions.Regex.Replace(tag, @"<[^>]*>", string.Empty);
		stag = System.Text.RegularExpressions.Regex.Replace(stag, @"^\s*$\n", string.Empty, System.Text.RegularExpressions.RegexOptions.Multiline);
		return stag;
	}
}
