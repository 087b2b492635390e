// Stand-in for the SimpleJSON library (SimpleJSON namespace): JSON.Parse gives a JSONNode tree (JSONClass
// for objects, JSONArray for arrays, JSONData for strings, numbers, booleans and null); ToString writes it
// back as JSON. As in the library, reading a missing key gives a node that equals null, whose Value is
// empty, and that adds itself to its parent when a value is assigned to it. Reading and writing are
// handed on to System.Text.Json.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace SimpleJSON
{
    public static class JSON
    {
        /// <summary>Returns null for empty text; throws on text that is not JSON.</summary>
        public static JSONNode Parse(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
            {
                return null;
            }
            using (JsonDocument document = JsonDocument.Parse(text, new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip }))
            {
                return FromElement(document.RootElement);
            }
        }

        private static JSONNode FromElement(JsonElement element)
        {
            switch (element.ValueKind)
            {
                case JsonValueKind.Object:
                    var obj = new JSONClass();
                    foreach (JsonProperty property in element.EnumerateObject())
                    {
                        obj[property.Name] = FromElement(property.Value);
                    }
                    return obj;
                case JsonValueKind.Array:
                    var array = new JSONArray();
                    foreach (JsonElement item in element.EnumerateArray())
                    {
                        array.Add(FromElement(item));
                    }
                    return array;
                case JsonValueKind.String:
                    return new JSONData(element.GetString());
                case JsonValueKind.Number:
                    return new JSONData(JSONData.Kind.Number, element.GetRawText());
                case JsonValueKind.True:
                    return new JSONData(true);
                case JsonValueKind.False:
                    return new JSONData(false);
                default:
                    return new JSONData(JSONData.Kind.Null, string.Empty);
            }
        }

        internal static string Write(JSONNode node)
        {
            using (var stream = new MemoryStream())
            {
                using (var writer = new Utf8JsonWriter(stream, new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
                {
                    node.WriteTo(writer);
                }
                return Encoding.UTF8.GetString(stream.ToArray());
            }
        }
    }

    public abstract class JSONNode
    {
        public virtual JSONNode this[int index]
        {
            get { return null; }
        }

        public virtual JSONNode this[string key]
        {
            get { return null; }
            set { }
        }

        public virtual string Value
        {
            get { return string.Empty; }
        }

        public virtual int Count
        {
            get { return 0; }
        }

        public virtual bool ContainsKey(string key)
        {
            return false;
        }

        public virtual JSONArray AsArray
        {
            get { return this as JSONArray; }
        }

        public virtual int AsInt
        {
            get
            {
                int result;
                if (int.TryParse(Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out result))
                {
                    return result;
                }
                double number;
                if (double.TryParse(Value, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
                {
                    return (int)number;
                }
                return 0;
            }
        }

        public virtual bool AsBool
        {
            get
            {
                bool result;
                if (bool.TryParse(Value, out result))
                {
                    return result;
                }
                return !string.IsNullOrEmpty(Value);
            }
            set { }
        }

        internal abstract void WriteTo(Utf8JsonWriter writer);

        public override string ToString()
        {
            return JSON.Write(this);
        }

        internal virtual bool IsNull
        {
            get { return false; }
        }

        public static implicit operator string(JSONNode node)
        {
            return node == null ? null : node.Value;
        }

        public static bool operator ==(JSONNode node, object other)
        {
            if (ReferenceEquals(node, other))
            {
                return true;
            }
            if (other == null)
            {
                return ReferenceEquals(node, null) || node.IsNull;
            }
            if (ReferenceEquals(node, null))
            {
                return other is JSONNode otherNode && otherNode.IsNull;
            }
            return false;
        }

        public static bool operator !=(JSONNode node, object other)
        {
            return !(node == other);
        }

        public override bool Equals(object other)
        {
            return this == other;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }
    }

    public class JSONClass : JSONNode
    {
        private readonly List<KeyValuePair<string, JSONNode>> _items = new List<KeyValuePair<string, JSONNode>>();

        public override JSONNode this[int index]
        {
            get { return index >= 0 && index < _items.Count ? _items[index].Value : null; }
        }

        public override JSONNode this[string key]
        {
            get
            {
                int index = IndexOf(key);
                return index >= 0 ? _items[index].Value : new JSONLazyCreator(this, key);
            }
            set
            {
                int index = IndexOf(key);
                if (index >= 0)
                {
                    _items[index] = new KeyValuePair<string, JSONNode>(key, value);
                }
                else
                {
                    _items.Add(new KeyValuePair<string, JSONNode>(key, value));
                }
            }
        }

        public override int Count
        {
            get { return _items.Count; }
        }

        public override bool ContainsKey(string key)
        {
            return IndexOf(key) >= 0;
        }

        private int IndexOf(string key)
        {
            return _items.FindIndex(item => item.Key == key);
        }

        internal override void WriteTo(Utf8JsonWriter writer)
        {
            writer.WriteStartObject();
            foreach (KeyValuePair<string, JSONNode> item in _items)
            {
                writer.WritePropertyName(item.Key);
                WriteChild(writer, item.Value);
            }
            writer.WriteEndObject();
        }

        internal static void WriteChild(Utf8JsonWriter writer, JSONNode child)
        {
            if (ReferenceEquals(child, null))
            {
                writer.WriteNullValue();
            }
            else
            {
                child.WriteTo(writer);
            }
        }
    }

    public class JSONArray : JSONNode, IEnumerable<JSONNode>
    {
        private readonly List<JSONNode> _items = new List<JSONNode>();

        public override JSONNode this[int index]
        {
            get { return index >= 0 && index < _items.Count ? _items[index] : new JSONLazyCreator(this); }
        }

        public override JSONNode this[string key]
        {
            get { return new JSONLazyCreator(this); }
        }

        public override int Count
        {
            get { return _items.Count; }
        }

        internal void Add(JSONNode item)
        {
            _items.Add(item);
        }

        public IEnumerator<JSONNode> GetEnumerator()
        {
            return _items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        internal override void WriteTo(Utf8JsonWriter writer)
        {
            writer.WriteStartArray();
            foreach (JSONNode item in _items)
            {
                JSONClass.WriteChild(writer, item);
            }
            writer.WriteEndArray();
        }
    }

    /// <summary>A string, number, boolean or null value; numbers keep the text they were read from.</summary>
    public class JSONData : JSONNode
    {
        internal enum Kind { String, Number, Bool, Null }

        private Kind _kind;
        private string _value;

        public JSONData(string value)
        {
            _kind = Kind.String;
            _value = value;
        }

        public JSONData(bool value)
        {
            _kind = Kind.Bool;
            _value = value ? "true" : "false";
        }

        internal JSONData(Kind kind, string value)
        {
            _kind = kind;
            _value = value;
        }

        public override string Value
        {
            get { return _value; }
        }

        public override bool AsBool
        {
            get
            {
                if (_kind == Kind.Number)
                {
                    return AsInt != 0;
                }
                return base.AsBool;
            }
            set
            {
                _kind = Kind.Bool;
                _value = value ? "true" : "false";
            }
        }

        internal override bool IsNull
        {
            get { return _kind == Kind.Null; }
        }

        internal override void WriteTo(Utf8JsonWriter writer)
        {
            switch (_kind)
            {
                case Kind.Number:
                    writer.WriteRawValue(_value);
                    break;
                case Kind.Bool:
                    writer.WriteBooleanValue(_value == "true");
                    break;
                case Kind.Null:
                    writer.WriteNullValue();
                    break;
                default:
                    writer.WriteStringValue(_value);
                    break;
            }
        }
    }

    /// <summary>
    /// What a missing key or index gives: it equals null, and assigning a value to it (or asking it
    /// for an array) adds that value to the parent under the key.
    /// </summary>
    internal class JSONLazyCreator : JSONNode
    {
        private readonly JSONNode _parent;
        private readonly string _key;

        public JSONLazyCreator(JSONNode parent, string key = null)
        {
            _parent = parent;
            _key = key;
        }

        private void Attach(JSONNode node)
        {
            if (_key == null)
            {
                ((JSONArray)_parent).Add(node);
            }
            else
            {
                _parent[_key] = node;
            }
        }

        /// <summary>
        /// Assigning through a key of this node (as in node["a"]["b"] = x with "a" missing) reaches
        /// the empty base setter, so the value is dropped in this stub and only AsArray and AsBool
        /// attach anything; in SimpleJSON the lazy node makes an object holding that key and value
        /// and attaches it to its parent.
        /// </summary>
        public override JSONNode this[string key]
        {
            get { return new JSONLazyCreator(this, key); }
        }

        public override JSONArray AsArray
        {
            get
            {
                var array = new JSONArray();
                Attach(array);
                return array;
            }
        }

        public override bool AsBool
        {
            set { Attach(new JSONData(value)); }
        }

        internal override bool IsNull
        {
            get { return true; }
        }

        internal override void WriteTo(Utf8JsonWriter writer)
        {
            writer.WriteNullValue();
        }
    }
}
