namespace Framework.Text
{
	/// <summary>
	/// Resolves localization keys to text for the language held in Model, and expands tokens inside
	/// strings.
	/// </summary>
	public interface ILocalizationService
	{
		LocalizationModel Model { get; }

		string GetLanguage();
		void SetCurrentLocalizationFromResources();
		void SetLocalizationFromResources(string language);
		string Localize(LocalizableString ls);
		string Localize(string localizationKey, string defaultString = "");
		string ReplaceTokens(string s);
	}
}
