/// <summary>
/// Non-generic string-to-string dictionary; the handler stores parameter name maps in it.
/// </summary>
[System.Serializable]
public class DictionaryStringString : SerializableDictionary<string, string>
{
    public DictionaryStringString()
    {

    }
}
