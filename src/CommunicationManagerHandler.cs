/*
 * Moves communication parameter values between scene UI components or scripts and JSON settings
 * files, and only acts while a gp.lock file sits in the folder above the data path. On Start, the
 * first handler creates the shared CommunicationManager and loads Input.json if it exists; every
 * handler then pushes the stored values into the selected module's components. RefreshInputFile
 * and RefreshOutputFile go the other way: _RefreshDataFromLocalSettings rebuilds a settings
 * object's parameter dictionary from the selected module's live components, and the result is
 * written to Input.json or Output.json. A stored parameter is paired with a module parameter by
 * the module name before ';' and by the parameter's "French" name.
 */
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System.Reflection;
using System.IO;
using UnityEngine.UI;
using UnityEngine.Events;

/// <summary>
/// Modules are looked up by Name, and the first match wins, so the order of CommunicationModules
/// decides which of two same-named modules is used.
/// </summary>
public class CommunicationManagerHandler : MonoBehaviour
{
    #region Instance Management
    // Instance dans la scène
    public static CommunicationManager CommunicationManagerInstance { get; private set; }
    #endregion

    #region Instance Variables
    // La liste des modules de communications accessibles depuis l'instance principale
    public List<CommunicationModule> CommunicationModules;
    /// <summary>
    /// This is optional. When it is set, the toggles under its first panel and its first dropdown
    /// supply the ';' suffix appended to the selected module name.
    /// </summary>
    public ModuleSettingsChecker ModuleSettingsChecker;
    #endregion

    #region Instance Functions

    // Refresh data in output settings based on local scene settings
    private void _RefreshDataFromLocalSettings(CommunicationSettings settings, bool refreshSelectedModuleName = true)
    {
        if (CommunicationModules == null || settings == null)
            return;

        // Get current module
        string selectedModule = settings.SelectedModule.Split(';')[0];
        CommunicationModule module = CommunicationModules.Find(x => x.Name == selectedModule);

        // An unknown or empty selected name falls back to the first module. With no modules at
        // all, nothing is refreshed.
        if (module == null && CommunicationModules != null && CommunicationModules.Count > 0)
        {
            selectedModule = CommunicationModules[0].Name;
            module = CommunicationModules.Find(x => x.Name == selectedModule);
        }
        if (module == null)
            return;

        // Only RefreshInputFile passes true here. RefreshOutputFile passes false so the output
        // keeps the name it copied from Input.json.
        if (refreshSelectedModuleName)
        {
            string suffixModuleName = string.Empty;
            if (ModuleSettingsChecker != null)
            {
                if (ModuleSettingsChecker.panels.Length > 0)
                {
                    // Each toggle that is on overwrites the suffix, so the last one in child order
                    // wins; e.g. children A (off) and B (on) give ";B". Children without a Toggle
                    // are skipped.
                    foreach (Transform toggleTransform in ModuleSettingsChecker.panels[0].transform)
                    {
                        Debug.Log(toggleTransform.name + " " + (toggleTransform.GetComponent<Toggle>() != null && toggleTransform.GetComponent<Toggle>().isOn));
                        if (toggleTransform.GetComponent<Toggle>() != null)
                            if(toggleTransform.GetComponent<Toggle>().isOn)
                                suffixModuleName = ";" + toggleTransform.gameObject.name;
                    }
                }
                // A dropdown, if present, replaces whatever the toggles chose with its selected
                // index, e.g. ";2".
                if (ModuleSettingsChecker.dropdowns.Length > 0)
                {
                    suffixModuleName = ";" + ModuleSettingsChecker.dropdowns[0].GetComponent<Dropdown>().value;
                }

            }

            // The possibly fallen-back name is used here, so an unknown selection is rewritten as
            // the first module's name plus the suffix. With no checker the suffix is empty and
            // only the name remains.
            settings.SelectedModule = (selectedModule != null ? selectedModule.Clone() as string : string.Empty) + suffixModuleName;
        }

        // Refresh dynamic parameters
        settings.Settings.SessionParametersManager.ParameterManager.Parameters.Clear();
        SessionParametersManager sessionParamManager = settings.Settings.SessionParametersManager;
        // The dictionary was just cleared, so after this loop it holds only the selected module's
        // parameters that have a "French" name, with nothing left from an earlier selection or
        // file.
        foreach (KeyValuePair<string, CommunicationParameter> pair in module.Parameters)
        {
            CommunicationParameter value = pair.Value;
            // A null entry in the module's dictionary produces no stored parameter.
            if (value == null)
                continue;

            

            // Convert dictionary of string to dictionary of string with others key
            var valueName = new DictionaryStringString();
            // The name map is copied key by key into a new dictionary, so the stored AParameter
            // does not share its name dictionary with the module's parameter.
            if (value != null)
            {
                foreach (KeyValuePair<string, string> pairName in value.Name)
                {
                    valueName.Add(pairName.Key.Clone() as string, pairName.Value.Clone() as string);
                }
            }

            // Entries are keyed by their "French" name. A parameter with no "French" name is
            // skipped.
            if (!value.Name.ContainsKey("French"))
                continue;
            // This adds or replaces the entry with null content, and the switch below fills
            // Content from the live component or script. A later module parameter with the same
            // "French" name overwrites an earlier one.
            sessionParamManager.ParameterManager.Parameters[pair.Value.Name["French"]] =
                new AParameter(valueName, null, pair.Value.Visibility, pair.Value.ParamType, pair.Value.Suffix, pair.Value.Prefix, pair.Value.IsDirector);

            switch (value.StatusType)
            {
                case ParameterStatusType.UI_COMPONENT:
                    // UIComponents is read at a fixed slot per type: 0 input field, 1 text, 2
                    // dropdown, 3 toggle, 4 switch, 5 slider. The two slider-block types read
                    // Special instead.
                    switch (value.UIType)
                    {
                        case ParameterUIComponentType.INPUTFIELD:
                            InputField inputField = value.UIComponents[0] as InputField;

                            if (inputField != null && 
                                sessionParamManager.ParameterManager.Parameters.ContainsKey(pair.Value.Name["French"]))
                            {
                                // An empty "Note de confort" field removes that entry entirely, so
                                // it is absent from the written file rather than stored as an
                                // empty string.
                                if(inputField.text == string.Empty && pair.Value.Name["French"] == "Note de confort")
                                    sessionParamManager.ParameterManager.Parameters.Remove("Note de confort");
                                else 
                                    sessionParamManager.ParameterManager.Parameters[pair.Value.Name["French"]].Content = inputField.text;
                            }
            

                            break;
                        case ParameterUIComponentType.TEXT:
                            Text textField = value.UIComponents[1] as Text;

                            if (textField != null)
                                if (sessionParamManager.ParameterManager.Parameters.ContainsKey(pair.Value.Name["French"]))
                                    sessionParamManager.ParameterManager.Parameters[pair.Value.Name["French"]].Content = textField.text;

                            break;
                        case ParameterUIComponentType.DROPDOWN:
                            Dropdown dropdown = value.UIComponents[2] as Dropdown;

                            if (dropdown != null)
                            {
                                if (sessionParamManager.ParameterManager.Parameters.ContainsKey(pair.Value.Name["French"]))
                                {
                                    List<string> options = new List<string>();
                                    for (int i = 0; i < dropdown.options.Count; i++)
                                    {
                                        options.Add(dropdown.options[i].text);
                                    }

                                    // Content stores the selected index together with every option
                                    // text. The DropdownInfo constructor resets an out-of-range
                                    // index to 0, or to -1 when there are no options.
                                    sessionParamManager.ParameterManager.Parameters[pair.Value.Name["French"]].Content = new DropdownInfo(dropdown.value, options);
                                }
                            }
                            break;
                        case ParameterUIComponentType.TOGGLE:
                            Toggle toggle = value.UIComponents[3] as Toggle;

                            if (toggle != null)
                                if (sessionParamManager.ParameterManager.Parameters.ContainsKey(pair.Value.Name["French"]))
                                    sessionParamManager.ParameterManager.Parameters[pair.Value.Name["French"]].Content = toggle.isOn;
                            break;

                        case ParameterUIComponentType.SWITCH:
                            Switch switchField = value.UIComponents[4] as Switch;

                            if (switchField != null)
                                if (sessionParamManager.ParameterManager.Parameters.ContainsKey(pair.Value.Name["French"]))
                                    sessionParamManager.ParameterManager.Parameters[pair.Value.Name["French"]].Content = switchField.isOn;
                            break;

                        case ParameterUIComponentType.SLIDER:
                            Slider sliderField = value.UIComponents[5] as Slider;

                            // SliderInfo keeps the minimum, maximum, current value and the
                            // whole-numbers flag, the same four fields that
                            // ImportInputValuesToModule writes back.
                            if (sliderField != null)
                                if (sessionParamManager.ParameterManager.Parameters.ContainsKey(pair.Value.Name["French"]))
                                    sessionParamManager.ParameterManager.Parameters[pair.Value.Name["French"]].Content = new SliderInfo(sliderField.minValue, sliderField.maxValue, sliderField.value, sliderField.wholeNumbers);
                            break;

                        case ParameterUIComponentType.SLIDERBLOCK_Value:
                            // For a slider block, the bounds and value are read through its
                            // getters rather than from its inner slider; only the whole-numbers
                            // flag comes from the slider itself.
                            SliderBlock sliderFieldBlock = value.Special;

                            if (sliderFieldBlock != null)
                                if (sessionParamManager.ParameterManager.Parameters.ContainsKey(pair.Value.Name["French"]))
                                    sessionParamManager.ParameterManager.Parameters[pair.Value.Name["French"]].Content = new SliderInfo(sliderFieldBlock.GetMinValue(), sliderFieldBlock.GetMaxValue(), sliderFieldBlock.GetValue(), sliderFieldBlock.slider.wholeNumbers);
                            break;

                        case ParameterUIComponentType.SLIDERBLOCK_Percentage:
                            SliderBlock sliderPercentageFieldBlock = value.Special;

                            // This stores the percentage bounds and percentage instead of raw
                            // values. Unlike the other cases, a missing block is logged as an
                            // error rather than skipped silently.
                            if (sliderPercentageFieldBlock != null && sessionParamManager.ParameterManager.Parameters.ContainsKey(pair.Value.Name["French"]))
                                sessionParamManager.ParameterManager.Parameters[pair.Value.Name["French"]].Content = new SliderInfo(sliderPercentageFieldBlock.GetMinPercentageValue(), sliderPercentageFieldBlock.GetMaxPercentageValue(), sliderPercentageFieldBlock.GetPercentage(), sliderPercentageFieldBlock.slider.wholeNumbers);
                            else
                                Debug.LogError("Can't create " + pair.Value.Name["French"] + " : null = " + (sliderPercentageFieldBlock == null));
                            break;
                        default:
                            break;
                    }

                    break;
                case ParameterStatusType.MONOBEHAVIOUR:

                    // Unlike the UI cases, the result is assigned by key without a ContainsKey
                    // check.
                    if (value.ScriptReference)
                    {
                        // The first lookup passes null parameter types and the second a single
                        // int, both with return type object. The first one found is invoked, and
                        // its return value becomes Content; if neither exists, Content stays null.
                        MethodInfo dynamicMethodVoid = GetMethodInfoFromName(value.ScriptReference, value.ExportMethodName, typeof(object), null, BindingFlags.Instance | BindingFlags.Public);
                        MethodInfo dynamicMethodInt = GetMethodInfoFromName(value.ScriptReference, value.ExportMethodName, typeof(object), new Type[] { typeof(int) }, BindingFlags.Instance | BindingFlags.Public);

                        if (dynamicMethodVoid != null)
                        {
                            object result = dynamicMethodVoid.Invoke(value.ScriptReference, new object[] { });
                            sessionParamManager.ParameterManager.Parameters[pair.Value.Name["French"]].Content = result;
                        }
                        else if (dynamicMethodInt != null)
                        {
                            object result = dynamicMethodInt.Invoke(value.ScriptReference, new object[] { value.ExportMethodIntParameter });
                            sessionParamManager.ParameterManager.Parameters[pair.Value.Name["French"]].Content = result;
                        }
                    }

                    break;
            }
        }
    }

    // Refresh input file using input settings
    // If file doesn't exist then it's created
    // The current settings refresh data
    public void RefreshInputFile()
    {
        // This does nothing unless gp.lock exists in the parent of the data folder. The same check
        // gates RefreshOutputFile and ImportInputValuesToModule.
        if (File.Exists(Application.dataPath + "/../gp.lock") == true)
        {
            // Passing true rebuilds SelectedModule with the current suffix before the settings are
            // written back over Input.json.
            _RefreshDataFromLocalSettings(CommunicationManagerInstance.InputSettings, true);

            CommunicationManagerInstance.SerializeInputSettings(Application.dataPath + "/../Input.json");
        }
    }

    // Refresh output file using the current local settings
    // If file doesn't exist it's created
    public void RefreshOutputFile()
    {
        Debug.Log("in the refresh output");
        if (File.Exists(Application.dataPath + "/../gp.lock") == true)
        {
            // Input.json is re-read first because the output takes its selected module and patient
            // from the input settings.
            CommunicationManagerInstance.InputSettings = CommunicationManager.ImportClass(Application.dataPath + "/../Input.json", typeof(CommunicationSettings), false) as CommunicationSettings;
            // A fresh settings object is used, so the output holds only the copied names and the
            // parameters refreshed below.
            CommunicationManagerInstance.OutputSettings = new CommunicationSettings();
            CommunicationManagerInstance.OutputSettings.SelectedModule = CommunicationManagerInstance.InputSettings.SelectedModule != null ? CommunicationManagerInstance.InputSettings.SelectedModule.Clone() as string : string.Empty;
            CommunicationManagerInstance.OutputSettings.SelectedPatient = CommunicationManagerInstance.InputSettings.SelectedPatient != null ? CommunicationManagerInstance.InputSettings.SelectedPatient.Clone() as string : string.Empty;
 
            // Passing false keeps the copied SelectedModule, suffix included, instead of
            // rebuilding it from the current toggles.
            _RefreshDataFromLocalSettings(CommunicationManagerInstance.OutputSettings, false);

            CommunicationManagerInstance.SerializeOutputSettings(Application.dataPath + "/../Output.json");
        }
    }

    // Get method info from a given script by its name using reflection
    public MethodInfo GetMethodInfoFromName(MonoBehaviour scriptReference, string methodName, Type returnType, Type[] paramTypes, BindingFlags flags)
    {
        // Get all methods with the specified parameters and return type
        List<MethodInfo> methodInfos = scriptReference.GetMethods(returnType, paramTypes, flags);

        // Find the first in the list that match the given method name
        return methodInfos.Find(x => x.Name == methodName);
    }

    // Import values given dynamically thanks to methods references
    public void ImportInputValuesToModule()
    {
        // The method returns early when the lock file, the module list, the manager or its
        // InputSettings is missing.
        if (File.Exists(Application.dataPath + "/../gp.lock") == false || CommunicationModules == null || CommunicationManagerInstance == null || CommunicationManagerInstance.InputSettings == null)
            return;

        // Get the communication module matching the selected module
        CommunicationModule communicationModule = null;
        for (int i = 0; i < CommunicationModules.Count; i++)
        {
            Debug.Log(CommunicationModules[i].Name + " X " + CommunicationManagerInstance.InputSettings.SelectedModule);
            // Only the module part before ';' is compared. The first module with that name is
            // used, and nothing is imported if none matches.
            if (CommunicationModules[i].Name == CommunicationManagerInstance.InputSettings.SelectedModule.Split(';')[0])
            {
                communicationModule = CommunicationModules[i];
                break;
            }
        }
        if (communicationModule == null)
            return;

        Debug.Log("Import values");
        Dictionary<string, AParameter> parameters = CommunicationManagerInstance.InputSettings.Settings.SessionParametersManager.ParameterManager.Parameters;
        // Every stored parameter is checked against every module parameter, so each stored value
        // reaches every module parameter that has the same "French" name.
        foreach (KeyValuePair<string, AParameter> pair1 in parameters)
        {
            foreach (KeyValuePair<string, CommunicationParameter> pair2 in communicationModule.Parameters)
            {
                CommunicationParameter comParam = pair2.Value;
                if (comParam == null)
                    continue;

                // The stored side is indexed by "French" without a ContainsKey check, so each
                // stored AParameter is expected to carry that key, as
                // _RefreshDataFromLocalSettings only stores parameters that do.
                if (!comParam.Name.ContainsKey("French") || comParam.Name["French"] != pair1.Value.Name["French"])
                    continue;

                switch (comParam.StatusType)
                {
                    case ParameterStatusType.UI_COMPONENT:
                        switch (comParam.UIType)
                        {
                            case ParameterUIComponentType.INPUTFIELD:
                                InputField inputField = comParam.UIComponents[0] as InputField;

                                if (inputField != null)
                                {
                                    // Content that is not a string leaves the current text as it
                                    // is. The toggle and switch cases do the same for content that
                                    // is not a bool.
                                    inputField.text = pair1.Value.Content is string ? pair1.Value.Content as string : inputField.text;
                                }


                                break;
                            case ParameterUIComponentType.TEXT:
                                Text textField = comParam.UIComponents[1] as Text;

                                if (textField != null)
                                {
                                    textField.text = (pair1.Value.Content is string ? pair1.Value.Content as string : textField.text);
                                }

                                break;
                            case ParameterUIComponentType.DROPDOWN:
                                Dropdown dropdown = comParam.UIComponents[2] as Dropdown;

                                // Dropdown and slider contents are expected as JObject, having
                                // been read from JSON, and are converted with ToObject. Content of
                                // any other type is ignored.
                                JObject jObject1 = pair1.Value.Content as JObject;
                                if (jObject1 != null)
                                {
                                    DropdownInfo dropdownInfo = jObject1.ToObject<DropdownInfo>();
                                    if (dropdownInfo != null && dropdown != null)
                                    {
                                        // Only the selected index is restored; the stored option
                                        // texts are not applied to the dropdown.
                                        dropdown.value = dropdownInfo.IndexSelected;
                                    }
                                }
                                break;
                            case ParameterUIComponentType.TOGGLE:
                                Toggle toggle = comParam.UIComponents[3] as Toggle;

                                if (toggle != null)
                                    toggle.isOn = pair1.Value.Content is bool ? (bool)pair1.Value.Content : toggle.isOn;
                                break;

                            case ParameterUIComponentType.SWITCH:
                                Switch switchField = comParam.UIComponents[4] as Switch;

                                if (switchField != null)
                                    switchField.isOn = pair1.Value.Content is bool ? (bool)pair1.Value.Content : switchField.isOn;
                                break;

                            case ParameterUIComponentType.SLIDER:
                                Slider sliderField = comParam.UIComponents[5] as Slider;

                                JObject jObject2 = pair1.Value.Content as JObject;
                                if (jObject2 != null)
                                {
                                    SliderInfo sliderInfo = jObject2.ToObject<SliderInfo>();
                                    if (sliderInfo != null && sliderField != null)
                                    {
                                        // The range is set before the value so that Unity's slider
                                        // does not clamp the new value to the old range; e.g. with
                                        // an old max of 10, setting 40 first would leave 10.
                                        sliderField.minValue = sliderInfo.BeginValue;
                                        sliderField.maxValue = sliderInfo.EndValue;
                                        sliderField.value = sliderInfo.DefaultValue;
                                        sliderField.wholeNumbers = sliderInfo.MovePlain;
                                    }
                                }
                                break;
                            case ParameterUIComponentType.SLIDERBLOCK_Value:
                                SliderBlock sliderFieldBlock = comParam.Special;

                                JObject jObject3 = pair1.Value.Content as JObject;
                                if (jObject3 != null)
                                {
                                    SliderInfo sliderInfo = jObject3.ToObject<SliderInfo>();
                                    if (sliderInfo != null && sliderFieldBlock != null)
                                    {
                                        // The block follows the same order: both bounds first,
                                        // then the value.
                                        sliderFieldBlock.SetMinValue(sliderInfo.BeginValue);
                                        sliderFieldBlock.SetMaxValue(sliderInfo.EndValue);
                                        sliderFieldBlock.SetValue(sliderInfo.DefaultValue);
                                        sliderFieldBlock.slider.wholeNumbers = sliderInfo.MovePlain;
                                    }
                                }
                                break;

                            case ParameterUIComponentType.SLIDERBLOCK_Percentage:
                                SliderBlock sliderPercentageFieldBlock = comParam.Special;

                                JObject jObject4 = pair1.Value.Content as JObject;
                                if (jObject4 != null)
                                {
                                    SliderInfo sliderInfo = jObject4.ToObject<SliderInfo>();
                                    if (sliderInfo != null && sliderPercentageFieldBlock != null)
                                    {
                                        // The percentage setters mirror the percentage getters
                                        // used on export, so the stored numbers are read back in
                                        // the same units.
                                        sliderPercentageFieldBlock.SetMinPercentageValue(sliderInfo.BeginValue);
                                        sliderPercentageFieldBlock.SetMaxPercentageValue(sliderInfo.EndValue);
                                        sliderPercentageFieldBlock.SetPercentage(sliderInfo.DefaultValue);
                                        sliderPercentageFieldBlock.slider.wholeNumbers = sliderInfo.MovePlain;
                                    }
                                }
                                break;
                            default:
                                break;
                        }

                        break;
                    case ParameterStatusType.MONOBEHAVIOUR:
                        if (comParam.ScriptReference != null)
                        {
                            // An import method must be public, return void and take one object
                            // parameter. It receives the stored Content as it is, with no
                            // conversion.
                            MethodInfo dynamicMethodVoid = GetMethodInfoFromName(comParam.ScriptReference, comParam.ImportMethodName, typeof(void), new Type[] { typeof(object) }, BindingFlags.Instance | BindingFlags.Public);

                            if (dynamicMethodVoid != null)
                            {
                                dynamicMethodVoid.Invoke(comParam.ScriptReference, new object[] { pair1.Value.Content });
                            }
                        }
                        break;
                    default:
                        break;
                }
            }
        }
    }

    /// <summary>
    /// The module is appended without a name check, so a module added with a name that already
    /// exists is never the one selected.
    /// </summary>
    public void AddCommunicationModule(CommunicationModule module)
    {
        CommunicationModules.Add(module);
    }
    #endregion

    #region Behaviour Functions
    /// <summary>
    /// ImportInputValuesToModule is called last because it needs the list, the manager and its
    /// loaded InputSettings to exist already.
    /// </summary>
    private void Start()
    {
        // Init list if not initialized in inspector
        if (CommunicationModules == null)
            CommunicationModules = new List<CommunicationModule>();

        // Create the shared manager instance if not created yet
        if (CommunicationManagerInstance == null)
        {
            // Only the first handler to start creates the manager and loads Input.json; later
            // handlers reuse it and only import values.
            CommunicationManagerInstance = CommunicationManager.CreateInstance();
            CommunicationManagerInstance.DebugMode = true;

            if (File.Exists(Application.dataPath + "/../Input.json") == true)
                CommunicationManagerInstance.DeserializeInputSettings(CommunicationManager.ReadDataFromFile(Application.dataPath + "/../Input.json"));
        }

        ImportInputValuesToModule();
    }

    #endregion
}
