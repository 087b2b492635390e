// Stand-in for the JsonFx.Json library (JsonWriter, JsonWriterSettings): Write(value) appends the value as
// JSON to the StringBuilder given to the constructor. Strings, numbers, booleans, enums (by name), dates
// (ISO 8601), dictionaries (as objects), other collections (as arrays) and objects (their JsonMembers).
// The text is written by System.Text.Json's Utf8JsonWriter.
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace JsonFx.Json
{
    /// <summary>The writer's options; the game keeps the defaults (compact output).</summary>
    public class JsonWriterSettings
    {
    }

    public class JsonWriter
    {
        private readonly StringBuilder _output;
        private readonly JsonWriterSettings _settings;

        public JsonWriter(StringBuilder output, JsonWriterSettings settings)
        {
            _output = output;
            // The settings are stored but never read, so the output is always compact; in JsonFx,
            // JsonWriterSettings options such as PrettyPrint change what the writer produces.
            _settings = settings;
        }

        public void Write(object value)
        {
            using (var stream = new MemoryStream())
            {
                using (var writer = new Utf8JsonWriter(stream, new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
                {
                    WriteValue(writer, value);
                }
                _output.Append(Encoding.UTF8.GetString(stream.ToArray()));
            }
        }

        private static void WriteValue(Utf8JsonWriter writer, object value)
        {
            switch (value)
            {
                case null:
                    writer.WriteNullValue();
                    return;
                case string text:
                    writer.WriteStringValue(text);
                    return;
                case char character:
                    writer.WriteStringValue(character.ToString());
                    return;
                case bool flag:
                    writer.WriteBooleanValue(flag);
                    return;
                case Enum enumValue:
                    writer.WriteStringValue(enumValue.ToString());
                    return;
                case DateTime date:
                    writer.WriteStringValue(date.ToString("o", CultureInfo.InvariantCulture));
                    return;
                case float single:
                    WriteNumber(writer, single, single.ToString("R", CultureInfo.InvariantCulture));
                    return;
                case double number:
                    WriteNumber(writer, number, number.ToString("R", CultureInfo.InvariantCulture));
                    return;
                case IDictionary dictionary:
                    writer.WriteStartObject();
                    foreach (DictionaryEntry entry in dictionary)
                    {
                        writer.WritePropertyName(Convert.ToString(entry.Key, CultureInfo.InvariantCulture));
                        WriteValue(writer, entry.Value);
                    }
                    writer.WriteEndObject();
                    return;
                case IEnumerable list:
                    writer.WriteStartArray();
                    foreach (object item in list)
                    {
                        WriteValue(writer, item);
                    }
                    writer.WriteEndArray();
                    return;
            }

            Type type = value.GetType();
            if (type.IsPrimitive || value is decimal)
            {
                writer.WriteRawValue(Convert.ToString(value, CultureInfo.InvariantCulture));
                return;
            }

            writer.WriteStartObject();
            foreach (MemberInfo member in JsonMembers.Of(type))
            {
                writer.WritePropertyName(member.Name);
                WriteValue(writer, JsonMembers.Get(member, value));
            }
            writer.WriteEndObject();
        }

        /// <summary>NaN and infinities have no JSON form and are written as null.</summary>
        private static void WriteNumber(Utf8JsonWriter writer, double number, string text)
        {
            if (double.IsNaN(number) || double.IsInfinity(number))
            {
                writer.WriteNullValue();
            }
            else
            {
                writer.WriteRawValue(text);
            }
        }
    }
}
