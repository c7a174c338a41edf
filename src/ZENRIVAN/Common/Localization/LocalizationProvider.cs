using System;
using System.Collections.Generic;
using ZENRIVAN.Common.Responses;

namespace ZENRIVAN.Common.Localization
{
	/// <summary>
	/// The texts of the current language and of the default one, loaded through a language
	/// provider: a key missing from the current language is looked up in the default one, then
	/// given to MissedLocalizationKeyHandler.
	/// </summary>
	public class LocalizationProvider
	{
		private readonly ILanguageProvider _languageProvider;
		private string _defaultLanguage;

		public LocalizationProvider(ILanguageProvider languageProvider)
		{
			if (languageProvider == null)
			{
				throw new ArgumentNullException("languageProvider");
			}
			_languageProvider = languageProvider;
		}

		/// <summary>Raised with the new language once its texts are loaded.</summary>
		public event Action<string> LanguageChanged;

		/// <summary>Gives the text of a key that no loaded table holds; null gives an empty text.</summary>
		public Func<string, string> MissedLocalizationKeyHandler { get; set; }

		public string Language { get; private set; }

		public LocalizationTable DefaultLocalizations { get; private set; }

		public LocalizationTable LanguageLocalizations { get; private set; }

		/// <summary>Loads the default language's texts, then the language's (the same table when they are one).</summary>
		public void Initialize(string language, string defaultLanguage, Action<SimpleResponse> onResponse)
		{
			_languageProvider.LoadLocalization(defaultLanguage, delegate(ObjectResponse<LocalizationTable> defaultResponse)
			{
				if (defaultResponse.HasErrors)
				{
					onResponse.Call(defaultResponse.Error);
					return;
				}
				_defaultLanguage = defaultLanguage;
				DefaultLocalizations = defaultResponse.Object;
				if (string.IsNullOrEmpty(language) || language == defaultLanguage)
				{
					ApplyLanguage(defaultLanguage, DefaultLocalizations);
					onResponse.Call();
					return;
				}
				SetLanguage(language, onResponse);
			});
		}

		/// <summary>Loads and switches to the language; null switches back to the default language.</summary>
		public void SetLanguage(string language, Action<SimpleResponse> onResponse)
		{
			if (language == null)
			{
				ApplyLanguage(_defaultLanguage, DefaultLocalizations);
				onResponse.Call();
				return;
			}
			_languageProvider.LoadLocalization(language, delegate(ObjectResponse<LocalizationTable> response)
			{
				if (response.HasErrors)
				{
					onResponse.Call(response.Error);
					return;
				}
				ApplyLanguage(language, response.Object);
				onResponse.Call();
			});
		}

		public bool HasLocalization(string key)
		{
			return key != null && (Contains(LanguageLocalizations, key) || Contains(DefaultLocalizations, key));
		}

		public string GetLocalization(string key, bool upperCase)
		{
			string text;
			if (key == null || !(TryGet(LanguageLocalizations, key, out text) || TryGet(DefaultLocalizations, key, out text)))
			{
				var handler = MissedLocalizationKeyHandler;
				text = handler != null ? handler(key) : null;
			}
			text = text ?? string.Empty;
			return upperCase ? text.ToUpperInvariant() : text;
		}

		public string GetFormattedLocalization(string key, params object[] formatValues)
		{
			return GetFormattedLocalization(key, false, formatValues);
		}

		/// <summary>The text with its {n} places filled; a text that does not fit the values is given as it is.</summary>
		public string GetFormattedLocalization(string key, bool upperCase, params object[] formatValues)
		{
			var text = GetLocalization(key, upperCase);
			if (formatValues == null || formatValues.Length == 0)
			{
				return text;
			}
			try
			{
				return string.Format(text, formatValues);
			}
			catch (FormatException)
			{
				return text;
			}
		}

		public HashSet<string> GetSupportedLanguages()
		{
			return _languageProvider.GetSupportedLanguages();
		}

		private void ApplyLanguage(string language, LocalizationTable table)
		{
			Language = language;
			LanguageLocalizations = table;
			var handler = LanguageChanged;
			if (handler != null)
			{
				handler(language);
			}
		}

		private static bool Contains(LocalizationTable table, string key)
		{
			return table != null && table.ContainsKey(key);
		}

		private static bool TryGet(LocalizationTable table, string key, out string text)
		{
			text = null;
			return table != null && table.TryGetValue(key, out text);
		}
	}
}
