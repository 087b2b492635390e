// Stand-in for the JSONObject library (global JSONObject class): a JSON value of one Type; objects keep
// their keys in order beside their values, arrays their values. Parsing and writing are handed on to
// System.Text.Json.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

public class JSONObject
{
    public enum Type { NULL, STRING, NUMBER, OBJECT, ARRAY, BOOL }

    private Type _type = Type.NULL;
    private readonly List<JSONObject> _list = new List<JSONObject>();
    private readonly List<string> _keys = new List<string>();
    private string _str;
    private bool _b;

    public float n;

    public JSONObject()
    {
    }

    public JSONObject(Type type)
    {
        _type = type;
    }

    /// <summary>Empty text gives a NULL object; text that is not JSON is logged and also gives NULL.</summary>
    public JSONObject(string json)
    {
        if (string.IsNullOrWhiteSpace(json))
        {
            return;
        }
        try
        {
            using (JsonDocument document = JsonDocument.Parse(json))
            {
                Fill(document.RootElement);
            }
        }
        catch (JsonException e)
        {
            UnityEngine.Debug.LogWarning("JSONObject: text is not JSON: " + e.Message);
        }
    }

    private JSONObject(JsonElement element)
    {
        Fill(element);
    }

    private void Fill(JsonElement element)
    {
        switch (element.ValueKind)
        {
            case JsonValueKind.Object:
                _type = Type.OBJECT;
                foreach (JsonProperty property in element.EnumerateObject())
                {
                    _keys.Add(property.Name);
                    _list.Add(new JSONObject(property.Value));
                }
                break;
            case JsonValueKind.Array:
                _type = Type.ARRAY;
                foreach (JsonElement item in element.EnumerateArray())
                {
                    _list.Add(new JSONObject(item));
                }
                break;
            case JsonValueKind.String:
                _type = Type.STRING;
                _str = element.GetString();
                break;
            case JsonValueKind.Number:
                _type = Type.NUMBER;
                n = (float)element.GetDouble();
                break;
            case JsonValueKind.True:
            case JsonValueKind.False:
                _type = Type.BOOL;
                _b = element.GetBoolean();
                break;
        }
    }

    public static JSONObject Create()
    {
        return new JSONObject();
    }

    public int Count
    {
        get { return _list.Count; }
    }

    /// <summary>Null when the index is past the end.</summary>
    public JSONObject this[int index]
    {
        get { return index >= 0 && index < _list.Count ? _list[index] : null; }
    }

    public JSONObject this[string key]
    {
        get { return GetField(key); }
    }

    /// <summary>Appends to an array; a NULL object becomes an empty array first.</summary>
    public void Add(JSONObject value)
    {
        if (_type == Type.NULL)
        {
            _type = Type.ARRAY;
        }
        _list.Add(value);
    }

    /// <summary>Appends a key and value to an object; a NULL object becomes an empty object first.</summary>
    public void AddField(string key, JSONObject value)
    {
        if (_type == Type.NULL)
        {
            _type = Type.OBJECT;
        }
        _keys.Add(key);
        _list.Add(value);
    }

    public void AddField(string key, int value)
    {
        AddField(key, Number(value));
    }

    /// <summary>Replaces the value under key, or adds it when the key is missing.</summary>
    public void SetField(string key, int value)
    {
        int index = _keys.IndexOf(key);
        if (index >= 0)
        {
            _list[index] = Number(value);
        }
        else
        {
            AddField(key, value);
        }
    }

    /// <summary>The value under key, or null when there is none.</summary>
    public JSONObject GetField(string key)
    {
        int index = _type == Type.OBJECT ? _keys.IndexOf(key) : -1;
        return index >= 0 ? _list[index] : null;
    }

    /// <summary>
    /// An object's string, number and boolean fields as text; other fields are left out.
    /// </summary>
    public Dictionary<string, string> ToDictionary()
    {
        var result = new Dictionary<string, string>();
        for (int i = 0; i < _keys.Count; i++)
        {
            JSONObject value = _list[i];
            switch (value._type)
            {
                case Type.STRING:
                    result[_keys[i]] = value._str;
                    break;
                case Type.NUMBER:
                    result[_keys[i]] = value.n.ToString(CultureInfo.InvariantCulture);
                    break;
                case Type.BOOL:
                    result[_keys[i]] = value._b.ToString();
                    break;
            }
        }
        return result;
    }

    public override string ToString()
    {
        using (var stream = new MemoryStream())
        {
            using (var writer = new Utf8JsonWriter(stream, new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
            {
                Write(writer);
            }
            return Encoding.UTF8.GetString(stream.ToArray());
        }
    }

    private void Write(Utf8JsonWriter writer)
    {
        switch (_type)
        {
            case Type.OBJECT:
                writer.WriteStartObject();
                for (int i = 0; i < _keys.Count; i++)
                {
                    writer.WritePropertyName(_keys[i]);
                    Write(writer, _list[i]);
                }
                writer.WriteEndObject();
                break;
            case Type.ARRAY:
                writer.WriteStartArray();
                foreach (JSONObject item in _list)
                {
                    Write(writer, item);
                }
                writer.WriteEndArray();
                break;
            case Type.STRING:
                writer.WriteStringValue(_str);
                break;
            case Type.NUMBER:
                writer.WriteNumberValue(n);
                break;
            case Type.BOOL:
                writer.WriteBooleanValue(_b);
                break;
            default:
                writer.WriteNullValue();
                break;
        }
    }

    private static void Write(Utf8JsonWriter writer, JSONObject value)
    {
        if (value == null)
        {
            writer.WriteNullValue();
        }
        else
        {
            value.Write(writer);
        }
    }

    private static JSONObject Number(int value)
    {
        var number = new JSONObject(Type.NUMBER);
        number.n = value;
        return number;
    }
}
