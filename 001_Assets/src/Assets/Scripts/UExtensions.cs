/*
 * String parsing helpers that work like a cursor. Each Next method reads one token starting at
 * index and moves index past it by reference, so calls can be chained over one source string. All
 * of them except NextLine first skip leading whitespace.
 */
using System;

public static class UExtensions {
	public static string Prefix(this string str, string prefix) {
		// Returns the string unchanged if prefix occurs anywhere in it: "abc" with "x" gives
		// "xabc", while "axc" stays as it is.
		return str.Contains(prefix) ? str : prefix + str;
	}

	public static string NextIdentifier(this string source, ref int index) {
		while(index < source.Length && char.IsWhiteSpace(source, index))
			++index;
		int i = index;
		while(index < source.Length) {
			var c = source[index];
			// Reads letters, digits and '_' but no leading digit. "  foo1 bar" from 0 gives "foo1"
			// and leaves index at 6; a leading digit gives an empty string.
			if(!char.IsLetterOrDigit(c) && c != '_' || i == index && char.IsDigit(c)) // first letter couldn't be digit
				break;
			++index;
		}
		return source.Substring(i, index - i);
	}

	public static bool NextDelimeter(this string source, ref int index, char delimeter) {
		while(index < source.Length && char.IsWhiteSpace(source, index))
			++index;
		// Consumes one character even when it does not match.
		return index < source.Length ? source[index++] == delimeter : false;
	}

	public static int NextNumber(this string source, ref int index) {
		while(index < source.Length && char.IsWhiteSpace(source, index))
			++index;
		int value = 0;
		int symbol = 1;
		// A character must remain after the whitespace. "-42x" gives -42 and leaves index on 'x'.
		if(source[index] == '-') {
			symbol = -1;
			++index;
		}
		while(index < source.Length) {
			var c = source[index];
			if(!char.IsDigit(c))
				return value * symbol;
			value = value * 10 + c - 0x30;
			++index;
		}
		return value * symbol;
	}

	public static ulong NextHexNumber(this string source, ref int index) {
		while(index < source.Length && char.IsWhiteSpace(source, index))
			++index;
		ulong value = 0;
		while(index < source.Length) {
			// No 0x prefix is handled: "1aF" gives 431, and "0x1F" stops at 'x' and gives 0.
			ulong c = source[index];
			if(c >= '0' && c <= '9') {
				value = (value << 4) + (c - 0x30);
			}
			else if(c >= 'A' && c <= 'F') {
				value = (value << 4) + (c - 0x41 + 10);
			}
			else if(c >= 'a' && c <= 'f') {
				value = (value << 4) + (c - 0x61 + 10);
			}
			else {
				return value;
			}
			++index;
		}
		return value;
	}

	public static float NextSingle(this string source, ref int index) {
		while(index < source.Length && char.IsWhiteSpace(source, index))
			++index;
		float value = 0;
		float symbol = 1;
		if(source[index] == '-') {
			symbol = -1;
			++index;
		}
		while(index < source.Length) {
			var c = source[index];
			if(c == '.')
				break;
			if(!char.IsDigit(c))
				return value * symbol;
			value = value * 10 + c - 0x30;
			++index;
		}
		float seed = 1;
		// Skips the '.', so "-3.25" gives -3.25 and "-.5" gives -0.5.
		++index;
		while(index < source.Length) {
			var c = source[index];
			if(!char.IsDigit(c))
				return value * symbol;
			seed /= 10;
			value += (c - 0x30) * seed;
			++index;
		}
		return value * symbol;
	}

	public static string NextString(this string source, ref int index) {
		while(index < source.Length && char.IsWhiteSpace(source, index))
			++index;
		if(source[index] != '"') {
			return source.NextIdentifier(ref index);
		}
		string text = string.Empty;
		++index;
		while(index < source.Length) {
			char c = source[index];
			// A doubled quote stands for one quote: "a""b" yields a"b. An unterminated string
			// returns the rest of the source.
			if(c == '"') {
				++index;
				if(source.Length <= index || source[index] != '"') {
					return text;
				}
			}
			text += c;
			++index;
		}
		return text;
	}

	public static string NextLine(this string source, ref int index) {
		string sentence = string.Empty;
		while(index < source.Length) {
			char c = source[index];
			// Accepts \r\n, \n or a lone \r as the line end and leaves it out of the result.
			if(c == '\r') {
				if(source[++index] == '\n') {
					++index;
				}
				return sentence;
			}
			else if(c == '\n') {
				++index;
				return sentence;
			}
			else {
				sentence += c;
			}
			++index;
		}
		return sentence;
	}
}
