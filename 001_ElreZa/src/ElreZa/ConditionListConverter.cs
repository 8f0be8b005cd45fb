/*
 * Turns a JSON array of condition objects into a list of LogCondition instances, one per object,
 * and hands writing back to the serializer's default handling.
 */
using System;
using System.Collections.Generic;

using Newtonsoft.Json;

public class ConditionListConverter : JsonConverter
{
	public override bool CanConvert(Type objectType)
	{
		return typeof(ILogCondition).IsAssignableFrom(objectType);
	}

	public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
	{
		List<ILogCondition> conditions = new List<ILogCondition>();

		// Each Read steps past the previous object's end, and the loop stops at the array's
		// closing token, so an empty array gives an empty list.
		while (reader.Read() && reader.TokenType == JsonToken.StartObject)
		{
			LogCondition condition = new LogCondition();
			serializer.Populate(reader, condition);
			conditions.Add(condition);
		}

		return conditions;
	}

	public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
	{
		serializer.Serialize(writer, value);
	}
}
