/*
 * Decodes bytes as UTF-8 and deserializes them with Newtonsoft.Json into TResourceType, using the
 * settings given at construction.
 */
using System.Text;
using Newtonsoft.Json;
using ZENRIVAN.ResourceSystem.ResourceProviders.ExternalResourceProvider.Infrastructure;

namespace ZENRIVAN.ResourceSystem
{
    public class JSONResourceCreator<TResourceType> : IResourceCreator
    {
        private readonly JsonSerializerSettings _jsonSerializerSettings;

        public JSONResourceCreator(JsonSerializerSettings jsonSerializerSettings)
        {
            _jsonSerializerSettings = jsonSerializerSettings;
        }

        public object Create(byte[] data)
        {
            var str = Encoding.UTF8.GetString(data);
            var loadedFileBeginIndex = str.IndexOf("{");
            // Anything before the first "{" is cut off, so "xx{...}" parses as "{...}"; with no
            // "{" the whole string is parsed.
            if (loadedFileBeginIndex > 0)
            {
                str = str.Substring(loadedFileBeginIndex);
            }
            return JsonConvert.DeserializeObject<TResourceType>(str, _jsonSerializerSettings);
        }
    }
}
