/*
 * Json.NET converters that build a value with a supplied factory and then fill it from the JSON
 * with Populate. ReadJson returns default for a JSON null token. For any other token it calls the
 * factory and populates the new instance through a serializer from CreateSerializer. That
 * serializer comes from SerializerFactory when it is set, or else is a new serializer carrying
 * only the child converters. CanWrite is false, so Json.NET writes values with its normal
 * handling. DefaultConverter supplies a factory that calls TValue's parameterless constructor.
 */
using Newtonsoft.Json;
using System;
using System.Text;

/// <summary>
/// Json converter that creates values through a factory and populates them from json.
/// </summary>
/// <typeparam name="T">Type of the converted value.</typeparam>
public class FactoryConverter<T> : Newtonsoft.Json.JsonConverter<T>
{
    private readonly Func<T> factory;
    private readonly Func<T, JsonSerializer> serializerFactory;
    private readonly JsonConverter[] converters;
    public FactoryConverter(Func<T> create = null, Func<T, JsonSerializer> createSerializer = null, JsonConverter[] childrenConverter = null) : base()
    {
        this.factory = create;
        this.serializerFactory = createSerializer;
        this.converters = childrenConverter;
    }
    public Func<T> Factory => this.factory;
    public Func<T, JsonSerializer> SerializerFactory => this.serializerFactory;
    public JsonConverter[] Converters => this.converters;
    public override T ReadJson(JsonReader reader, Type objectType, T existingValue, bool hasExistingValue, JsonSerializer serializer)
    {
        switch (reader.TokenType)
        {
            case JsonToken.Null:
                return default(T);
            default:
                // This calls Factory directly, not CreateInstance, so overriding CreateInstance
                // does not change reading; a null factory throws here.
                T value = this.Factory.Invoke();
                // Without a SerializerFactory, the new serializer does not receive the incoming
                // serializer's settings, so nested members see only the child converters.
                this.CreateSerializer(value).Populate(reader, value);
                return value;
        }
    }
    public override bool CanWrite => false;
    public override void WriteJson(JsonWriter writer, T value, JsonSerializer serializer)
    {
        serializer.Serialize(writer, value);
    }
    protected virtual T CreateInstance()
    {
        return this.Factory.Invoke();
    }
    protected virtual JsonSerializer CreateSerializer(T value)
    {
        return this.SerializerFactory == null
        ? JsonSerializer.Create(new JsonSerializerSettings { Converters = this.Converters ?? Array.Empty<JsonConverter>() })
        : this.SerializerFactory.Invoke(value);
    }
    public override string ToString()
    {
        return base.ToString() + ResourceStrings.GetString(11159) + typeof(T).Name;
    }
}
public class DefaultConverter<TBase, TValue>
: FactoryConverter<TBase> where TValue : TBase, new()
{
    public DefaultConverter() : base(() => new TValue()) { }
}
