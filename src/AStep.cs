/*
 * Wraps a ParameterManager under a random hex Id, and equality and hashing use the Id only.
 * Building from a manager or from another step stores what ParameterManager.Clone returns and
 * draws a new Id. Clone then copies the source Id back, or an empty string if it was null.
 */
using System;


[Serializable]
public class AStep
{
    public string Id;

    public ParameterManager ParameterManager;

    public AStep()
    {
        Id = Guid.NewGuid().ToString("N");
        ParameterManager = new ParameterManager();
    }

    public AStep(ParameterManager parameterManager)
    {
        Id = Guid.NewGuid().ToString("N");
        // A null argument gives a newly constructed manager, so ParameterManager is set after
        // every constructor.
        ParameterManager = parameterManager != null ? parameterManager.Clone() : new ParameterManager();
    }

    //Deep copy constructor
    public AStep(AStep other)
    {
        Id = Guid.NewGuid().ToString("N");
        ParameterManager = other.ParameterManager != null ? other.ParameterManager.Clone() : new ParameterManager();
    }

    //Deep copy method keeping the same id
    public AStep Clone()
    {
        var nStep = new AStep(this);
        if (nStep != null) nStep.Id = Id != null ? Id.Clone() as string : string.Empty;

        return nStep;
    }

    #region Operator

    public static bool operator ==(AStep _this, AStep other)
    {
        if (ReferenceEquals(_this, null)) return ReferenceEquals(other, null);
        return _this.Equals(other);
    }

    public static bool operator !=(AStep _this, AStep other)
    {
        return !(_this == other);
    }

    #endregion

    #region Overrided methods

    public override bool Equals(object obj)
    {
        if (obj == null || GetType() != obj.GetType()) return false;

        var s = obj as AStep;

        return Id == s.Id;
    }

    public override int GetHashCode()
    {
        return Id.GetHashCode();
    }

    #endregion
}
