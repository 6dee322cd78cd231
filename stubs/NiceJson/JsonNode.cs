// Stand-in for NiceJson: JSON nodes (object, array, value), parsed and written by System.Text.Json.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace NiceJson
{
    public abstract class JsonNode
    {
        public virtual JsonNode this[string key]
        {
            get { return null; }
            set { throw new InvalidOperationException("Not a JSON object"); }
        }

        public virtual JsonNode this[int index]
        {
            get { return null; }
            set { throw new InvalidOperationException("Not a JSON array"); }
        }

        public virtual int Count { get { return 0; } }

        public virtual bool ContainsKey(string key) { return false; }

        public int GetInt(string key, int defaultValue) { return ContainsKey(key) && this[key] != null ? (int)this[key] : defaultValue; }
        public bool GetBoolean(string key, bool defaultValue) { return ContainsKey(key) && this[key] != null ? (bool)this[key] : defaultValue; }
        public string GetString(string key, string defaultValue) { return ContainsKey(key) && this[key] != null ? (string)this[key] : defaultValue; }
        public JsonArray GetArray(string key) { return this[key] as JsonArray; }

        public static JsonNode ParseJsonString(string jsonString)
        {
            try
            {
                using (var document = JsonDocument.Parse(jsonString, new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip }))
                    return FromElement(document.RootElement);
            }
            catch (JsonException)
            {
                return null;
            }
        }

        static JsonNode FromElement(JsonElement element)
        {
            switch (element.ValueKind)
            {
                case JsonValueKind.Object:
                    var obj = new JsonObject();
                    foreach (var property in element.EnumerateObject())
                        obj[property.Name] = FromElement(property.Value);
                    return obj;
                case JsonValueKind.Array:
                    var array = new JsonArray();
                    foreach (var item in element.EnumerateArray())
                        array.Add(FromElement(item));
                    return array;
                case JsonValueKind.String: return new JsonBasic(element.GetString());
                case JsonValueKind.Number:
                    long l;
                    return element.TryGetInt64(out l) ? new JsonBasic(l) : new JsonBasic(element.GetDouble());
                case JsonValueKind.True: return new JsonBasic(true);
                case JsonValueKind.False: return new JsonBasic(false);
                default: return null;
            }
        }

        public string ToJsonString()
        {
            using (var stream = new MemoryStream())
            {
                using (var writer = new Utf8JsonWriter(stream, new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
                    Write(this, writer);
                return Encoding.UTF8.GetString(stream.ToArray());
            }
        }

        public override string ToString() { return ToJsonString(); }

        internal static void Write(JsonNode node, Utf8JsonWriter writer)
        {
            if (node == null)
                writer.WriteNullValue();
            else
                node.WriteTo(writer);
        }

        protected abstract void WriteTo(Utf8JsonWriter writer);

        internal virtual object Value { get { return null; } }

        static IConvertible Convertible(JsonNode node)
        {
            return node == null ? null : node.Value as IConvertible;
        }

        public static implicit operator string(JsonNode node)
        {
            var value = node == null ? null : node.Value;
            return value == null ? null : Convert.ToString(value, CultureInfo.InvariantCulture);
        }
        public static implicit operator int(JsonNode node) { return Convert.ToInt32(Convertible(node), CultureInfo.InvariantCulture); }
        public static implicit operator long(JsonNode node) { return Convert.ToInt64(Convertible(node), CultureInfo.InvariantCulture); }
        public static implicit operator float(JsonNode node) { return Convert.ToSingle(Convertible(node), CultureInfo.InvariantCulture); }
        public static implicit operator double(JsonNode node) { return Convert.ToDouble(Convertible(node), CultureInfo.InvariantCulture); }
        public static implicit operator bool(JsonNode node) { return Convert.ToBoolean(Convertible(node), CultureInfo.InvariantCulture); }

        public static implicit operator JsonNode(string value) { return new JsonBasic(value); }
        public static implicit operator JsonNode(int value) { return new JsonBasic((long)value); }
        public static implicit operator JsonNode(long value) { return new JsonBasic(value); }
        public static implicit operator JsonNode(float value) { return new JsonBasic((double)value); }
        public static implicit operator JsonNode(double value) { return new JsonBasic(value); }
        public static implicit operator JsonNode(bool value) { return new JsonBasic(value); }
    }

    public class JsonBasic : JsonNode
    {
        readonly object _value;

        public JsonBasic(object value) { _value = value; }

        internal override object Value { get { return _value; } }

        protected override void WriteTo(Utf8JsonWriter writer)
        {
            if (_value is string) writer.WriteStringValue((string)_value);
            else if (_value is bool) writer.WriteBooleanValue((bool)_value);
            else if (_value is long) writer.WriteNumberValue((long)_value);
            else if (_value is double) writer.WriteNumberValue((double)_value);
            else writer.WriteNullValue();
        }
    }

    public class JsonObject : JsonNode, IEnumerable<KeyValuePair<string, JsonNode>>
    {
        readonly Dictionary<string, JsonNode> _items = new Dictionary<string, JsonNode>();

        public override JsonNode this[string key]
        {
            get { JsonNode node; return _items.TryGetValue(key, out node) ? node : null; }
            set { _items[key] = value; }
        }

        public override int Count { get { return _items.Count; } }

        public override bool ContainsKey(string key) { return _items.ContainsKey(key); }

        public IEnumerator<KeyValuePair<string, JsonNode>> GetEnumerator() { return _items.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }

        protected override void WriteTo(Utf8JsonWriter writer)
        {
            writer.WriteStartObject();
            foreach (var pair in _items)
            {
                writer.WritePropertyName(pair.Key);
                Write(pair.Value, writer);
            }
            writer.WriteEndObject();
        }
    }

    public class JsonArray : JsonNode, IEnumerable<JsonNode>
    {
        readonly List<JsonNode> _items = new List<JsonNode>();

        public override JsonNode this[int index]
        {
            get { return _items[index]; }
            set { _items[index] = value; }
        }

        public override int Count { get { return _items.Count; } }

        public void Add(JsonNode value) { _items.Add(value); }

        public IEnumerator<JsonNode> GetEnumerator() { return _items.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }

        protected override void WriteTo(Utf8JsonWriter writer)
        {
            writer.WriteStartArray();
            foreach (var item in _items)
                Write(item, writer);
            writer.WriteEndArray();
        }
    }
}
