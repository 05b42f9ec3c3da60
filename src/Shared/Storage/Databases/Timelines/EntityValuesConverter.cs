using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Shared.Storage.Databases.Timelines
{
	/// <summary>
	/// Writes a change's values with their keys as they are; reads strings, numbers and dates
	/// (as DateTimeOffset, under the serializer's date parse handling) back.
	/// </summary>
	public class EntityValuesConverter : JsonConverter<Dictionary<string, object>>
	{
		public override void WriteJson(JsonWriter writer, Dictionary<string, object> value, JsonSerializer serializer)
		{
			writer.WriteStartObject();
			foreach (var pair in value)
			{
				writer.WritePropertyName(pair.Key);
				serializer.Serialize(writer, pair.Value);
			}
			writer.WriteEndObject();
		}

		public override Dictionary<string, object> ReadJson(JsonReader reader, Type objectType, Dictionary<string, object> existingValue, bool hasExistingValue, JsonSerializer serializer)
		{
			var values = new Dictionary<string, object>();
			while (reader.Read() && reader.TokenType == JsonToken.PropertyName)
			{
				var key = (string)reader.Value;
				reader.Read();
				values.Add(key, reader.Value);
			}
			return values;
		}
	}
}
