using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using I2.Loc;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

/// <summary>GP's files in the working folder, as the GP launcher leaves them.</summary>
static class Gp
{
    public static string Data { get { return Path.Combine(Play.Folder, "GPData"); } }
    public static string Output { get { return Path.Combine(Play.Folder, "Output.json"); } }
    public static string Images { get { return Path.Combine(Data, "Images"); } }

    /// <summary>
    /// Writes gp.lock (unless lockFile is false), GPData.path naming the GP data folder, Input.json
    /// selecting the CTSIB module with GP's trial count, height and sequence length, and, when
    /// settings is given, GP's Settings.json encrypted.
    /// </summary>
    public static Action<string> Files(string trials, string height, string seconds, string settings = null, bool lockFile = true)
    {
        return folder =>
        {
            if (lockFile) File.WriteAllText(Path.Combine(folder, "gp.lock"), folder + "/\n");
            string data = Path.Combine(folder, "GPData");
            Directory.CreateDirectory(data);
            File.WriteAllText(Path.Combine(folder, "GPData.path"), data + "\n");
            var input = new CommunicationSettings("CTSIB");
            var parameters = input.Settings.SessionParametersManager.ParameterManager.Parameters;
            parameters["Nombre d'essais"] = Parameter("Nombre d'essais", "Trial count", trials);
            parameters["Taille"] = Parameter("Taille", "Height", height);
            parameters["Durée de la séquence"] = Parameter("Durée de la séquence", "Sequence length", seconds);
            CommunicationManager.ExportClass(Path.Combine(folder, "Input.json"), input);
            if (settings != null) File.WriteAllText(Path.Combine(data, "Settings.json"), Encrypt(settings));
        };
    }

    static AParameter Parameter(string french, string english, string content)
    {
        return new AParameter(new Dictionary<string, string> { { "French", french }, { "English", english } }, content);
    }

    /// <summary>The reverse of Language.Decrypt: AES, key then IV from the password, base64 of code page 1252.</summary>
    static string Encrypt(string text)
    {
        using (Aes aes = Aes.Create())
        {
            var pdb = new Rfc2898DeriveBytes(Language._KeySalt, new byte[13]);
            aes.Key = pdb.GetBytes(32);
            aes.IV = pdb.GetBytes(16);
            byte[] plain = Encoding.GetEncoding(1252).GetBytes(text);
            return Convert.ToBase64String(aes.CreateEncryptor().TransformFinalBlock(plain, 0, plain.Length));
        }
    }

    /// <summary>The session parameters of a GP file, keyed by their French names.</summary>
    public static Dictionary<string, AParameter> Read(string file)
    {
        var settings = (CommunicationSettings)CommunicationManager.ImportClass(file, typeof(CommunicationSettings));
        return settings.Settings.SessionParametersManager.ParameterManager.Parameters;
    }

    /// <summary>Runs a whole test of one trial per condition; images: then waits for every chart in memory.</summary>
    public static void FinishedTest(int seconds, bool images)
    {
        Play.Launch(trials: 1, seconds: seconds);
        for (int i = 0; i < 6; i++) Play.AtPopup("space");
        Assert.True(SequenceTest.instance.fini);
        if (!images) return;
        DataManager d = DataManager.instance;
        Play.Until(() => Enumerable.Range(1, 6).All(i => d.getStato(i) && d.getImagePolaire(i)
            && d.getImageOndelette(i, true) && d.getImageOndelette(i, false)));
    }
}

/// <summary>GP's values into the screen at start, and Input.json rewritten at launch.</summary>
public class GpInputTests
{
    [Fact]
    public void InputJsonFillsTheControlsAndLaunchRewritesItWithTheScreensValues()
    {
        Play.Start(prepare: Gp.Files(trials: "2", height: "172", seconds: "1"));

        // Trial count "2" is the dropdown's second option (deltaIndex 1), after the ghost's two frames.
        Assert.Equal(1, SequenceTest.instance.essai.value);
        Assert.Equal("172", Play.Text("SequenceTest.tailleInput"));
        Assert.Equal("1", Play.Text("SequenceTest.dureeSequence"));

        Play.Command("set SequenceTest.tailleInput 181");
        Play.Frames(2);
        Play.Command("key joystick button 0");
        Play.Frames(2);

        var input = (CommunicationSettings)CommunicationManager.ImportClass(Path.Combine(Play.Folder, "Input.json"), typeof(CommunicationSettings));
        Assert.Equal("CTSIB", input.SelectedModule);
        var parameters = input.Settings.SessionParametersManager.ParameterManager.Parameters;
        Assert.Equal("2", parameters["Nombre d'essais"].Content);
        Assert.Equal("181", parameters["Taille"].Content);
        Assert.Equal("1", parameters["Durée de la séquence"].Content);
        Assert.Equal("Height", parameters["Taille"].Name["English"]);
    }

    /// <summary>A module parameter named in English only, and an empty entry.</summary>
    [Fact]
    public void RefreshAndImportSkipUnnamedOrEmptyParameters()
    {
        Play.Start(prepare: Gp.Files(trials: "2", height: "172", seconds: "1"));
        CommunicationManagerHandler handler = UnityEngine.Object.FindObjectOfType<GPManager>().communicationManager_input_platforms;
        var comfort = new CommunicationParameter(new DictionaryStringString { { "English", "Comfort note" } },
            ParameterStatusType.UI_COMPONENT, ParameterUIComponentType.INPUTFIELD, null, null, "", "",
            new List<UnityEngine.Object> { new GameObject("Comfort").AddComponent<InputField>() }, null, true,
            AParameter.Type.INPARAMETER, "", "", false, 0, 0);
        handler.CommunicationModules[0].Parameters[comfort.Id] = comfort;
        handler.CommunicationModules[0].Parameters["empty"] = null;
        string file = Path.Combine(Play.Folder, "Input.json");

        Play.Command("set SequenceTest.tailleInput 181");
        handler.RefreshInputFile();
        Assert.Equal(new[] { "Nombre d'essais", "Taille", "Durée de la séquence" }, Gp.Read(file).Keys);
        Assert.Equal("181", Gp.Read(file)["Taille"].Content);

        Play.Command("set SequenceTest.tailleInput 150");
        handler.ImportInputValuesToModule();
        Assert.Equal("181", Play.Text("SequenceTest.tailleInput"));
    }
}

/// <summary>The export at quit: images as JPG, Output.json, the quit cancelled then completed.</summary>
public class GpOutputTests
{
    /// <summary>
    /// ExitScript.ExitSki writes Output.json, then quits as closing the window does: the quit waits
    /// for the export, which writes the charts as JPG and the scores into Output.json.
    /// </summary>
    [Fact]
    public void ExitAfterAFinishedTestExportsImagesAndOutputThenEnds()
    {
        Play.Start(prepare: Gp.Files(trials: "1", height: "165", seconds: "1"));
        Gp.FinishedTest(seconds: 1, images: true);
        var scores = Enumerable.Range(1, 6).Select(n => Play.Text("SOT.E1S" + n)).ToList();
        var strats = Enumerable.Range(0, 6).Select(n => Play.Text("StrategyAnalysis.listStrats1[" + n + "]")).ToList();
        Assert.DoesNotContain("", scores.Concat(strats));
        GP_ImageExporter exporter = UnityEngine.Object.FindObjectOfType<QuitManager>().GetComponent<GP_ImageExporter>();

        Play.Command("click ExitScript.ExitSki");
        Assert.Equal("165", Gp.Read(Gp.Output)["Taille"].Content);
        // The first quit is cancelled while the images are exported.
        Play.Frames(1);
        Assert.False(Engine.HasQuit);
        Assert.True(SequenceTest.instance.popUp_Sending.activeSelf);
        Play.Until(() => Engine.HasQuit, 30f);

        foreach (string[] names in new[] { exporter.Polar, exporter.Ondel_AP, exporter.Ondel_ML, exporter.Stato })
        {
            Assert.Equal(6, names.Length);
            foreach (string name in names)
            {
                Assert.EndsWith(".jpg", name);
                byte[] bytes = File.ReadAllBytes(Path.Combine(Gp.Images, name));
                Assert.Equal(new byte[] { 0xFF, 0xD8 }, bytes.Take(2));
            }
        }
        Assert.StartsWith("CTSIB_Polar_0_", exporter.Polar[0]);

        var output = Gp.Read(Gp.Output);
        Assert.Equal("165", output["Taille"].Content);
        Assert.Equal("1", output["Durée de la séquence"].Content);
        Assert.Equal("1", output["Nombre d'essais"].Content);
        // Three screen values, then one score and one strategy per sequence of the one trial run.
        Assert.Equal(3 + 6 + 6, output.Count);
        for (int n = 1; n <= 6; n++)
        {
            AParameter score = output["Séquence " + n + " - Essai 1"];
            Assert.Equal("Sequence " + n + " - Trial 1", score.Name["English"]);
            Assert.Equal(" %", score.Suffix);
            Assert.Equal(scores[n - 1], score.Content);
            AParameter strat = output["Strat Séquence " + n + " - Essai 1"];
            Assert.Equal("Strat Sequence " + n + " - Trial 1", strat.Name["English"]);
            Assert.Equal(" %", strat.Suffix);
            Assert.Equal(strats[n - 1], strat.Content);
        }
    }

    [Fact]
    public void QuitBeforeTheEndOfTheTestShowsThePopupAndExportsNothing()
    {
        Play.Start(prepare: Gp.Files(trials: "1", height: "165", seconds: "5"));
        Play.Launch(trials: 1, seconds: 5);

        QuitManager quit = UnityEngine.Object.FindObjectOfType<QuitManager>();
        Play.Command("quit");
        Play.Frames(1);
        Assert.True(quit.popUp_quit.activeSelf);
        Assert.False(File.Exists(Gp.Output));
        Assert.False(Directory.Exists(Gp.Images));
    }

    [Fact]
    public void WithoutGpLockNothingIsReadOrWritten()
    {
        string input = null;
        LocalizationManager.CurrentLanguage = "French";
        Play.Start(prepare: folder =>
        {
            Gp.Files(trials: "2", height: "172", seconds: "1", settings: "{\"Language\":\"French\"}", lockFile: false)(folder);
            input = File.ReadAllText(Path.Combine(folder, "Input.json"));
        });
        Assert.Equal("English", LocalizationManager.CurrentLanguage);
        Assert.Equal("160", Play.Text("SequenceTest.tailleInput"));

        Gp.FinishedTest(seconds: 1, images: false);
        Assert.Equal(input, File.ReadAllText(Path.Combine(Play.Folder, "Input.json")));

        // The motion platform holds the first quit while it levels, then the program ends.
        Play.Command("quit");
        Play.Until(() => Engine.HasQuit, 10f);
        Assert.False(File.Exists(Gp.Output));
        Assert.False(Directory.Exists(Gp.Images));
    }
}

/// <summary>The language: GP's settings, the language button and the dropdown.</summary>
public class LanguageTests
{
    [Fact]
    public void GpsSettingsInFrenchGiveFrenchTexts()
    {
        LocalizationManager.CurrentLanguage = "English";
        Play.Start(prepare: Gp.Files(trials: "1", height: "165", seconds: "1", settings: "{\"Language\":\"French\"}"));
        Assert.Equal("French", LocalizationManager.CurrentLanguage);
        Assert.StartsWith("Poids Total : ", Play.Text("PlatformsPanel.Text_Weight_Global"));
    }

    [Fact]
    public void WithoutGpsSettingsEnglishThenTheButtonAndTheDropdownSwitch()
    {
        LocalizationManager.CurrentLanguage = "French";
        Play.Start(prepare: Gp.Files(trials: "1", height: "165", seconds: "1"));
        Assert.Equal("English", LocalizationManager.CurrentLanguage);
        Assert.StartsWith("Total weight : ", Play.Text("PlatformsPanel.Text_Weight_Global"));

        Dropdown dropdown = GameObject.Find("SetLanguageDropdown").GetComponent<Dropdown>();
        Assert.Equal(new[] { "English", "French" }, dropdown.options.Select(o => o.text));
        // The dropdown shows the language of its enable, before GP's is read: pick English first.
        Play.Command("set SetLanguageDropdown 0");
        Play.Command("set SetLanguageDropdown 1");
        Assert.Equal("French", LocalizationManager.CurrentLanguage);
        Play.Command("set SetLanguageDropdown 0");
        Assert.Equal("English", LocalizationManager.CurrentLanguage);
        Play.Command("click SetLanguage.ApplyLanguage");
        Assert.Equal("French", LocalizationManager.CurrentLanguage);
    }
}
