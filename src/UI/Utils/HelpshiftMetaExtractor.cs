/*
 * Turns a PlayerSupportInfo into a tag array and a key/value metadata dictionary, and reads the
 * player name back out of its attributes. ExtractMeta always returns a new dictionary. How many
 * tags it returns depends on how much of the info is present.
 */
using System.Collections.Generic;
using BattleMechs.Client.Api.V1;
using BattleMechs.Client.Api.V1.Support;
using BuildSettings;

using UnityEngine;

namespace UI.Utils
{
    public static class HelpshiftMetaExtractor
    {
        private const string FailedLoadingMetaTag = "failed_meta";

        private const string PlayerNameMetaTag = "Player Name";

        public static void ExtractMeta(PlayerSupportInfo info, out string[] tags, out Dictionary<string, object> meta)
        {
            meta = new Dictionary<string, object>();

            if (info == null)
            {
                // Null info yields only the failed_meta tag and empty metadata.
                tags = new string[] { FailedLoadingMetaTag };
                return;
            }

            tags = info.Tags;
            if (tags == null)
            {
                tags = new string[0];
            }

            // Without attributes, the method returns before the player name and the platform and
            // version tags are added.
            var attrs = info.Attributes;
            if (attrs == null)
            {
                return;
            }

            for (int i = 0; i < attrs.Length; ++i)
            {
                // A repeated key keeps the last value.
                meta[attrs[i].Key] = attrs[i].Value;
            }

            if (!meta.ContainsKey(PlayerNameMetaTag) && !string.IsNullOrEmpty(Player.name))
            {
                meta[PlayerNameMetaTag] = Player.name;
            }

            // Add client platform and version as info tags
            System.Array.Resize(ref tags, tags.Length + 2);
            // Array.Resize gives tags a new array, so info.Tags itself is not modified; e.g. [a]
            // becomes [a, platform, version].
            tags[tags.Length - 2] = BuildInfo.CurrentConfig.ClientNetworkPlatform;
            tags[tags.Length - 1] = Application.version;
        }

        public static bool RetrieveNameFromMeta(PlayerSupportInfo info, out string name)
        {
            // info must not be null here; the first attribute keyed Player Name wins, and on a
            // miss name stays empty.
            name = string.Empty;
            var metaAttributes = info.Attributes;

            if(metaAttributes == null)
            {
                return false;
            }
            
            for (int i = 0; i < metaAttributes.Length; ++i)
            {
                if(metaAttributes[i].Key == PlayerNameMetaTag)
                {
                    name = metaAttributes[i].Value;
                    return true;
                }
            }
            return false;
        }
    }
}
