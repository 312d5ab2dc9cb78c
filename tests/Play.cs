using System;
using System.Globalization;
using System.IO;
using System.Linq;
using KForce;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Runs the program's scene on the simulated clock (60 frames a second) in a fresh working folder.
/// </summary>
static class Play
{
    public const float Frame = 1f / 60f;
    static readonly string samplePlates = KForcePlates.RecordingPath;

    /// <summary>The working folder of the current run (Application.dataPath is its Data folder).</summary>
    public static string Folder { get; private set; }

    /// <summary>
    /// Starts the scene. plates: rows of eight loads in kg (null: the sample recording);
    /// prepare: writes files into the working folder before the start (GP's files).
    /// </summary>
    public static void Start(bool headset = false, string[] plates = null, Action<string> prepare = null)
    {
        Folder = Path.Combine(Path.GetTempPath(), "balance-tests", Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(Folder);
        Directory.SetCurrentDirectory(Folder);
        prepare?.Invoke(Folder);
        KForcePlates.RecordingPath = samplePlates;
        if (plates != null)
        {
            KForcePlates.RecordingPath = Path.Combine(Folder, "plates.csv");
            File.WriteAllLines(KForcePlates.RecordingPath, plates);
        }
        Engine.Reset(Frame);
        Scene.Build(headset);
        Frames(3);
    }

    /// <summary>Eight loads as a recording row.</summary>
    public static string Row(params float[] loads)
    {
        return string.Join(",", loads.Select(l => l.ToString(CultureInfo.InvariantCulture)));
    }

    public static void Frames(int count)
    {
        for (int i = 0; i < count; i++) Engine.Frame();
    }

    public static void Seconds(float seconds)
    {
        Frames(Mathf.CeilToInt(seconds / Frame));
    }

    /// <summary>Runs frames until the condition holds; background computations run in real time.</summary>
    public static void Until(Func<bool> condition, float maxSeconds = 120f)
    {
        var clock = System.Diagnostics.Stopwatch.StartNew();
        while (!condition())
        {
            Assert.True(clock.Elapsed.TotalSeconds < maxSeconds, "timed out");
            Engine.Frame();
            System.Threading.Thread.Yield();
        }
    }

    public static void Command(string line) { ConsoleCommands.Execute(line); }

    /// <summary>What the screen shows of an object, as the console's show prints it.</summary>
    public static string Show(string name) { return ConsoleCommands.Show(name); }

    /// <summary>The text the screen shows in an object.</summary>
    public static string Text(string name)
    {
        string shown = Show(name);
        int start = shown.IndexOf("text \"") + 6;
        return shown.Substring(start, shown.LastIndexOf('"') - start);
    }

    public static bool Shown(string name) { return GameObject.Find(name) != null; }

    /// <summary>
    /// Launches the test from the parameters' screen (trials 1..3, sequence length in seconds), as
    /// the operator does, and runs until the first trial records.
    /// </summary>
    public static void Launch(int trials, int seconds)
    {
        Command("set TrialCount " + (trials - 1));
        Command("set SequenceTest.dureeSequence " + seconds);
        Frames(2);
        Command("key joystick button 0");
        Frames(2);
    }

    /// <summary>Runs until a popup shows (a trial's end), then presses a key in it.</summary>
    public static void AtPopup(string key)
    {
        Until(() => SequenceTest.instance.PopUp_ChooseBest.activeSelf || SequenceTest.instance.PopUp_InterEssai.activeSelf);
        Command("key " + key);
        Frames(2);
    }
}
