/*
 * A Unity asset that holds two CommunicationSettings objects, input and output. It fills them from
 * JSON text or from Clone of given settings, and writes them back out as JSON. Each CreateInstance
 * overload builds the object through ScriptableObject.CreateInstance and then calls the matching
 * Init, so Init is what sets the fields; the constructors call Init as well. File reads and writes
 * here use code page 1252. Static helpers export an object to a JSON file and import a file back
 * into a given Type, returning null when the JSON cannot be parsed.
 */
using System;
using System.IO;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;


[CreateAssetMenu(fileName = "CommunicationManager")]
[Serializable]
public class CommunicationManager : ScriptableObject
{
    public CommunicationSettings InputSettings;
    public CommunicationSettings OutputSettings;
    /// <summary>
    /// When true, serialized settings come out indented and the Deserialize methods log parse
    /// failures.
    /// </summary>
    public bool DebugMode;

    public CommunicationManager()
    {
        Init();
    }

    public CommunicationManager(string inputSettings)
    {
        Init(inputSettings);
    }

    public CommunicationManager(CommunicationSettings inputSettings)
    {
        Init(inputSettings);
    }

    public CommunicationManager(string inputSettings, string outputSettings)
    {
        Init(inputSettings, outputSettings);
    }

    public CommunicationManager(string inputSettings, CommunicationSettings outputSettings)
    {
        Init(inputSettings, outputSettings);
    }

    public CommunicationManager(CommunicationSettings inputSettings, CommunicationSettings outputSettings)
    {
        Init(inputSettings, outputSettings);
    }

    public CommunicationManager(CommunicationSettings inputSettings, string outputSettings)
    {
        Init(inputSettings, outputSettings);
    }

    //Deep copy constructor
    public CommunicationManager(CommunicationManager other)
    {
        Init(other);
    }

    public void Init()
    {
        // Resets to no settings. Every Init overload except the copy one also leaves DebugMode
        // false.
        InputSettings = null;
        OutputSettings = null;
        DebugMode = false;
    }

    public void Init(string inputSettings)
    {
        // Unlike DeserializeInputSettings, this overload logs a parse failure whatever DebugMode
        // is. In both cases InputSettings ends up null on failure.
        try
        {
            InputSettings = JsonConvert.DeserializeObject<CommunicationSettings>(inputSettings);
        }
        catch (JsonException e)
        {
            Debug.LogWarning("An error occured while deserializing input settings: " + e.Message);
            InputSettings = null;
        }

        OutputSettings = null;
        DebugMode = false;
    }

    public void Init(CommunicationSettings inputSettings)
    {
        // Stores the result of Clone rather than the argument itself, and null stays null.
        InputSettings = inputSettings != null ? inputSettings.Clone() : null;
        OutputSettings = null;
        DebugMode = false;
    }


    public void Init(string inputSettings, string outputSettings)
    {
        // DebugMode is reset only after these calls, so whether a parse failure is logged depends
        // on the value it held before Init.
        DeserializeInputSettings(inputSettings);
        DeserializeOutputSettings(outputSettings);
        DebugMode = false;
    }

    public void Init(string inputSettings, CommunicationSettings outputSettings)
    {
        DeserializeInputSettings(inputSettings);
        OutputSettings = outputSettings != null ? outputSettings.Clone() : null;
        DebugMode = false;
    }

    public void Init(CommunicationSettings inputSettings, CommunicationSettings outputSettings)
    {
        InputSettings = inputSettings != null ? inputSettings.Clone() : null;
        OutputSettings = outputSettings != null ? outputSettings.Clone() : null;
        DebugMode = false;
    }

    public void Init(CommunicationSettings inputSettings, string outputSettings)
    {
        InputSettings = inputSettings != null ? inputSettings.Clone() : null;
        DeserializeOutputSettings(outputSettings);
        DebugMode = false;
    }

    public void Init(CommunicationManager other)
    {
        // DebugMode is copied too, so the new instance formats and logs like its source.
        InputSettings = other.InputSettings != null ? other.InputSettings.Clone() : null;
        OutputSettings = other.OutputSettings != null ? other.OutputSettings.Clone() : null;
        DebugMode = other.DebugMode;
    }

    public static CommunicationManager CreateInstance()
    {
        // ScriptableObject.CreateInstance is used instead of new, and Init then sets the fields.
        var instance = CreateInstance<CommunicationManager>();
        instance.Init();
        return instance;
    }

    public static CommunicationManager CreateInstance(string inputSettings)
    {
        var instance = CreateInstance<CommunicationManager>();
        instance.Init(inputSettings);
        return instance;
    }

    public static CommunicationManager CreateInstance(CommunicationSettings inputSettings)
    {
        var instance = CreateInstance<CommunicationManager>();
        instance.Init(inputSettings);
        return instance;
    }

    public static CommunicationManager CreateInstance(string inputSettings, string outputSettings)
    {
        var instance = CreateInstance<CommunicationManager>();
        instance.Init(inputSettings, outputSettings);
        return instance;
    }

    public static CommunicationManager CreateInstance(string inputSettings, CommunicationSettings outputSettings)
    {
        var instance = CreateInstance<CommunicationManager>();
        instance.Init(inputSettings, outputSettings);
        return instance;
    }

    public static CommunicationManager CreateInstance(CommunicationSettings inputSettings,
        CommunicationSettings outputSettings)
    {
        var instance = CreateInstance<CommunicationManager>();
        instance.Init(inputSettings, outputSettings);
        return instance;
    }

    public static CommunicationManager CreateInstance(CommunicationSettings inputSettings, string outputSettings)
    {
        var instance = CreateInstance<CommunicationManager>();
        instance.Init(inputSettings, outputSettings);
        return instance;
    }

    public static CommunicationManager CreateInstance(CommunicationManager other)
    {
        var instance = CreateInstance<CommunicationManager>();
        instance.Init(other);
        return instance;
    }

    public static void SetLastWriteFile(string path, DateTime lastWriteTime)
    {
        // Does nothing when no file exists at path.
        if (File.Exists(path)) File.SetLastWriteTime(path, lastWriteTime);
    }

    public static string ReadDataFromFile(string filepath)
    {
        // Uses the same 1252 encoding as every write in this class, so text written here reads
        // back unchanged.
        return File.ReadAllText(filepath, Encoding.GetEncoding(1252));
    }

    public string SerializeInputSettings(string filepath)
    {
        // A null InputSettings serializes to the text "null". The indented form is built in both
        // modes but returned only in DebugMode.
        var json = JsonConvert.SerializeObject(InputSettings);

        var beautifyJSON = JToken.Parse(json).ToString(Newtonsoft.Json.Formatting.Indented);

        if (DebugMode)
        {
            // A null or empty path skips the file write, but the JSON is returned either way.
            if (filepath != null && filepath != string.Empty)
                File.WriteAllText(filepath, beautifyJSON, Encoding.GetEncoding(1252));
            return beautifyJSON;
        }

        if (filepath != null && filepath != string.Empty) File.WriteAllText(filepath, json, Encoding.GetEncoding(1252));
        return json;
    }

    public string SerializeOutputSettings(string filepath)
    {
        // Same flow as SerializeInputSettings, applied to OutputSettings.
        var json = JsonConvert.SerializeObject(OutputSettings);

        var beautifyJSON = JToken.Parse(json).ToString(Newtonsoft.Json.Formatting.Indented);

        if (DebugMode)
        {
            if (filepath != null && filepath != string.Empty)
                File.WriteAllText(filepath, beautifyJSON, Encoding.GetEncoding(1252));
            return beautifyJSON;
        }

        if (filepath != null && filepath != string.Empty) File.WriteAllText(filepath, json, Encoding.GetEncoding(1252));
        return json;
    }

    public CommunicationSettings DeserializeInputSettings(string json)
    {
        try
        {
            // Only JsonException is caught. On failure the field is set to null and that null is
            // returned, so callers can test the return value.
            InputSettings = JsonConvert.DeserializeObject<CommunicationSettings>(json);
        }
        catch (JsonException e)
        {
            if (DebugMode)
                Debug.LogWarning("An error occured while deserializing input settings: " + e.Message);
            InputSettings = null;
        }

        return InputSettings;
    }

    public CommunicationSettings DeserializeOutputSettings(string json)
    {
        try
        {
            OutputSettings = JsonConvert.DeserializeObject<CommunicationSettings>(json);
        }
        catch (JsonException e)
        {
            if (DebugMode)
                Debug.LogWarning("An error occured while deserializing output settings: " + e.Message);
            OutputSettings = null;
        }

        return OutputSettings;
    }


    /// <summary>
    /// beautifyJSON chooses indented over compact text. The file at filepath is written in both
    /// cases, and the written text is returned.
    /// </summary>
    public static string ExportClass(string filepath, object obj, bool beautifyJSON = false)
    {
        var json = JsonConvert.SerializeObject(obj);

        var customJSON = JToken.Parse(json).ToString(Newtonsoft.Json.Formatting.Indented);

        if (!beautifyJSON)
        {
            File.WriteAllText(filepath, json, Encoding.GetEncoding(1252));
            return json;
        }

        File.WriteAllText(filepath, customJSON, Encoding.GetEncoding(1252));
        return customJSON;
    }

    public static object ImportClass(string filepath, Type type, bool debugMode = false)
    {
        // Errors while reading the file are not caught here; only parse errors turn into null.
        var json = ReadDataFromFile(filepath);

        try
        {
            // The result is also null when the file holds the JSON literal null.
            return JsonConvert.DeserializeObject(json, type);
        }
        catch (JsonException e)
        {
            if (debugMode)
                Debug.LogWarning("An error occured while deserializing the JSON contained into '" + filepath + "': " +
                                 e.Message);
            return null;
        }
    }
    
    public static object ImportEncryptedClass(string filepath, Type type, bool debugMode = false)
    {
        var encryptedJson = ReadDataFromFile(filepath);

        const string Key = "<DECRYPTION_KEY>";
        try
        {
            // The file text and the constant key are passed to Language.Decrypt, and its result is
            // parsed into type. Only JsonException is caught, so any other exception from this
            // line propagates.
            return JsonConvert.DeserializeObject(I2.Loc.Language.Decrypt(encryptedJson, Key), type);
        }
        catch (JsonException e)
        {
            if (debugMode)
                Debug.LogWarning("An error occured while deserializing the JSON contained into '" + filepath + "': " +
                                 e.Message);
            return null;
        }
    }
    
    //Deep copy method
    public CommunicationManager Clone()
    {
        // Goes through CreateInstance(CommunicationManager), so the copy holds cloned settings and
        // the same DebugMode.
        return CreateInstance(this);
    }
}
