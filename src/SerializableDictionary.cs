using System;
using System.Collections.Generic;

/// <summary>
/// Generic dictionary base of the concrete dictionary types (DictionaryStringString,
/// DictionaryStringCommunicationParameter), which Unity needs to serialize a dictionary field.
/// Newtonsoft.Json writes and reads it as a plain JSON object.
/// </summary>
[Serializable]
public class SerializableDictionary<TKey, TValue> : Dictionary<TKey, TValue>
{
}
