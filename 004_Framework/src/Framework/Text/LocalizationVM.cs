/*
 * Exposes the localization service to bindings. The model is taken from the located service, and
 * Language is published as an observable. The service's language, loading and Localize calls are
 * registered as named actions once the service is initialized.
 */
using Framework.Common;
using Framework.Mvvm;
using UnityEngine;

namespace Framework.Text
{
	public class LocalizationVM : ViewModelService<LocalizationModel, ILocalizationService>
	{
		protected override void LocateServiceModel()
		{
			Model = Locator.Get<ILocalizationService>().Model;
		}

		protected override void SetObservables()
		{
			Set("Language", M?.Language);
		}

		protected override void OnServiceInitialized()
		{
			SetAction("GetLanguage", () => S.GetLanguage());
			SetAction("SetCurrentLocalizationFromResources", () => S.SetCurrentLocalizationFromResources());
			SetAction<string>("SetLocalizationFromResources", s => S.SetLocalizationFromResources(s));
			SetAction<LocalizableString>("Localize", l => S.Localize(l));
		}
	}
}
