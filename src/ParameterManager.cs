using System;
using System.Collections.Generic;

/// <summary>
/// Parameters keyed by name. Clone copies every parameter, each keeping its Id.
/// </summary>
[Serializable]
public class ParameterManager
{
    public Dictionary<string, AParameter> Parameters;

    public ParameterManager()
    {
        Parameters = new Dictionary<string, AParameter>();
    }

    //Deep copy constructor
    public ParameterManager(ParameterManager other)
    {
        Parameters = other.Parameters != null ? new Dictionary<string, AParameter>(other.Parameters.Count, other.Parameters.Comparer) : new Dictionary<string, AParameter>();
        if (other.Parameters != null)
            foreach (var item in other.Parameters)
                Parameters.Add(item.Key, item.Value != null ? item.Value.Clone() : null);
    }

    // Like Dictionary.Add, an existing key throws
    public void AddParameter(string key, AParameter value)
    {
        Parameters.Add(key, value);
    }

    //Deep copy method
    public ParameterManager Clone()
    {
        return new ParameterManager(this);
    }
}
