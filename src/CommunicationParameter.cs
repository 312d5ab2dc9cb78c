using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// Where a communication parameter takes and gives its value: a UI control of the scene, or
/// methods of a script.
/// </summary>
public enum ParameterStatusType
{
    UI_COMPONENT,
    MONOBEHAVIOUR
}

/// <summary>
/// The kind of UI control of a UI_COMPONENT parameter. The first six are also the slots of
/// CommunicationParameter.UIComponents; the slider blocks use CommunicationParameter.Special.
/// </summary>
public enum ParameterUIComponentType
{
    INPUTFIELD,
    TEXT,
    DROPDOWN,
    TOGGLE,
    SWITCH,
    SLIDER,
    SLIDERBLOCK_Value,
    SLIDERBLOCK_Percentage
}

/// <summary>
/// Parameter of a communication module, bound to the scene element that holds its value.
/// </summary>
[Serializable]
public class CommunicationParameter : AParameter
{
    public ParameterStatusType StatusType;
    public ParameterUIComponentType UIType;
    // Indexed by UIType: 0 input field, 1 text, 2 dropdown, 3 toggle, 4 switch, 5 slider
    public List<Object> UIComponents;
    // Script of a MONOBEHAVIOUR parameter, with its setter (void, one object argument) and its
    // getter (returns object, with no argument or with ExportMethodIntParameter)
    public MonoBehaviour ScriptReference;
    public string ImportMethodName;
    public string ExportMethodName;
    public int ExportMethodIntParameter;
    public SliderBlock Special;

    /// <summary>
    /// Note the order: prefix comes before suffix, unlike AParameter's constructor.
    /// maxValue is the value's upper bound (100 for QuitManager's " %" scores); no member holds it
    /// and nothing reads it.
    /// </summary>
    public CommunicationParameter(Dictionary<string, string> name, ParameterStatusType statusType,
        ParameterUIComponentType uiType, object content, MonoBehaviour scriptReference, string importMethodName,
        string exportMethodName, List<Object> uiComponents, SliderBlock special, bool visibility, Type paramType,
        string prefix, string suffix, bool isDirector, int maxValue, int exportMethodIntParameter)
        : base(name, content, visibility, paramType, suffix, prefix, isDirector)
    {
        StatusType = statusType;
        UIType = uiType;
        UIComponents = uiComponents != null ? new List<Object>(uiComponents) : new List<Object>();
        ScriptReference = scriptReference;
        ImportMethodName = importMethodName != null ? importMethodName.Clone() as string : string.Empty;
        ExportMethodName = exportMethodName != null ? exportMethodName.Clone() as string : string.Empty;
        ExportMethodIntParameter = exportMethodIntParameter;
        Special = special;
    }
}
