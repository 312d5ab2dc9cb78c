using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Helpers of the flow tests: recordings and the scene's objects.</summary>
static class Flow
{
    /// <summary>70 kg evenly on the eight cells: the centre of pressure stays in the middle, no sway, 100 %.</summary>
    public static string[] Still() { return new[] { Play.Row(8.75f, 8.75f, 8.75f, 8.75f, 8.75f, 8.75f, 8.75f, 8.75f) }; }

    public static SequenceTest Test { get { return SequenceTest.instance; } }
    public static DataManager Data { get { return DataManager.instance; } }
    public static bool ChooseBest { get { return Test.PopUp_ChooseBest.activeSelf; } }
    public static bool InterTrial { get { return Test.PopUp_InterEssai.activeSelf; } }

    /// <summary>Runs through the pause until the next trial records.</summary>
    public static void UntilRecording() { Play.Until(() => Test.testOn); }

    /// <summary>Runs until the popup, then marks a fall there (LeftAlt) and goes on (space).</summary>
    public static void FallAtPopup()
    {
        Play.Until(() => ChooseBest || InterTrial);
        Play.Command("key LeftAlt");
        Play.Frames(2);
        Play.Command("key space");
        Play.Frames(2);
    }
}

/// <summary>Setting up a test.</summary>
public class FlowSetupTests
{
    [Fact]
    public void TrialCountAndSequenceDurationShapeTheRun()
    {
        Play.Start(plates: Flow.Still());
        // A negative duration becomes 0 at the next fixed step, in the field too.
        Play.Command("set SequenceTest.dureeSequence -5");
        Play.Frames(2);
        Assert.Equal("0", Flow.Test.dureeSequence.text);
        Assert.Equal(0, Flow.Data.getTempsSequence());

        Play.Launch(trials: 1, seconds: 2);
        Assert.Equal(1, Flow.Data.nbEssais);
        Assert.Equal(0, Flow.Test.essai.value);
        Assert.Equal(2, Flow.Data.getTempsSequence());
        Assert.False(Flow.Test.PanelParametre.activeSelf);

        // The trial records for 2 s (about 120 frames), then one trial means the choose-best popup.
        Flow.UntilRecording();
        Assert.False(Flow.Test.essai.interactable);
        Play.Seconds(1.9f);
        Assert.False(Flow.ChooseBest || Flow.InterTrial);
        Play.Seconds(0.2f);
        Assert.True(Flow.ChooseBest);
        Assert.InRange(Flow.Data.getRawData(1, 1).Count, 115, 125);
    }

    static float HeightAtLaunch(string typed)
    {
        Play.Start(plates: Flow.Still());
        Play.Command("set SequenceTest.tailleInput " + typed);
        Play.Launch(trials: 1, seconds: 1);
        return Flow.Data.getTaille();
    }

    [Fact]
    public void PatientHeightIsReadAtLaunchAndFallsBackTo160()
    {
        Assert.Equal(175f, HeightAtLaunch("175"));
        Assert.Equal("175", Flow.Test.tailleInput.text);
        Assert.Equal(160f, HeightAtLaunch("350"));
        Assert.Equal("160", Flow.Test.tailleInput.text);
        Assert.Equal(160f, HeightAtLaunch("abc"));
        Assert.Equal("160", Flow.Test.tailleInput.text);
    }
}

/// <summary>The between-trial and choose-best popups.</summary>
public class FlowPopupTests
{
    [Fact]
    public void BetweenTrialsRestartFallAndContinueThenChooseBestPicksAndRestarts()
    {
        Play.Start(plates: TestRunTests.Sway());
        Play.Launch(trials: 3, seconds: 1);

        // AltGr restarts the trial: trial 1 again.
        Play.AtPopup("AltGr");
        Assert.False(Flow.InterTrial);
        Flow.UntilRecording();
        Assert.Equal(1, Flow.Test.currentSequence);
        Assert.Equal(1, Flow.Test.currentEssai);

        // LeftAlt marks a fall: trial scored 0, the popup stays; space goes on to trial 2.
        Play.AtPopup("LeftAlt");
        Assert.True(Flow.InterTrial);
        Assert.True(Flow.Data.getChute(1, 1));
        Assert.Equal(0f, Flow.Test.synth.equilibrium[0][0]);
        Play.Command("key space");
        Play.Frames(2);
        Flow.UntilRecording();
        Assert.Equal(2, Flow.Test.currentEssai);
        Play.AtPopup("space");
        Flow.UntilRecording();
        Assert.Equal(3, Flow.Test.currentEssai);

        // After trial 3: the choose-best popup, the fallen trial shown as such.
        Play.Until(() => Flow.ChooseBest);
        Assert.Equal("Chute", Flow.Test.bestScore1.text);
        int best = Flow.Test.bestIndex;
        int next = best % 3 + 1;
        Play.Command("key right");
        Play.Frames(2);
        Assert.Equal(next, Flow.Test.bestIndex);
        Assert.Equal(Flow.Data.getRawData(1, next), Flow.Data.getGoodData(1));
        Assert.NotEqual(Flow.Data.getRawData(1, best), Flow.Data.getGoodData(1));
        Play.Command("key left");
        Play.Frames(2);
        Assert.Equal(best, Flow.Test.bestIndex);
        Assert.Equal(Flow.Data.getRawData(1, best), Flow.Data.getGoodData(1));

        // AltGr restarts the sequence: back to trial 1.
        Play.Command("key AltGr");
        Play.Frames(2);
        Assert.False(Flow.ChooseBest);
        Flow.UntilRecording();
        Assert.Equal(1, Flow.Test.currentSequence);
        Assert.Equal(1, Flow.Test.currentEssai);
    }
}

/// <summary>Random order, rerun one sequence, stop a sequence, stop the test.</summary>
public class FlowOrderTests
{
    [Fact]
    public void RandomOrderRunsEverySequenceOnceThenEnds()
    {
        Play.Start(plates: Flow.Still());
        Play.Command("set TrialCount 0");
        Play.Command("set SequenceTest.dureeSequence 1");
        Play.Frames(2);
        // A fixed draw, so that the run does not start with sequence 1 (checked below).
        UnityEngine.Random.InitState(1);
        Play.Command("click SequenceTest.randomStart");

        var order = new List<int>();
        for (int i = 0; i < 6; i++)
        {
            Play.Until(() => Flow.ChooseBest);
            order.Add(Flow.Test.currentSequence);
            Play.Command("key space");
            Play.Frames(2);
        }

        Assert.NotEqual(1, order[0]);
        Assert.Equal(new[] { 1, 2, 3, 4, 5, 6 }, order.OrderBy(s => s));
        Assert.True(Flow.Test.fini);
        // Every sequence recorded its still trace: 100 % each (fails: a sequence drawn before
        // sequence 1 records nothing, SequenceTest.start being set only for sequence 1).
        foreach (string score in new[] { "SOT.E1S1", "SOT.E1S2", "SOT.E1S3", "SOT.E1S4", "SOT.E1S5", "SOT.E1S6" })
            Assert.Equal("100", Play.Text(score));
    }

    [Fact]
    public void RerunOneSequenceRunsItAgainAndKeepsTheComposite()
    {
        Play.Start(plates: Flow.Still());
        Play.Launch(trials: 1, seconds: 1);
        for (int i = 0; i < 6; i++) Play.AtPopup("space");
        Assert.True(Flow.Test.fini);
        // Every trial 100 %: (4 + 1 + 1) / 6 = 100.
        Assert.Equal("100", Play.Text("SOT.TextComposite"));

        Play.Command("set SequenceTest.sequAgain 2");
        Play.Command("click SequenceTest.StartSequenceDropdown");
        // The pause records nothing: sequence 3's stored trial stays (fails: emptied with the panel's lists).
        Play.Frames(2);
        Assert.NotEmpty(Flow.Data.getRawData(3, 1));
        Flow.UntilRecording();
        Assert.Equal(3, Flow.Test.currentSequence);
        Assert.False(Flow.Test.fini);
        Play.AtPopup("space");
        Assert.True(Flow.Test.fini);
        Assert.Equal(3, Flow.Test.currentSequence);
        Assert.Equal("100", Play.Text("SOT.TextComposite"));

        // A rerun stopped, then a new test: it goes on after sequence 1 (fails: ended as a rerun).
        Play.Command("click SequenceTest.StartSequenceDropdown");
        Flow.UntilRecording();
        Play.Command("click SequenceTest.buttonStopTest");
        Play.Command("key joystick button 0");
        Play.AtPopup("space");
        Assert.False(Flow.Test.fini);
        Assert.Equal(2, Flow.Test.currentSequence);
    }

    [Fact]
    public void StopSequenceEndsTheTrialAndStopTestAllowsANewLaunch()
    {
        Play.Start(plates: Flow.Still());
        Play.Launch(trials: 3, seconds: 30);
        Flow.UntilRecording();
        Play.Seconds(1f);
        Play.Command("click SequenceTest.buttonStopSequence");
        Play.Frames(2);
        Assert.True(Flow.InterTrial);

        Play.Command("key space");
        Play.Frames(2);
        Flow.UntilRecording();
        Assert.Equal(2, Flow.Test.currentEssai);
        Play.Command("click SequenceTest.buttonStopTest");
        Play.Frames(2);
        Assert.False(Flow.Test.testOn);
        Assert.True(Flow.Test.PanelParametre.activeSelf);
        Assert.True(Flow.Test.essai.interactable);

        Play.Command("key joystick button 0");
        Play.Frames(2);
        Assert.False(Flow.Test.PanelParametre.activeSelf);
        Flow.UntilRecording();
        Assert.Equal(1, Flow.Test.currentSequence);
        Assert.Equal(1, Flow.Test.currentEssai);
    }
}

/// <summary>The scoring rules.</summary>
public class ScoresTests
{
    [Fact]
    public void FallInTrialOneWithTrialTwoBestKeepsTheBestScoreAndLeftWrapsByTheTrialCount()
    {
        Play.Start(plates: Flow.Still());
        Play.Launch(trials: 2, seconds: 1);
        Flow.FallAtPopup();

        // Trial 1 fell (0), trial 2 scores 100: trial 2 is picked; left goes to 1, left again wraps to 2.
        Play.Until(() => Flow.ChooseBest);
        Assert.Equal(2, Flow.Test.bestIndex);
        Play.Command("key left");
        Play.Frames(2);
        Assert.Equal(1, Flow.Test.bestIndex);
        Play.Command("key left");
        Play.Frames(2);
        Assert.Equal(2, Flow.Test.bestIndex);

        Play.Command("key space");
        Play.Frames(2);
        Assert.Equal(100f, Flow.Test.synth.bestEquilibrium[0]);
    }

    [Fact]
    public void FallsZeroTheRatiosAndAgePicksNormsAndColours()
    {
        Play.Start(plates: Flow.Still());
        // The age is the DataManager's inspector value: nothing on the screen sets it.
        Flow.Data.age = 65;
        Play.Launch(trials: 1, seconds: 1);
        // Falls in sequences 1, 2 and 5; 3, 4 and 6 score 100.
        foreach (int sequence in new[] { 1, 2, 3, 4, 5, 6 })
            if (sequence == 1 || sequence == 2 || sequence == 5) Flow.FallAtPopup();
            else Play.AtPopup("space");
        Assert.True(Flow.Test.fini);

        Assert.Equal("Chute", Play.Text("SOT.E1S1"));
        Assert.Equal("Chute", Play.Text("SOT.E1S5"));
        Assert.Equal("100", Play.Text("SOT.E1S3"));
        // Sequence 1 at 0: SOM, VIS and VEST take their zero branch; 2 + 5 at 0: DPV does.
        foreach (string ratio in new[] { "SOT.BestSOM", "SOT.BestVIS", "SOT.BestVEST", "SOT.BestDPV" })
            Assert.Equal("0", Play.Text(ratio));
        // (100 + 100 + 0 + 100 + 0 + 0) / 6 = 50.
        Assert.Equal("50", Play.Text("SOT.TextComposite"));

        // Age 65: the 60-69 norms (placeholders in start/Scene.cs): SOM 85, sequence 1 85, sequence 3 80.
        SOT sot = Flow.Test.synth;
        Assert.Equal("85", Play.Text("SOT.Norme_SOM"));
        Assert.Equal("80", sot.sendNorme[2].text);
        Assert.Equal(GlobalFunctions.Localize("59 / 69 ans", "59 / 69 years"), Play.Text("SOT.trancheAge"));
        Assert.Equal(Color.red, sot.colorSOM.color);
        Assert.Equal(Color.red, sot.colorS[0].color);
        Assert.Equal(Color.green, sot.colorS[6].color);
    }

    [Fact]
    public void MissingFirstTrialLeavesTheMeanSOMWithoutScore()
    {
        Play.Start(plates: Flow.Still());
        Play.Launch(trials: 3, seconds: 1);
        for (int i = 0; i < 6; i++) Play.AtPopup("space");
        // Sequence 1 trial 1 without a recording, trials 2 and 3 at 100 % in sequences 1 and 2
        // (fails: -1 + 1 + 1 over 3 trials, 33 %).
        Flow.Data.setRawData(1, 1, null);
        SOT sot = Flow.Test.synth;
        Assert.Equal(-10000f, sot.CalculateEquilibrium(0, 0));
        sot.Synthese();
        Assert.Equal(0f, sot.SOM);
    }
}

/// <summary>A redone trial, a restarted sequence and a new test drop the fall marks.</summary>
public class FallMarksTests
{
    static void Redo()
    {
        Play.Command("key AltGr");
        Play.Frames(2);
        Assert.Equal(Color.white, Flow.Test.boutonChute.GetComponent<Image>().color);
    }

    [Fact]
    public void RedoneTrialAndRestartedSequenceAreScoredFromTheirSway()
    {
        Play.Start(plates: Flow.Still());
        Play.Launch(trials: 2, seconds: 1);
        // Trial 1: a fall, then redone; trial 2: a fall, then the sequence restarted.
        Play.AtPopup("LeftAlt");
        Redo();
        Play.AtPopup("space");
        Play.AtPopup("LeftAlt");
        Redo();
        Assert.False(Flow.Data.getChute(1, 1) || Flow.Data.getChute(1, 2));
        Play.AtPopup("space");
        Play.AtPopup("space");
        // Sequence 2 trial 1: a fall, kept.
        Flow.FallAtPopup();
        for (int i = 0; i < 9; i++) Play.AtPopup("space");
        Assert.True(Flow.Test.fini);

        Assert.Equal(new[] { "100", "100", "Chute" }, new[] { Play.Text("SOT.E1S1"), Play.Text("SOT.E2S1"), Play.Text("SOT.E1S2") });
    }

    [Fact]
    public void NewTestAfterAStopIsScoredFromItsSway()
    {
        Play.Start(plates: Flow.Still());
        Play.Launch(trials: 1, seconds: 1);
        Flow.FallAtPopup();
        Flow.UntilRecording();
        Play.Command("click SequenceTest.buttonStopTest");
        Play.Frames(2);
        Assert.Equal(Color.white, Flow.Test.boutonChute.GetComponent<Image>().color);

        Play.Command("key joystick button 0");
        Play.Frames(2);
        for (int i = 0; i < 6; i++) Play.AtPopup("space");
        Assert.True(Flow.Test.fini);
        foreach (string score in new[] { "SOT.E1S1", "SOT.BestSOM", "SOT.BestVIS", "SOT.BestVEST" })
            Assert.Equal("100", Play.Text(score));
    }
}

/// <summary>Headset mode.</summary>
public class HeadsetTests
{
    [Fact]
    public void TraceComesFromTheHeadsetPoseAndTheViewIsRecentred()
    {
        // Still plates; the headset at 1.60 m, 30 cm right and 20 cm ahead, its x swinging by 2 cm.
        var rows = Enumerable.Range(0, 60).Select(i => Play.Row(8.75f, 8.75f, 8.75f, 8.75f, 8.75f, 8.75f, 8.75f, 8.75f,
            0.3f + 0.02f * Mathf.Sin(i * 0.1f), 1.6f, 0.2f)).ToArray();
        Play.Start(headset: true, plates: rows);
        Play.Frames(2);
        Assert.False(Play.Shown("SequenceTest.tailleInput"));
        Transform rig = Flow.Test.rv.transform;
        Assert.Equal(Vector3.zero, rig.position);

        Play.Launch(trials: 1, seconds: 1);
        // Height from the camera: 160 + 10.85.
        Assert.Equal(170.85f, Flow.Data.getTaille(), 3);
        // The rig moved so that the camera stands over the centre of the plates.
        Assert.InRange(rig.position.x, -0.33f, -0.27f);
        Assert.InRange(rig.position.z, -0.21f, -0.19f);

        Play.Until(() => Flow.ChooseBest);
        List<Vector2> trace = Flow.Data.getCasqueData(1);
        Assert.InRange(trace.Count, 55, 65);
        Assert.Equal(trace, Flow.Data.getRawData(1, 1));
        // The plates stay still, the trace follows the headset.
        Assert.True(trace.Select(p => p.x).Distinct().Count() > 10);
    }
}
