/*
 * Loadable content describing one language's download, identified by its language string rather
 * than by URL or version.
 */
using ZENRIVAN.ResourceSystem.Common;

namespace ZENRIVAN.ResourceSystem.Extensions.LanguageProvider
{
    public class LanguageInfo : LoadableContent
    {
        public string Language { get; private set; }

        public LanguageInfo(string language, string downloadUrl, string versionCode) : base(downloadUrl, versionCode)
        {
            Language = language;
        }

        public override string GetKey()
        {
            return Language;
        }
    }
}
