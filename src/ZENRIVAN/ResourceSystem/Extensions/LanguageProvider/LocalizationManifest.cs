/*
 * Builds the loadable-content descriptor for a localization manifest, taking its hash from the
 * URL's query string.
 */
using System;
using System.Collections.Generic;
using ZENRIVAN.Common.Extensions;
using ZENRIVAN.ResourceSystem.Common;

namespace ZENRIVAN.ResourceSystem.Extensions.LanguageProvider
{
    public class LocalizationManifest : Dictionary<string, LanguageInfo>
    {
        public const string LoadableContentKey = "localizationManifest";

        /// <summary>
        /// A non-empty URL must be absolute for Uri and must carry a hashCode query parameter; for
        /// example, a query of hashCode=ab12 gives ab12, and otherwise the method throws. A null or
        /// empty URL is accepted and yields an empty hash.
        /// </summary>
        public static CustomLoadableContent GetLocalizationManifestContent(string localizationManifestUrl)
        {
            var fromUriHashCode = string.Empty;
            if (!string.IsNullOrEmpty(localizationManifestUrl))
            {
                var localizationManifestUri = new Uri(localizationManifestUrl);
                fromUriHashCode = localizationManifestUri.GetUrlParam("hashCode");

                if (string.IsNullOrEmpty(fromUriHashCode))
                {
                    throw new Exception("No hash code param found");
                }
            }

            var localizationManifestContent = new CustomLoadableContent(LoadableContentKey, localizationManifestUrl, fromUriHashCode);
            return localizationManifestContent;
        }
    }
}
