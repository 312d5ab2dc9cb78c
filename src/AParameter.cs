/*
 * Holds one parameter: a map of names by key, a Content value of any type, display prefix and
 * suffix, flags, and a random hex Id. Identity rests on Id alone, because Equals, ==, != and
 * GetHashCode look only at Id. The copy constructor draws a new Id, so its result is unequal to
 * the source. Clone puts the source Id back, so its result compares equal.
 */
using System;
using System.Collections.Generic;


[Serializable]
public class AParameter
{
    [Serializable]
    public enum Type
    {
        /// <summary>
        /// The values are distinct bits, so they can be combined with |. The default used below,
        /// INPARAMETER | OUTPARAMETER | RESULTPARAMETER, is 1 | 2 | 4 = 7.
        /// </summary>
        INPARAMETER = 1,

        OUTPARAMETER = 2,

        RESULTPARAMETER = 4
    }

    public string Id;
    public Dictionary<string, string> Name;
    public object Content;
    public bool Visibility;
    public Type ParamType;
    public string Suffix;
    public string Prefix;
    public bool IsDirector;

    public AParameter()
    {
        // ToString("N") gives the 32 hex digits with no hyphens.
        Id = Guid.NewGuid().ToString("N");
        Name = new Dictionary<string, string>();
        Content = null;
        Visibility = true;
        ParamType = Type.INPARAMETER | Type.OUTPARAMETER | Type.RESULTPARAMETER;
        Suffix = string.Empty;
        Prefix = string.Empty;
        IsDirector = false;
    }

    public AParameter(Dictionary<string, string> name, object content = null, bool visibility = true,
        Type paramType = Type.INPARAMETER | Type.OUTPARAMETER | Type.RESULTPARAMETER, string suffix = "",
        string prefix = "", bool isDirector = false)
    {
        Id = Guid.NewGuid().ToString("N");
        // The new map keeps the source's comparer and is filled entry by entry, so later adds or
        // removes on the caller's dictionary do not reach this parameter. A null name gives an
        // empty map.
        Name = name != null ? new Dictionary<string, string>(name.Count, name.Comparer) : new Dictionary<string, string>();
        if (name != null)
            foreach (var item in name)
                Name.Add(item.Key,
                    item.Value.Clone() as string);

        Content = content;
        Visibility = visibility;
        ParamType = paramType;
        Suffix = suffix != null ? suffix.Clone() as string : string.Empty;
        Prefix = prefix != null ? prefix.Clone() as string : string.Empty;
        IsDirector = isDirector;
    }

    //Deep copy constructor
    public AParameter(AParameter other)
    {
        Id = Guid.NewGuid().ToString("N");
        Name = other.Name != null ? new Dictionary<string, string>(other.Name.Count, other.Name.Comparer) : new Dictionary<string, string>();
        if (other.Name != null)
            foreach (var item in other.Name)
                Name.Add(item.Key,
                    item.Value.Clone() as string);

        // Content is assigned as it is, so the copy and the source refer to the same object.
        Content = other.Content;
        Visibility = other.Visibility;
        ParamType = other.ParamType;
        Suffix = other.Suffix != null ? other.Suffix.Clone() as string : string.Empty;
        Prefix = other.Prefix != null ? other.Prefix.Clone() as string : string.Empty;
        IsDirector = other.IsDirector;
    }

    //Deep copy method keeping the same id
    public AParameter Clone()
    {
        var nParameter = new AParameter(this);
        // nParameter cannot be null here. Restoring the Id makes the result equal to this
        // parameter, and a null Id is replaced by a fresh one.
        if (nParameter != null) nParameter.Id = Id != null ? Id.Clone() as string : Guid.NewGuid().ToString("N");

        return nParameter;
    }

    #region Operator

    public static bool operator ==(AParameter _this, AParameter other)
    {
        // Null on the left is handled without calling Equals, and two nulls are equal.
        if (ReferenceEquals(_this, null)) return ReferenceEquals(other, null);
        return _this.Equals(other);
    }

    public static bool operator !=(AParameter _this, AParameter other)
    {
        return !(_this == other);
    }

    #endregion

    #region Overrided methods

    public override bool Equals(object obj)
    {
        // The runtime types must match exactly, so a derived instance never equals a plain
        // AParameter with the same Id.
        if (obj == null || GetType() != obj.GetType()) return false;

        var p = obj as AParameter;

        return Id == p.Id;
    }

    public override int GetHashCode()
    {
        return Id.GetHashCode();
    }

    #endregion
}
