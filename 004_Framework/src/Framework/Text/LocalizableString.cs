/*
 * Pairs a localization key with fallback text, can be edited in the inspector, and looks up the
 * ILocalizationService through Locator each time it is resolved.
 */
using System;
using Framework.Common;
using UnityEngine;

namespace Framework.Text
{
	[Serializable]
	public class LocalizableString
	{
		[SerializeField]
		public string LocalizationKey;

		[SerializeField]
		public string DefaultString;

		public static implicit operator LocalizableString(string defaultString)
		{
			// Uses an empty key, so the assigned string is what the lookup falls back to.
			return new LocalizableString(string.Empty, defaultString);
		}

		public LocalizableString(string localizationKey, string defaultString)
		{
			LocalizationKey = localizationKey;
			DefaultString = defaultString;
		}

		public LocalizableString(string localizationKey)
		{
			LocalizationKey = localizationKey;
			DefaultString = "";
		}

		public LocalizableString() {}

		public string Localize()
		{
			return Locator.Get<ILocalizationService>().Localize(LocalizationKey, DefaultString);
		}

		public string LocalizeWithTokens()
		{
			var localizationService = Locator.Get<ILocalizationService>();
			// Tokens are replaced after the lookup, so they apply to both the localized text and
			// the fallback.
			return localizationService.ReplaceTokens(localizationService.Localize(LocalizationKey, DefaultString));
		}

		public override string ToString()
		{
			// Example: key "title" with default "Hello" gives "title - Hello".
			return LocalizationKey + " - " + DefaultString;
		}
	}
}
