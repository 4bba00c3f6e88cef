/*
 * Stores atlases, fonts and strings for a default language plus per-locale overrides. Simplified
 * Chinese, written into each method, uses _atlases and _strings directly. Any other locale is
 * stored in a pair of parallel lists: values in one, and in the other, keys packed as index << 16
 * | locale. Each add or remove changes both lists of a pair together, keeping their positions
 * aligned.
 */
using UnityEngine;
using System.Collections.Generic;

public class PatchResources : MonoBehaviour
{
	public List<PatchWorker.Atlas> _atlases;
	public SystemLanguage _atlaseDefaultLanguage = SystemLanguage.ChineseSimplified;
	public List<PatchWorker.Atlas> _localizedAtlases;
	/// <summary>
	/// Each key holds an atlas index in its upper 16 bits and a SystemLanguage value in its lower
	/// 16. For example, index 3 with enum value 10 gives 0x3000A. Entry i describes
	/// _localizedAtlases[i].
	/// </summary>
	public List<int> _atlasLocales;			// <atlas index, language>
	public List<PatchFont> _fonts;
	public List<string> _stringKeys = new List<string>();
	public List<string> _strings;			// default
	public List<string> _localizedStrings;
	public List<int> _stringLocales;		// <string index, language>

	/// <summary>
	/// Linear search for the packed key; returns -1 when the key is absent.
	/// </summary>
	public int IndexOfLocalizedAtlas(int index, SystemLanguage locale)
	{
		for (int i = 0; i < _localizedAtlases.Count; i++)
		{
			int biased = _atlasLocales[i];
			if (biased >> 16 == index && (biased & 0xffff) == (int)locale)
			{
				return i;
			}
		}

		return -1;
	}

	public PatchWorker.Atlas LocalizedAtlas(int index, SystemLanguage locale)
	{
		if (locale == SystemLanguage.ChineseSimplified)
		{
			return index < _atlases.Count ? _atlases[index] : null;
		}

		int i = IndexOfLocalizedAtlas(index, locale);
		return i >= 0 ? _localizedAtlases[i] : null;
	}

	/// <summary>
	/// For the default language, an out-of-range index appends the atlas at the end rather than at
	/// that index. For other locales, it replaces a matching entry or appends a new value and key.
	/// </summary>
	public void LocalizeAtlas(int index, SystemLanguage locale, PatchWorker.Atlas atlas)
	{
		if (locale == SystemLanguage.ChineseSimplified)
		{
			if (index < _atlases.Count)
			{
				_atlases[index] = atlas;
			}
			else
			{
				_atlases.Add(atlas);
			}
		}
		else
		{
			int i = 0;
			for (; i < _localizedAtlases.Count; i++)
			{
				int biased = _atlasLocales[i];
				if (biased >> 16 == index && (biased & 0xffff) == (int)locale)
				{
					_localizedAtlases[i] = atlas;
					break;
				}
			}

			if (i >= _localizedAtlases.Count)
			{
				_localizedAtlases.Add(atlas);
				_atlasLocales.Add(index << 16 | (int)locale);
			}
		}
	}

	public void UnlocalizeAtlas(int index, SystemLanguage locale)
	{
		int i = IndexOfLocalizedAtlas(index, locale);
		if (i >= 0)
		{
			_localizedAtlases.RemoveAt(i);
			_atlasLocales.RemoveAt(i);
		}
	}

	/// <summary>
	/// Inverts a name-to-index map into a list indexed by position, padding gaps with empty
	/// strings. For example, {"a": 2} gives ["", "", "a"].
	/// </summary>
	public void CopyStringKeys(Dictionary<string, int> stringKeys)
	{
		_stringKeys.Clear();

		foreach (KeyValuePair<string, int> pair in stringKeys)
		{
			while (_stringKeys.Count <= pair.Value)
			{
				_stringKeys.Add(string.Empty);
			}

			_stringKeys[pair.Value] = pair.Key;
		}
	}

	public int IndexOfLocalizedString(int index, SystemLanguage locale)
	{
		for (int i = 0; i < _localizedStrings.Count; i++)
		{
			int biased = _stringLocales[i];
			if (biased >> 16 == index && (biased & 0xffff) == (int)locale)
			{
				return i;
			}
		}

		return -1;
	}

	public string LocalizedString(int index, SystemLanguage locale)
	{
		if (locale == SystemLanguage.ChineseSimplified)
		{
			return index < _strings.Count ? _strings[index] : string.Empty;
		}

		int i = IndexOfLocalizedString(index, locale);
		return i >= 0 ? _localizedStrings[i] : string.Empty;
	}

	/// <summary>
	/// Returns parallel lists: the default string first, then one entry per locale in ascending
	/// enum order. requiredLocale always appears, empty unless a translation fills it, and a later
	/// entry for the same locale overwrites an earlier one.
	/// </summary>
	public List<string> LocalizedStrings(int index, SystemLanguage requiredLocale, out List<SystemLanguage> allLocales)
	{
		List<string> strings = new List<string>();
		allLocales = new List<SystemLanguage>();

		strings.Add(index < _strings.Count ? _strings[index] : string.Empty);
		allLocales.Add(SystemLanguage.ChineseSimplified);

		if (requiredLocale != SystemLanguage.ChineseSimplified)
		{
			strings.Add(string.Empty);
			allLocales.Add(requiredLocale);
		}

		for (int i = 0; i < _localizedStrings.Count; i++)
		{
			int biased = _stringLocales[i];
			if (biased >> 16 == index)
			{
				SystemLanguage locale = (SystemLanguage)(biased & 0xffff);

				int li = 1;
				for (; li < allLocales.Count; li++)
				{
					// Inserting before the first larger locale keeps positions 1 onward sorted.
					if (locale < allLocales[li])
					{
						strings.Insert(li, _localizedStrings[i]);
						allLocales.Insert(li, locale);
						break;
					}
					if (locale == allLocales[li])
					{
						strings[li] = _localizedStrings[i];
						break;
					}
				}

				if (li >= allLocales.Count)
				{
					strings.Add(_localizedStrings[i]);
					allLocales.Add(locale);
				}
			}
		}

		return strings;
	}

	public void RemoveLocalizeString(SystemLanguage requiredLocale)
	{
		if (requiredLocale == SystemLanguage.ChineseSimplified)
		{
			return;
		}

		// Walks backward so that RemoveAt does not skip the entry that shifts into the freed slot.
		for (int i = _localizedStrings.Count - 1; i >= 0; i--)
		{
			int biased = _stringLocales[i];
			SystemLanguage locale = (SystemLanguage)(biased & 0xffff);
			if (locale != requiredLocale)
			{
				continue;
			}

			_stringLocales.RemoveAt(i);
			_localizedStrings.RemoveAt(i);
		}
	}

	/// <summary>
	/// Follows the same rules as LocalizeAtlas, applied to the string lists.
	/// </summary>
	public void LocalizeString(int index, SystemLanguage locale, string localizedString)
	{
		if (locale == SystemLanguage.ChineseSimplified)
		{
			if (_strings.Count > index)
			{
				_strings[index] = localizedString;
			}
			else
			{
				_strings.Add(localizedString);
			}
		}
		else
		{
			int i = 0;
			for (; i < _localizedStrings.Count; i++)
			{
				int biased = _stringLocales[i];
				if (biased >> 16 == index && (biased & 0xffff) == (int)locale)
				{
					_localizedStrings[i] = localizedString;
					break;
				}
			}

			if (i >= _localizedStrings.Count)
			{
				_localizedStrings.Add(localizedString);
				_stringLocales.Add(index << 16 | (int)locale);
			}
		}
	}

	public void UnlocalizeString(int index, SystemLanguage locale)
	{
		int i = IndexOfLocalizedString(index, locale);
		if (i >= 0)
		{
			_localizedStrings.RemoveAt(i);
			_stringLocales.RemoveAt(i);
		}
	}

	/// <summary>
	/// Drops every translation of index and shifts the keys of higher indexes down by one,
	/// compacting both lists in place with j as the write position. For example, keys for indexes
	/// 1, 2 and 3, with index 2 removed, become 1 and 2. _strings is left unchanged.
	/// </summary>
	public void UnlocalizeStrings(int index)
	{
		int j = 0;
		for (int i = 0; i < _localizedStrings.Count; i++)
		{
			int stringIndex = _stringLocales[i] >> 16;
			if (stringIndex == index)
			{
				continue;
			}
			int locale = _stringLocales[i] & 0xffff;
			if (stringIndex > index)
			{
				stringIndex--;
			}
			_stringLocales[j] = stringIndex << 16 | locale;
			_localizedStrings[j] = _localizedStrings[i];
			j++;
		}

		_localizedStrings.RemoveRange(j, _localizedStrings.Count - j);
		_stringLocales.RemoveRange(j, _stringLocales.Count - j);
	}
}
