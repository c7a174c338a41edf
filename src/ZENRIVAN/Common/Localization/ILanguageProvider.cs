using System;
using System.Collections.Generic;
using ZENRIVAN.Common.Responses;

namespace ZENRIVAN.Common.Localization
{
	/// <summary>Loads the table of texts of a language.</summary>
	public interface ILanguageProvider
	{
		void LoadLocalization(string languageKey, Action<ObjectResponse<LocalizationTable>> onResponse);

		HashSet<string> GetSupportedLanguages();
	}
}
