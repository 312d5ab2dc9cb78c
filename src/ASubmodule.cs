/*
 * A named group of parameters under a random hex Id, and equality and hashing look only at that
 * Id. Copies hold what ParameterManager.Clone returns and get a new Id, and Clone then restores
 * the source Id, or an empty string if it was null. AddParameter forwards to the held manager.
 */
using System;


[Serializable]
public class ASubmodule
{
    public string Id;
    public string Name;
    public ParameterManager ParameterManager;

    public ASubmodule()
    {
        Id = Guid.NewGuid().ToString("N");
        Name = string.Empty;
        ParameterManager = new ParameterManager();
    }

    public ASubmodule(string name, ParameterManager parameterManager = null)
    {
        Id = Guid.NewGuid().ToString("N");
        // A null name becomes an empty string, so Name is set after construction.
        Name = name != null ? name.Clone() as string : string.Empty;
        ParameterManager = parameterManager != null ? parameterManager.Clone() : new ParameterManager();
    }

    //Deep copy constructor
    public ASubmodule(ASubmodule other)
    {
        Id = Guid.NewGuid().ToString("N");
        Name = other.Name != null ? other.Name.Clone() as string : string.Empty;
        ParameterManager = other.ParameterManager != null ? other.ParameterManager.Clone() : new ParameterManager();
    }

    public void AddParameter(string key, AParameter value)
    {
        // Forwards to the manager this submodule holds. When one was passed in, that is the value
        // returned by ParameterManager.Clone, not the caller's object.
        ParameterManager.AddParameter(key, value);
    }

    //Deep copy method keeping the same id
    public ASubmodule Clone()
    {
        var nSubmodule = new ASubmodule(this);
        if (nSubmodule != null) nSubmodule.Id = Id != null ? Id.Clone() as string : string.Empty;

        return nSubmodule;
    }

    #region Operator

    public static bool operator ==(ASubmodule _this, ASubmodule other)
    {
        if (ReferenceEquals(_this, null)) return ReferenceEquals(other, null);
        return _this.Equals(other);
    }

    public static bool operator !=(ASubmodule _this, ASubmodule other)
    {
        return !(_this == other);
    }

    #endregion

    #region Overrided methods

    public override bool Equals(object obj)
    {
        // The type check is exact, so a derived instance never equals a plain ASubmodule.
        if (obj == null || GetType() != obj.GetType()) return false;

        var s = obj as ASubmodule;

        return Id == s.Id;
    }

    public override int GetHashCode()
    {
        return Id.GetHashCode();
    }

    #endregion
}
