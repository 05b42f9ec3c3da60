/*
 * Builds the JSON serializer settings and the media type for version-3 server exchanges once, in
 * the static constructor, so every caller shares the same instances.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using Shared.Storage.Databases.Timelines;

namespace ManicTime.Client.ServerCommunication
{
    public class ServerHttpClientV3Settings
    {
        public static readonly JsonSerializerSettings SerializerSettings;
        public static readonly string ContentType;

        static ServerHttpClientV3Settings()
        {
            // Null properties are left out, names are written in camelCase, and date strings parse
            // to DateTimeOffset so their offsets are kept.
            SerializerSettings = new JsonSerializerSettings
            {
                NullValueHandling = NullValueHandling.Ignore,
                ContractResolver = new CamelCasePropertyNamesContractResolver(),
                DateParseHandling = DateParseHandling.DateTimeOffset,
                Converters = new List<JsonConverter>
                {
                    new EntityValuesConverter(),
                },
            };
            ContentType = "application/vnd.manictime.v3+json";           
        }
    }
}
