/*
 * A named communication module whose parameters are keyed by string; the handler finds it by Name
 * and walks its parameters to read or fill components. No constructor leaves Name or Parameters
 * null: null input becomes an empty name and an empty dictionary, and the copy paths put the
 * entries into a new dictionary, so adding or removing keys on a copy leaves the source's
 * dictionary unchanged.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

[Serializable]
public class CommunicationModule
{
    #region Instance Variables
    // Le nom du module
    public string Name;
    // La liste des paramètres de communication du module
    public DictionaryStringCommunicationParameter Parameters;
    #endregion

    #region Instance Functions

    // Clone the current instance
    public CommunicationModule Clone()
    {
        // Clone goes through the copy constructor, which adds each parameter entry as it is, with
        // no per-parameter clone call.
        return new CommunicationModule(this);
    }
    #endregion

    #region Constructors and Destructors
    public CommunicationModule()
    {
        Name = string.Empty;
        Parameters = new DictionaryStringCommunicationParameter();
    }
    public CommunicationModule(string name, DictionaryStringCommunicationParameter parameters = null)
    {
        Name = name != null ? name.Clone() as string : string.Empty;

        Parameters = new DictionaryStringCommunicationParameter();
        if (parameters != null)
            foreach (KeyValuePair<string, CommunicationParameter> pair in parameters)
                Parameters.Add(pair.Key, pair.Value);
    }
    public CommunicationModule(CommunicationModule other)
    {
        Name = other.Name != null ? other.Name.Clone() as string : string.Empty;

        Parameters = new DictionaryStringCommunicationParameter();
        if (other.Parameters != null)
            foreach (KeyValuePair<string, CommunicationParameter> pair in other.Parameters)
                Parameters.Add(pair.Key, pair.Value);
    }
    #endregion
}
