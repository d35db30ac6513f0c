/*
 * Holds the active key-to-text dictionary and the token replacements behind ILocalizationService.
 * The constructor restores the saved language, or "en" if none is saved. The dictionary stays
 * empty until a language is loaded from Resources/Localization/<language> as JSON, or
 * SetLocalization receives one directly. SetLocalization replaces the dictionary, saves the
 * language and raises a model change so bound views refresh. Localize returns the default string
 * for any missing key. ReplaceTokens fills in registered tokens with values computed at call time.
 */
using System;
using System.Collections.Generic;
using Framework.Common;
using Framework.Common.Mvvm;
using Framework.Console;
using Framework.Data;
using UnityEngine;

namespace Framework.Text
{
	public class LocalizationService : ILocalizationService
	{
		public LocalizationModel Model { get; }
		private Dictionary<string, string> _dictionary = new Dictionary<string, string>();
		private Dictionary<string, Func<string>> _tokens = new Dictionary<string, Func<string>>();

		public LocalizationService()
		{
			Model = new LocalizationModel
			{
				Language = PlayerPrefsProxy.GetString("language", "en")
			};
			if (GameConsole.IsInitialized)
			{
				// The console command is registered only if the console is already initialized
				// when this service is built.
				GameConsole.AddCallback("Localization", "Set Language", new Action<string>(SetLocalizationFromResources), "Set the localization string locale, for example: en. Requires restart!");
			}
		}

		public string GetLanguage()
		{
			return Model.Language;
		}

		public void SetCurrentLocalizationFromResources()
		{
			SetLocalizationFromResources(Model.Language);
		}

		public void SetLocalizationFromResources(string language)
		{
			var textAsset = Resources.Load<TextAsset>("Localization/" + language);

			// When the requested language is missing, the "en" asset is loaded. The requested code
			// is still what SetLocalization stores and saves.
			if (!textAsset && language != "en")
			{
				Debug.LogWarning("[Localization] Language '" + language + "' was not found, downloading 'en' instead!");
				textAsset = Resources.Load<TextAsset>("Localization/en");
			}

			SetLocalization(language, JSONParser.FromJsonString<Dictionary<string, string>>(textAsset.text, false));
		}

		public void SetLocalization(string language, Dictionary<string, string> dictionary)
		{
			_dictionary = dictionary;
			Debug.Log("[Localization] Setting Language to '" + language + "'");
			Model.Language = language;
			PlayerPrefsProxy.SetString("language", language);
			Model.RaiseChange();
		}

		public string Localize(LocalizableString ls)
		{
			return Localize(ls.LocalizationKey, ls.DefaultString);
		}

		public void AddToDictionary(string key, string text)
		{
			// An empty key or empty text is ignored. An existing key is overwritten.
			if (_dictionary != null && !string.IsNullOrEmpty(key) && !string.IsNullOrEmpty(text))
				_dictionary[key] = text;
		}

		public string Localize(string localizationKey, string defaultString = "")
		{
			// A null dictionary, which SetLocalization can install, makes every lookup return the
			// default.
			if (_dictionary == null || localizationKey == null)
				return defaultString;
			return !_dictionary.TryGetValue(localizationKey, out var value) ? defaultString : value;
		}

		public void RegisterToken(string key, Func<string> value)
		{
			_tokens[key] = value;
		}

		public string ReplaceTokens(string s)
		{
			// Tokens are applied in dictionary order, and a token's delegate runs only when its
			// key occurs. For example, "{coins}" mapped to () => "42" turns "Got {coins}" into
			// "Got 42".
			if (s != null)
				foreach (var token in _tokens)
					if (s.Contains(token.Key))
						s = s.Replace(token.Key, token.Value());
			return s;
		}
	}
}
