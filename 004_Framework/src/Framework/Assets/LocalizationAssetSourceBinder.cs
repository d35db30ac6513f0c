/*
 * Turns a loaded LocalizationSO into an observable string for the localization service's current
 * language, and blanks the string on unload.
 */
using UnityEngine;
using Framework.Mvvm;
using Framework.Text;
using Framework.Common;

namespace Framework.Assets
{
	public class LocalizationAssetSourceBinder : AssetSourceBinder<LocalizationSO>
	{
		private Observable<string> _string;

		protected LocalizationAssetSourceBinder()
		{
			AddObservable(nameof(_string), ref _string, default(string));
		}

		protected override void OnLoaded(LocalizationSO localization)
		{
			base.OnLoaded(localization);
			var language = Locator.Get<ILocalizationService>().Model.Language;

			if (localization)
			{
				// The first entry matching the language wins. With no match, or a null asset, the
				// previous string is left as it was.
				for (int i = 0; i < localization.Languages.Length; i++)
				{
					if (localization.Languages[i].Language == language)
					{
						_string.Value = localization.Languages[i].Localization;
						break;
					}
				}
			}
		}

		protected override void Unload()
		{
			_string.Value = string.Empty;
			base.Unload();
		}
	}
}
