/*
 * Concrete dictionary type that maps module parameters by string key.
 */
using System;
using UnityEngine;

[Serializable]
public class DictionaryStringCommunicationParameter : SerializableDictionary<string, CommunicationParameter>
{

}
