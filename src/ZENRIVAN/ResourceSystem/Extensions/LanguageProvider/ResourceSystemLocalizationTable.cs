/*
 * Copies every entry of a loaded localization table into a new table and keeps, alongside the
 * entries, the LanguageInfo that was used to load it.
 */
using ZENRIVAN.Common.Localization;
using ZENRIVAN.ResourceSystem.ResourceProviders.ExternalResourceProvider;

namespace ZENRIVAN.ResourceSystem.Extensions.LanguageProvider
{
    public class ResourceSystemLocalizationTable : LocalizationTable
    {
        public ResourceSystemLocalizationTable(LocalizationTable localizationTable, LanguageInfo languageInfo)
        {
            LanguageInfo = languageInfo;
            foreach (var pair in localizationTable)
            {
                Add(pair.Key, pair.Value);
            }
        }

        public LanguageInfo LanguageInfo { get; private set; }
    }
}
