using System;

/// <summary>
/// Parameters of the current session, as exchanged with GP in Input.json and Output.json.
/// </summary>
[Serializable]
public class SessionParametersManager
{
    public ParameterManager ParameterManager;

    public SessionParametersManager()
    {
        ParameterManager = new ParameterManager();
    }

    //Deep copy constructor
    public SessionParametersManager(SessionParametersManager other)
    {
        ParameterManager = other.ParameterManager != null ? other.ParameterManager.Clone() : new ParameterManager();
    }

    //Deep copy method
    public SessionParametersManager Clone()
    {
        return new SessionParametersManager(this);
    }
}

/// <summary>
/// Settings of CommunicationSettings: the session's parameters.
/// </summary>
[Serializable]
public class SettingsManager
{
    public SessionParametersManager SessionParametersManager;

    public SettingsManager()
    {
        SessionParametersManager = new SessionParametersManager();
    }

    //Deep copy constructor
    public SettingsManager(SettingsManager other)
    {
        SessionParametersManager = other.SessionParametersManager != null ? other.SessionParametersManager.Clone() : new SessionParametersManager();
    }

    //Deep copy method
    public SettingsManager Clone()
    {
        return new SettingsManager(this);
    }
}
