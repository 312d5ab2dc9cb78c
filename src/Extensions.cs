using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Extension methods used by the communication SDK.
/// </summary>
public static class Extensions
{
    // Copy of the list
    public static List<string> Clone(this List<string> list)
    {
        return new List<string>(list);
    }

    /// <summary>
    /// Methods of the script's type with exactly this return type and these parameter types; null
    /// paramTypes means no parameters.
    /// </summary>
    public static List<MethodInfo> GetMethods(this MonoBehaviour script, Type returnType, Type[] paramTypes, BindingFlags flags)
    {
        Type[] types = paramTypes ?? Type.EmptyTypes;
        return script.GetType().GetMethods(flags)
            .Where(x => x.ReturnType == returnType && x.GetParameters().Select(p => p.ParameterType).SequenceEqual(types))
            .ToList();
    }
}
