using UnityEngine;
using System.Collections.Generic;

public class ULocale {
	public static int _current;
	/// <summary>
	/// Index 0 is always Unknown. Entries after it are kept in ascending enum order.
	/// </summary>
	public static List<SystemLanguage> _languages = new List<SystemLanguage>() {
		SystemLanguage.Unknown
	};

	/// <summary>
	/// Gets or sets the current language.
	/// </summary>
	/// <value>The current language.</value>
	public static SystemLanguage currentLanguage {
		get {
			return _languages[_current];
		}
		set {
			// Each set inserts a new entry in order and makes it current, even when that language
			// is already listed.
			for(var i = 1 ; i < _languages.Count ; ++i) {
				if(value < _languages[i]) {
					_current = i;
					_languages.Insert(i, value);
					return;
				}
			}
			_current = _languages.Count;
			_languages.Add(value);
		}
	}

	/// <summary>
	/// Gets the current locale.
	/// </summary>
	/// <value>The current locale.</value>
	public static string currentLocale {
		get {
			return LocaleCode(currentLanguage);
		}
	}

	/// <summary>
	/// Locales the code.
	/// </summary>
	/// <returns>The code.</returns>
	/// <param name="language">Language.</param>
	public static string LocaleCode(SystemLanguage language) {
		// Chinese maps to "TW", and any language not listed maps to "EN".
		switch(language) {
		case SystemLanguage.Japanese : return "JP";
		case SystemLanguage.Chinese : return "TW";
		case SystemLanguage.Thai : return "TH";
		default : return "EN";
		}
	}
}
