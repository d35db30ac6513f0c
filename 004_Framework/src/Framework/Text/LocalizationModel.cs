/*
 * Observable model holding the current language code, which starts as "en".
 */
using Framework.Common.Mvvm;

namespace Framework.Text
{
	public class LocalizationModel : ObservableModel
	{
		public string Language = "en";
	}
}
