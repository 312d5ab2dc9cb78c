/*
 * Assembles the whole object tree in code before anything runs. Build makes a hidden root with a
 * Canvas, adds most components on children of their own through Add, sets inspector values and the
 * references that move data between components, then calls FillPlaceholders, which gives each
 * still-empty public Unity reference or list slot a generated object. The lines that read those
 * generated objects, such as the QuitManager lists, the dropdown options and the listeners, come
 * after that call. The root is activated last, so no component wakes before the wiring is done.
 * Module and Parameter build the communication module given to each GP handler.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using I2.Loc;
using LorreNix.KFORCEPackage;
using LorreNix.MotionPlatformPackage;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using Object = UnityEngine.Object;

/// <summary>
/// The scene, as code: creates the objects and components, holds their inspector values, wires the
/// references that carry data between them, and gives every other empty UI reference a placeholder
/// object named "Component.field". Components wake up when the scene is complete, as in Unity.
/// </summary>
public static class Scene
{
    public static GameObject Build(bool headset)
    {
        // The root starts inactive so that nothing below it wakes while references are still null;
        // it is switched on at the end of Build.
        var root = new GameObject("Canvas");
        root.SetActive(false);
        var canvas = root.AddComponent<Canvas>();
        Transform t = root.transform;

        Add<BuildSelector>("BuildSelector", t).modeCasque = headset;
        Add<Language>("Language", t);
        Add<KFORCE_Manager>("KFORCE_Manager", t);

        var trialCount = Add<Dropdown>("TrialCount", t);
        trialCount.AddOptions(new List<string> { "1", "2", "3" });
        // The value is an index into the options just added, so 2 picks "3": three trials,
        // matching nbEssais and the ghost text set further down.
        trialCount.value = 2;

        var sequenceTest = Add<SequenceTest>("SequenceTest", t);
        // PlatformsPanel, EllipseDeConfiance and SOT sit on the SequenceTest object rather than on
        // children of their own.
        var panel = sequenceTest.gameObject.AddComponent<PlatformsPanel>();
        sequenceTest.gameObject.AddComponent<EllipseDeConfiance>();
        var sot = sequenceTest.gameObject.AddComponent<SOT>();
        var dataManager = Add<DataManager>("DataManager", t);
        var polaire = Add<Polaire>("Polaire", t);
        var ondelette = Add<Ondelette>("Ondelette", t);
        var statoStabilo = Add<StatoStabilo>("StatoStabilo", t);
        var saveImage = Add<SaveImage>("SaveImage", t);
        var quitManager = Add<QuitManager>("QuitManager", t);
        var exporter = quitManager.gameObject.AddComponent<GP_ImageExporter>();
        var gp = Add<GPManager>("GPManager", t);
        var exitScript = Add<ExitScript>("ExitScript", t);
        var threads = Add<Threads>("Threads", t);
        // The 18 empty slots are filled later by FillPlaceholders, as "COGalignment.markers[0]"
        // and so on.
        Add<COGalignment>("COGalignment", t).markers = new RectTransform[18];
        var strategy = Add<StrategyAnalysis>("StrategyAnalysis", t);
        var resetView = Add<ResetView>("CameraRig", t);
        var camera = resetView.cam = Add<Camera>("Main Camera", resetView.transform);
        // The tag lets Camera.main find this camera, which KForcePlates moves when its recording
        // carries headset positions.
        camera.tag = "MainCamera";

        var platform = Add<MotionPlatform_Manager>("MotionPlatform", t);
        var controller = platform.gameObject.AddComponent<P5MP_Controller>();
        // One Settings and one FlexibleMode component each serve as both the normal and the
        // special set.
        controller.plateformSettings = controller.specialPlateformSettings = platform.gameObject.AddComponent<P5MP_Settings>();
        controller.plateformFactors = platform.gameObject.AddComponent<P5MP_Factors>();
        controller.plateformFlexibleMode = controller.specialPlateformFlexibleMode = platform.gameObject.AddComponent<P5MP_FlexibleMode>();
        controller.PowerCap = 50;

        var feedBack = Add<FeedBack>("FeedBack", t);
        var operatorPanel = Add<PS_2RM_150_UIManager>("PS_2RM_150_UIManager", t);
        Add<MotionPlatform_AxisFeedBack>("MotionPlatform_AxisFeedBack", t);
        Add<Dropdown>("SetLanguageDropdown", t).gameObject.AddComponent<SetLanguageDropdown>();
        Add<SetLanguage>("SetLanguage", t)._Language = "French";
        var ghost = Add<TrialCountFromGhost>("TrialCountFromGhost", t);
        var sliderValue = Add<SliderValue>("SliderValue", t);
        var scrolling = Add<DefilementFeedBack>("DefilementFeedBack", t);
        scrolling.GetComponent<RectTransform>().sizeDelta = new Vector2(500f, 100f);

        // Inspector values.
        sequenceTest.tempsDePause = 3f;
        // Six sequences agree with the six slots in Threads, the six strategy texts and the six
        // dropdown options added below.
        dataManager.nbSequences = 6;
        dataManager.nbEssais = 3;
        ondelette.maxAmplitude = 0.5f;
        ondelette.colorGradient = new Gradient();
        ondelette.colorGradient.SetKeys(
            new[] { new GradientColorKey(Color.blue, 0f), new GradientColorKey(Color.green, 0.5f), new GradientColorKey(Color.red, 1f) },
            new[] { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) });
        // Placeholder norms (see the README): SOM, VIS, VEST, DPV per age group, then each
        // sequence's score and the composite per age group.
        sot.normeSOM = new float[] { 90, 90, 85, 80 };
        sot.normeVIS = new float[] { 80, 80, 75, 70 };
        sot.normeVEST = new float[] { 60, 60, 55, 50 };
        sot.normeDPV = new float[] { 95, 95, 90, 85 };
        sot.normeS_14_19 = new float[] { 90, 85, 85, 75, 60, 60, 70 };
        sot.normeS_20_59 = new float[] { 90, 85, 85, 75, 60, 60, 70 };
        sot.normeS_60_69 = new float[] { 85, 80, 80, 70, 50, 50, 65 };
        sot.normeS_70_79 = new float[] { 80, 75, 75, 65, 45, 45, 60 };
        sot.essaisScreen = new GameObject[19];
        sot.colorS = new Image[18];
        sot.colorS_copie = new Image[18];
        sot.sendNorme = new Text[7];
        sot.text_screen_essai = new Text[19];
        sot.scrollbarNorme = new GameObject[23];
        sot.scrollbarNorme_screen = new GameObject[23];
        dataManager.BytesData = new Text[18];
        operatorPanel.Toggles_PlatformPositionControl = new Toggle[3];
        // Lists of six null slots rather than empty lists, so FillPlaceholders has slots to fill;
        // QuitManager later takes these same list objects.
        strategy.listStrats1 = new List<Text>(new Text[6]);
        strategy.listStrats2 = new List<Text>(new Text[6]);
        strategy.listStrats3 = new List<Text>(new Text[6]);

        // References that carry data between components.
        sequenceTest.essai = dataManager.dp = ghost.dropdown = trialCount;
        // Threads and SequenceTest use the same Polaire and Ondelette instances, which is why
        // Threads runs only one computation at a time.
        sequenceTest.pol = threads.pol = polaire;
        sequenceTest.ond = threads.ond = ondelette;
        sequenceTest.ss = statoStabilo;
        sequenceTest.cam = camera;
        sequenceTest.rv = resetView;
        sequenceTest.si = quitManager.si = saveImage;
        sequenceTest.gp = quitManager.GP_Manager = gp;
        panel.cam = camera.transform;
        dataManager.st = sot;
        ondelette.st = sequenceTest;
        saveImage.GP1 = exporter;
        // A second exporter goes on the GPManager object, alongside the one on the QuitManager
        // object used as GP1.
        saveImage.GP2 = gp.gameObject.AddComponent<GP_ImageExporter>();
        saveImage.QM = quitManager;
        feedBack.scalerCanvas = panel.scalerCanvas = canvas;
        feedBack.sensorFront = SensorGraph("FeedBack.sensorFront", t);
        feedBack.sensorRight = SensorGraph("FeedBack.sensorRight", t);
        feedBack.sensorFrontSmooth = SensorGraph("FeedBack.sensorFrontSmooth", t);
        feedBack.sensorRightSmooth = SensorGraph("FeedBack.sensorRightSmooth", t);
        // Four handlers are created as children of GPManager; the GetComponentsInChildren loop
        // below finds them again to give each its module.
        gp.communicationManager_input_platforms = Add<CommunicationManagerHandler>("GP input platforms", gp.transform);
        gp.communicationManager_input_headset = Add<CommunicationManagerHandler>("GP input headset", gp.transform);
        gp.communicationManager_output_platforms = Add<CommunicationManagerHandler>("GP output platforms", gp.transform);
        gp.communicationManager_output_headset = Add<CommunicationManagerHandler>("GP output headset", gp.transform);
        exitScript.cmh = gp.communicationManager_output_platforms;
        exitScript.QuitManager = quitManager;

        // Runs after all real wiring, since it only fills references that are still empty, and
        // before any line below that reads a generated object.
        FillPlaceholders(root);

        // The E1S1 to E3S6 texts exist only once FillPlaceholders has run; before it these lists
        // would hold nulls.
        quitManager.listEssais1 = new List<Text> { sot.E1S1, sot.E1S2, sot.E1S3, sot.E1S4, sot.E1S5, sot.E1S6 };
        quitManager.listEssais2 = new List<Text> { sot.E2S1, sot.E2S2, sot.E2S3, sot.E2S4, sot.E2S5, sot.E2S6 };
        quitManager.listEssais3 = new List<Text> { sot.E3S1, sot.E3S2, sot.E3S3, sot.E3S4, sot.E3S5, sot.E3S6 };
        quitManager.listStrats1 = strategy.listStrats1;
        quitManager.listStrats2 = strategy.listStrats2;
        quitManager.listStrats3 = strategy.listStrats3;
        var sequences = new List<string> { "1", "2", "3", "4", "5", "6" };
        // These four dropdowns are generated objects, so they get their six sequence options only
        // now.
        foreach (Dropdown picker in new[] { sequenceTest.sequAgain, polaire.choixIndex, ondelette.choixIndex, statoStabilo.choixIndex })
            picker.AddOptions(sequences);
        ondelette.anteroPosterieur.isOn = true;
        ghost.ghostText.text = "3";
        foreach (Slider factor in new[] { operatorPanel.Slider_Global, operatorPanel.Slider_Left, operatorPanel.Slider_Right, operatorPanel.Slider_Front, operatorPanel.Slider_Back })
            factor.maxValue = 100f;
        sliderValue.slider = operatorPanel.Slider_Global;
        platform.trackedObject = sequenceTest.cabine.transform;
        // Each handler gets its own module instance, because Module is called once per handler.
        foreach (CommunicationManagerHandler handler in gp.GetComponentsInChildren<CommunicationManagerHandler>(true))
            handler.CommunicationModules = new List<CommunicationModule> { Module(ghost.ghostText, sequenceTest.tailleInput, sequenceTest.dureeSequence) };
        trialCount.onValueChanged.AddListener(dataManager.reloadParam);
        // The listeners drop the new index; display and changeStato read the dropdown's value
        // themselves.
        polaire.choixIndex.onValueChanged.AddListener(i => polaire.display());
        ondelette.choixIndex.onValueChanged.AddListener(i => ondelette.display());
        statoStabilo.choixIndex.onValueChanged.AddListener(i => statoStabilo.changeStato());
        operatorPanel.Toggle_ManualMode.onValueChanged.AddListener(operatorPanel.SetManualMode);
        operatorPanel.Toggle_FlexibleMode.onValueChanged.AddListener(operatorPanel.SetFlexibleMode);
        operatorPanel.Toggle_FlexibleModeSensibility.onValueChanged.AddListener(operatorPanel.SetUsingSensibility);
        operatorPanel.Toggles_PlatformPositionControl[0].onValueChanged.AddListener(operatorPanel.ParkIt);
        operatorPanel.Toggles_PlatformPositionControl[1].onValueChanged.AddListener(operatorPanel.CenterIt);
        operatorPanel.Toggles_PlatformPositionControl[2].onValueChanged.AddListener(operatorPanel.RestoreIt);

        // Activation comes last, so components wake with every reference and option already in
        // place.
        root.SetActive(true);
        return root;
    }

    /// <summary>The module GP selects for this program: the trial count, the height and the sequence length.</summary>
    static CommunicationModule Module(Text trialCount, InputField height, InputField sequenceLength)
    {
        // Parameters are stored under their own Id, so a second parameter with the same Id would
        // replace the first.
        var module = new CommunicationModule("CTSIB");
        foreach (CommunicationParameter parameter in new[]
        {
            Parameter("Nombre d'essais", "Trial count", ParameterUIComponentType.TEXT, new List<Object> { null, trialCount }),
            Parameter("Taille", "Height", ParameterUIComponentType.INPUTFIELD, new List<Object> { height }),
            Parameter("Durée de la séquence", "Sequence length", ParameterUIComponentType.INPUTFIELD, new List<Object> { sequenceLength }),
        })
            module.Parameters[parameter.Id] = parameter;
        return module;
    }

    static CommunicationParameter Parameter(string french, string english, ParameterUIComponentType type, List<Object> control)
    {
        // Each parameter carries its French and English names and is both an input and an output
        // parameter tied to the given UI controls.
        return new CommunicationParameter(new DictionaryStringString { { "French", french }, { "English", english } },
            ParameterStatusType.UI_COMPONENT, type, null, null, string.Empty, string.Empty, control, null, true,
            AParameter.Type.INPARAMETER | AParameter.Type.OUTPARAMETER, string.Empty, string.Empty, false, 0, 0);
    }

    static T Add<T>(string name, Transform parent) where T : Component
    {
        var go = new GameObject(name);
        // Passing false keeps the child's local position, rotation and scale instead of adjusting
        // them to keep its world placement.
        go.transform.SetParent(parent, false);
        return go.AddComponent<T>();
    }

    /// <summary>A sensor graph with the children it looks up: a value Text holding the line.</summary>
    static SensorGraph SensorGraph(string name, Transform parent)
    {
        var graph = Add<SensorGraph>(name, parent);
        Add<Image>(name + ".background", graph.transform);
        var value = Add<Text>(name + ".value", graph.transform);
        Add<Image>(name + ".axes", value.transform);
        Add<UILineRenderer>(name + ".line", value.transform);
        return graph;
    }

    /// <summary>
    /// Every empty public reference to a Unity object, array or list slot gets a placeholder named
    /// "Component.field", in a panel of its own, with the UI component its users look up; popups
    /// start hidden.
    /// </summary>
    static void FillPlaceholders(GameObject root)
    {
        // includeInactive must be true because the root is still inactive here. The component list
        // is taken once, so the placeholders added during the loop are not visited and their own
        // fields stay as they are.
        foreach (MonoBehaviour component in root.GetComponentsInChildren<MonoBehaviour>(true))
            foreach (FieldInfo field in component.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                string name = component.GetType().Name + "." + field.Name;
                object value = field.GetValue(component);
                // The cast uses Unity's object test, so a null or destroyed reference counts as
                // empty; references already set are kept.
                if (IsUnityReference(field.FieldType) && !(Object)value)
                    field.SetValue(component, Placeholder(name, field.FieldType, root.transform));
                else if (value is IList list && IsUnityReference(list.GetType().IsArray ? list.GetType().GetElementType() : list.GetType().GetGenericArguments()[0]))
                    for (int i = 0; i < list.Count; i++)
                        if (!(Object)list[i])
                            list[i] = Placeholder(name + "[" + i + "]", list.GetType().IsArray ? list.GetType().GetElementType() : list.GetType().GetGenericArguments()[0], root.transform);
            }
    }

    /// <summary>
    /// True for GameObject and for Component types declared in the assembly that declares
    /// GameObject; components from any other assembly are left alone.
    /// </summary>
    static bool IsUnityReference(Type type)
    {
        return type == typeof(GameObject) || (typeof(Component).IsAssignableFrom(type) && type.Assembly == typeof(GameObject).Assembly);
    }

    static Object Placeholder(string name, Type type, Transform root)
    {
        // Each placeholder gets a panel and a row above it, both parented to the root, which gives
        // the "Component.field" object two ancestors.
        var panel = new GameObject(name + " (panel)");
        panel.transform.SetParent(root, false);
        var row = new GameObject(name + " (row)");
        row.transform.SetParent(panel.transform, false);
        var go = new GameObject(name);
        go.transform.SetParent(row.transform, false);
        // Names containing "popup" in any case, and SequenceTest.blackCam, start inactive; every
        // other placeholder starts active.
        go.SetActive(name.IndexOf("popup", StringComparison.OrdinalIgnoreCase) < 0 && name != "SequenceTest.blackCam");
        Type carried = type != typeof(GameObject) ? type : UIComponentOf(name);
        // A component of that type already on the object, such as its Transform, is reused;
        // otherwise one is added. For a GameObject field with no UI type, nothing is added.
        Component component = carried == null ? null : go.GetComponent(carried) ?? go.AddComponent(carried);
        return type == typeof(GameObject) ? go : (Object)component;
    }

    /// <summary>The UI component that the users of a GameObject reference look up.</summary>
    static Type UIComponentOf(string name)
    {
        // The scrollbar test must come before the general "SOT." test: "SOT.scrollbarNorme[4]"
        // gets a Scrollbar, while "SOT.essaisScreen[4]" falls through to a Slider.
        if (name.StartsWith("SOT.scrollbarNorme")) return typeof(Scrollbar);
        if (name.StartsWith("SOT.")) return typeof(Slider);
        if (name.StartsWith("SequenceTest.boutonChute")) return typeof(Image);
        // For example "DataManager.BytesData[0]" gets a Text, while any DataManager name
        // containing Panel, stato or cursor stays a bare GameObject.
        if (name.StartsWith("DataManager.") && !name.Contains("Panel") && !name.Contains("stato") && !name.Contains("cursor")) return typeof(Text);
        return null;
    }
}
