// Stand-in for the JsonObject.JSON library: a JSON object whose fields are a dictionary, parsed and written with
// System.Text.Json. A missing key reads as the default, an empty JSON or an empty array; a root that is not an
// object reads as an object with no fields.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json;

namespace JsonObject
{
    public class JSON
    {
        public Dictionary<string, object> fields = new Dictionary<string, object>();

        public JSON() { }
        public JSON(string json) { serialized = json; }

        public string serialized
        {
            get
            {
                using MemoryStream stream = new MemoryStream();
                using (Utf8JsonWriter writer = new Utf8JsonWriter(stream, new JsonWriterOptions { Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
                    Write(writer, this);
                return Encoding.UTF8.GetString(stream.ToArray());
            }
            set
            {
                using JsonDocument doc = JsonDocument.Parse(string.IsNullOrEmpty(value) ? "{}" : value);
                fields = Read(doc.RootElement) is JSON json ? json.fields : new Dictionary<string, object>();
            }
        }

        public override string ToString() { return serialized; }

        public string ToString(string fieldName)
        {
            if (!fields.TryGetValue(fieldName, out object v) || v == null) return null;
            if (v is string s) return s;
            if (v is bool b) return b ? "true" : "false";
            if (v is JSON j) return j.serialized;
            if (v is IConvertible c) return c.ToString(CultureInfo.InvariantCulture);
            return v.ToString();
        }

        public int ToInt(string fieldName) { return fields.TryGetValue(fieldName, out object v) ? ToNumber<int>(v) : 0; }
        public float ToFloat(string fieldName) { return fields.TryGetValue(fieldName, out object v) ? ToNumber<float>(v) : 0f; }

        public bool ToBoolean(string fieldName)
        {
            if (!fields.TryGetValue(fieldName, out object v) || v == null) return false;
            if (v is bool b) return b;
            if (v is string s) return s == "true" || s == "1";
            return ToNumber<double>(v) != 0;
        }

        public JSON ToJSON(string fieldName)
        {
            return fields.TryGetValue(fieldName, out object v) && v is JSON j ? j : new JSON();
        }

        public T[] ToArray<T>(string fieldName)
        {
            if (!fields.TryGetValue(fieldName, out object v) || !(v is IEnumerable list) || v is string) return new T[0];
            return list.Cast<object>().Select(Convert<T>).ToArray();
        }

        static T Convert<T>(object item)
        {
            if (item == null || item is T) return (T)item;
            if (typeof(T) == typeof(string)) return (T)(object)System.Convert.ToString(item, CultureInfo.InvariantCulture);
            if (typeof(T) == typeof(JSON)) return default(T);
            return ToNumber<T>(item);
        }

        static T ToNumber<T>(object v)
        {
            try
            {
                if (v is string s) v = double.Parse(s, CultureInfo.InvariantCulture);
                if (v is bool b) v = b ? 1 : 0;
                if (typeof(T) == typeof(int)) return (T)(object)(int)System.Convert.ToDouble(v, CultureInfo.InvariantCulture);
                return (T)System.Convert.ChangeType(v, typeof(T), CultureInfo.InvariantCulture);
            }
            catch (Exception e) when (e is FormatException || e is InvalidCastException || e is OverflowException) { return default(T); }
        }

        static object Read(JsonElement e)
        {
            switch (e.ValueKind)
            {
                case JsonValueKind.Object:
                    JSON json = new JSON();
                    foreach (JsonProperty p in e.EnumerateObject()) json.fields[p.Name] = Read(p.Value);
                    return json;
                case JsonValueKind.Array:
                    List<object> items = e.EnumerateArray().Select(Read).ToList();
                    if (items.Count > 0 && items.All(i => i == null || i is JSON)) return items.Cast<JSON>().ToArray();
                    return items.ToArray();
                case JsonValueKind.String: return e.GetString();
                case JsonValueKind.Number:
                    if (e.TryGetInt32(out int i32)) return i32;
                    if (e.TryGetInt64(out long i64)) return i64;
                    return e.GetDouble();
                case JsonValueKind.True: return true;
                case JsonValueKind.False: return false;
                default: return null;
            }
        }

        static void Write(Utf8JsonWriter w, object v)
        {
            switch (v)
            {
                case null: w.WriteNullValue(); break;
                case JSON j:
                    w.WriteStartObject();
                    foreach (KeyValuePair<string, object> p in j.fields) { w.WritePropertyName(p.Key); Write(w, p.Value); }
                    w.WriteEndObject();
                    break;
                case string s: w.WriteStringValue(s); break;
                case bool b: w.WriteBooleanValue(b); break;
                case int i: w.WriteNumberValue(i); break;
                case long l: w.WriteNumberValue(l); break;
                case float f: w.WriteNumberValue(f); break;
                case double d: w.WriteNumberValue(d); break;
                case Enum en: w.WriteNumberValue(System.Convert.ToInt32(en)); break;
                case IDictionary dict:
                    w.WriteStartObject();
                    foreach (DictionaryEntry p in dict) { w.WritePropertyName(System.Convert.ToString(p.Key, CultureInfo.InvariantCulture)); Write(w, p.Value); }
                    w.WriteEndObject();
                    break;
                case IEnumerable list:
                    w.WriteStartArray();
                    foreach (object item in list) Write(w, item);
                    w.WriteEndArray();
                    break;
                case IConvertible c: w.WriteNumberValue(c.ToDouble(CultureInfo.InvariantCulture)); break;
                default: w.WriteStringValue(v.ToString()); break;
            }
        }
    }
}
