using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.Json.Serialization.Metadata;
using UnityEngine;

/// <summary>
/// Keeps the player's GameData. The data is written as JSON, the same text that is uploaded to
/// Parse; the local copy is that JSON encrypted by Crypter, in a file in the persistent data folder.
/// The JSON holds every property that has a setter, whatever the setter's access, so the private
/// setters of GameData and StoredPlayer are read back too; read-only properties and [NonSerialized]
/// fields are left out. Enums are written by name.
/// </summary>
public static class DataSaver
{
    private const string LocalFileName = "GameData.dat";
    private const string BuildNumberResource = "BuildNumber";

    private static readonly JsonSerializerOptions JsonOptions = CreateJsonOptions();

    private static string LocalFilePath
    {
        get { return Path.Combine(Application.persistentDataPath, LocalFileName); }
    }

    /// <summary>
    /// The build number from the Resources text "BuildNumber", or "0" without it.
    /// </summary>
    public static string ReadBuildNumber()
    {
        var buildNumber = Resources.Load<TextAsset>(BuildNumberResource);
        return buildNumber != null ? buildNumber.text.Trim() : "0";
    }

    /// <summary>
    /// The local copy of the game data. Never null: with nothing saved, or a copy that cannot be
    /// read, a new GameData is given (an unreadable file is kept beside as ".bad").
    /// </summary>
    public static GameData LoadData(string gpgId)
    {
        var path = LocalFilePath;
        if (!File.Exists(path))
        {
            GameLogger.Log("No local game data, GPG id = " + gpgId);
            return new GameData();
        }

        try
        {
            var data = LoadDataFromJson(Crypter.Decrypt(File.ReadAllText(path)));
            if (data != null)
            {
                return data;
            }
        }
        catch (Exception e)
        {
            GameLogger.LogError("Local game data can't be read: " + e.Message);
        }

        File.Copy(path, path + ".bad", true);
        return new GameData();
    }

    public static GameData LoadDataFromJson(string json)
    {
        return JsonSerializer.Deserialize<GameData>(json, JsonOptions);
    }

    /// <summary>
    /// Writes the local copy and returns the JSON, for the upload to Parse.
    /// </summary>
    public static string SaveData(GameData data)
    {
        var json = JsonSerializer.Serialize(data, JsonOptions);

        var path = LocalFilePath;
        Directory.CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllText(path + ".tmp", Crypter.Encrypt(json));
        File.Move(path + ".tmp", path, true);

        return json;
    }

    private static JsonSerializerOptions CreateJsonOptions()
    {
        var resolver = new DefaultJsonTypeInfoResolver();
        resolver.Modifiers.Add(SelectStoredMembers);

        var options = new JsonSerializerOptions { TypeInfoResolver = resolver, IncludeFields = true };
        options.Converters.Add(new JsonStringEnumConverter());
        options.Converters.Add(new PlainObjectConverter());
        return options;
    }

    private static void SelectStoredMembers(JsonTypeInfo typeInfo)
    {
        if (typeInfo.Kind != JsonTypeInfoKind.Object)
        {
            return;
        }

        for (int i = typeInfo.Properties.Count - 1; i >= 0; i--)
        {
            var member = typeInfo.Properties[i];
            var property = member.AttributeProvider as PropertyInfo;
            var field = member.AttributeProvider as FieldInfo;

            if (property != null && property.GetSetMethod(true) == null)
            {
                typeInfo.Properties.RemoveAt(i);
            }
            else if (property != null && member.Set == null)
            {
                member.Set = (target, value) => property.SetValue(target, value);
            }
            else if (field != null && (field.IsNotSerialized || field.IsInitOnly))
            {
                typeInfo.Properties.RemoveAt(i);
            }
        }
    }

    /// <summary>
    /// Values typed object (purchase details, feature values) are read back as plain values: int
    /// (or long, double), string, bool, Dictionary&lt;string, object&gt; and List&lt;object&gt;.
    /// </summary>
    private class PlainObjectConverter : JsonConverter<object>
    {
        public override object Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            switch (reader.TokenType)
            {
                case JsonTokenType.Number:
                    int intValue;
                    long longValue;
                    if (reader.TryGetInt32(out intValue))
                    {
                        return intValue;
                    }

                    if (reader.TryGetInt64(out longValue))
                    {
                        return longValue;
                    }

                    return reader.GetDouble();
                case JsonTokenType.String:
                    return reader.GetString();
                case JsonTokenType.True:
                    return true;
                case JsonTokenType.False:
                    return false;
                case JsonTokenType.StartArray:
                    var list = new List<object>();
                    while (reader.Read() && reader.TokenType != JsonTokenType.EndArray)
                    {
                        list.Add(Read(ref reader, typeToConvert, options));
                    }

                    return list;
                case JsonTokenType.StartObject:
                    var dictionary = new Dictionary<string, object>();
                    while (reader.Read() && reader.TokenType != JsonTokenType.EndObject)
                    {
                        var key = reader.GetString();
                        reader.Read();
                        dictionary[key] = Read(ref reader, typeToConvert, options);
                    }

                    return dictionary;
                default:
                    return null;
            }
        }

        public override void Write(Utf8JsonWriter writer, object value, JsonSerializerOptions options)
        {
            JsonSerializer.Serialize(writer, value, value.GetType(), options);
        }
    }
}
