// Stand-in for the JsonFx.Json library (JsonReader): Deserialize<T>(text) reads JSON into T. Objects fill
// a class's JsonMembers by name (unknown names are skipped), dictionaries or, for object, a
// Dictionary<string, object>; arrays fill arrays, lists or, for object, an object[]; numbers read as
// object become int when they fit, else long, else double. The text is parsed by System.Text.Json.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text.Json;

namespace JsonFx.Json
{
    public static class JsonReader
    {
        public static T Deserialize<T>(string json)
        {
            // Malformed text throws System.Text.Json's JsonException here, and a value that fits
            // no type throws FormatException or the conversion's own exception, whereas JsonFx
            // reports such errors as JsonDeserializationException.
            using (JsonDocument document = JsonDocument.Parse(json, new JsonDocumentOptions { AllowTrailingCommas = true }))
            {
                return (T)Read(document.RootElement, typeof(T));
            }
        }

        private static object Read(JsonElement element, Type type)
        {
            if (element.ValueKind == JsonValueKind.Null || element.ValueKind == JsonValueKind.Undefined)
            {
                return type.IsValueType && Nullable.GetUnderlyingType(type) == null ? Activator.CreateInstance(type) : null;
            }
            type = Nullable.GetUnderlyingType(type) ?? type;

            if (type == typeof(object))
            {
                return ReadUntyped(element);
            }
            if (type == typeof(string))
            {
                return element.ValueKind == JsonValueKind.String ? element.GetString() : element.GetRawText();
            }
            if (type.IsEnum)
            {
                return element.ValueKind == JsonValueKind.String
                    ? Enum.Parse(type, element.GetString(), true)
                    : Enum.ToObject(type, element.GetInt64());
            }
            if (type == typeof(bool) && element.ValueKind != JsonValueKind.String)
            {
                return element.GetBoolean();
            }
            if (type == typeof(DateTime))
            {
                return DateTime.Parse(element.GetString(), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
            }
            if (type.IsPrimitive || type == typeof(decimal))
            {
                string text = element.ValueKind == JsonValueKind.String ? element.GetString() : element.GetRawText();
                return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
            }
            if (element.ValueKind == JsonValueKind.Array)
            {
                return ReadList(element, type);
            }
            if (element.ValueKind == JsonValueKind.Object)
            {
                return ReadObject(element, type);
            }
            throw new FormatException("JSON " + element.ValueKind + " cannot be read as " + type);
        }

        private static object ReadUntyped(JsonElement element)
        {
            switch (element.ValueKind)
            {
                case JsonValueKind.Object:
                    var dictionary = new Dictionary<string, object>();
                    foreach (JsonProperty property in element.EnumerateObject())
                    {
                        dictionary[property.Name] = ReadUntyped(property.Value);
                    }
                    return dictionary;
                case JsonValueKind.Array:
                    var items = new List<object>();
                    foreach (JsonElement item in element.EnumerateArray())
                    {
                        items.Add(ReadUntyped(item));
                    }
                    return items.ToArray();
                case JsonValueKind.String:
                    return element.GetString();
                case JsonValueKind.Number:
                    int integer;
                    long longInteger;
                    if (element.TryGetInt32(out integer))
                    {
                        return integer;
                    }
                    if (element.TryGetInt64(out longInteger))
                    {
                        return longInteger;
                    }
                    return element.GetDouble();
                case JsonValueKind.True:
                    return true;
                case JsonValueKind.False:
                    return false;
                default:
                    return null;
            }
        }

        private static object ReadList(JsonElement element, Type type)
        {
            Type itemType = type.IsArray ? type.GetElementType() : ItemType(type);
            var items = new List<object>();
            foreach (JsonElement item in element.EnumerateArray())
            {
                items.Add(Read(item, itemType));
            }

            if (type.IsArray)
            {
                Array array = Array.CreateInstance(itemType, items.Count);
                for (int i = 0; i < items.Count; i++)
                {
                    array.SetValue(items[i], i);
                }
                return array;
            }

            Type listType = type.IsInterface || type.IsAbstract
                ? (itemType == typeof(object) && !type.IsGenericType ? typeof(ArrayList) : typeof(List<>).MakeGenericType(itemType))
                : type;
            object list = Activator.CreateInstance(listType, true);
            MethodInfo add = listType.GetMethod("Add", new[] { itemType });
            foreach (object item in items)
            {
                add.Invoke(list, new[] { item });
            }
            return list;
        }

        private static Type ItemType(Type type)
        {
            foreach (Type face in type.IsInterface ? Prepend(type, type.GetInterfaces()) : type.GetInterfaces())
            {
                if (face.IsGenericType && face.GetGenericTypeDefinition() == typeof(IEnumerable<>))
                {
                    return face.GetGenericArguments()[0];
                }
            }
            return typeof(object);
        }

        private static object ReadObject(JsonElement element, Type type)
        {
            Type dictionaryFace = DictionaryInterface(type);
            if (dictionaryFace != null || typeof(IDictionary).IsAssignableFrom(type))
            {
                Type keyType = dictionaryFace != null ? dictionaryFace.GetGenericArguments()[0] : typeof(object);
                Type valueType = dictionaryFace != null ? dictionaryFace.GetGenericArguments()[1] : typeof(object);
                Type concrete = !type.IsInterface ? type
                    : dictionaryFace != null ? typeof(Dictionary<,>).MakeGenericType(keyType, valueType) : typeof(Hashtable);
                var dictionary = (IDictionary)Activator.CreateInstance(concrete, true);
                foreach (JsonProperty property in element.EnumerateObject())
                {
                    dictionary[ReadKey(property.Name, keyType)] = Read(property.Value, valueType);
                }
                return dictionary;
            }

            object result = Activator.CreateInstance(type, true);
            List<MemberInfo> members = JsonMembers.Of(type);
            foreach (JsonProperty property in element.EnumerateObject())
            {
                MemberInfo member = members.Find(m => m.Name == property.Name)
                    ?? members.Find(m => string.Equals(m.Name, property.Name, StringComparison.OrdinalIgnoreCase));
                if (member != null)
                {
                    JsonMembers.Set(member, result, Read(property.Value, JsonMembers.TypeOf(member)));
                }
            }
            return result;
        }

        private static Type DictionaryInterface(Type type)
        {
            foreach (Type face in type.IsInterface ? Prepend(type, type.GetInterfaces()) : type.GetInterfaces())
            {
                if (face.IsGenericType && face.GetGenericTypeDefinition() == typeof(IDictionary<,>))
                {
                    return face;
                }
            }
            return null;
        }

        private static object ReadKey(string key, Type keyType)
        {
            if (keyType == typeof(string) || keyType == typeof(object))
            {
                return key;
            }
            if (keyType.IsEnum)
            {
                return Enum.Parse(keyType, key, true);
            }
            return Convert.ChangeType(key, keyType, CultureInfo.InvariantCulture);
        }

        private static Type[] Prepend(Type first, Type[] rest)
        {
            var all = new Type[rest.Length + 1];
            all[0] = first;
            rest.CopyTo(all, 1);
            return all;
        }
    }
}
