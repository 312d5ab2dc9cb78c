/*
 * Drives a running scene through the Play helpers to check the force plates, the motion platform
 * controller and several small UI components against hand-computed values. Plate loads come from
 * recorded rows passed to Play.Start. The tests then advance frames or seconds, type console
 * commands and read readouts, toggles and component fields. Devices holds the steps these tests
 * share: switching the recording and rebuilding the scene, cutting a readout after its colon,
 * calling the controller's protected send by reflection, and reading back the manager's stored
 * modifier. Each test starts its own scene and advances at least one frame before checking
 * anything the frame loop refreshes.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using KForce;
using LorreNix.KFORCEPackage;
using LorreNix.MotionPlatformPackage;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

static class Devices
{
    /// <summary>A fresh scene in the current folder playing that recording, before its first frame.</summary>
    public static void Rebuild(string recording)
    {
        // The path is set before the reset and the build, so the scene built next reads this
        // recording; passing the current KForcePlates.RecordingPath just gives a fresh scene on
        // the same rows.
        KForcePlates.RecordingPath = recording;
        Engine.Reset(Play.Frame);
        Scene.Build(false);
    }

    /// <summary>A readout's value, after its localized "Label : ".</summary>
    public static string Value(string name) { return Play.Text(name).Split(':')[1].Trim(); }

    /// <summary>What P5MP_Controller's Update sends, through its protected SendDataToPlatform.</summary>
    public static void Send(Modifier modifier)
    {
        // The exact parameter list picks the overload that takes one Modifier. After a rename,
        // GetMethod returns null and the call throws, and Invoke throws if the active controller
        // is not a P5MP_Controller.
        typeof(P5MP_Controller).GetMethod("SendDataToPlatform", BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { typeof(Modifier) }, null)
            .Invoke(MotionPlatform_Manager.GetActiveController(), new object[] { modifier });
    }

    /// <summary>
    /// Reading back through the manager checks the values after the side factors were applied, not
    /// the ones passed to Send.
    /// </summary>
    public static Modifier Current() { return MotionPlatform_Manager.instance.GetCurrentModifiers(); }
}

/// <summary>The plates' live readouts, cursor, sway graphs and connection state.</summary>
public class PlatesTests
{
    [Fact]
    public void LoadsGiveTheReadoutsTheCursorAndTheSwayGraphs()
    {
        // Left plate FL 10, FR 20, RL 5, RR 5 (40 kg); right plate FL 5, FR 10, RL 5, RR 10 (30 kg).
        Play.Start(plates: new[] { Play.Row(10, 20, 5, 5, 5, 10, 5, 10) });
        Play.Seconds(2);

        // The eight cells sum to 70, shown with one decimal.
        Assert.Equal("70.0kg", Devices.Value("PlatformsPanel.Text_Weight_Global"));
        // Shares are rounded to whole percents: 40 / 70 = 57.14 gives 57 and 30 / 70 = 42.86 gives
        // 43, and front 45 / 70 = 64.29 gives 64.
        Assert.Equal("57%", Devices.Value("PlatformsPanel.Text_Pressure_Left_Global"));   // 40 / 70
        Assert.Equal("43%", Devices.Value("PlatformsPanel.Text_Pressure_Right_Global"));  // 30 / 70
        Assert.Equal("40.0kg", Devices.Value("PlatformsPanel.Text_Weight_Left"));
        Assert.Equal("30.0kg", Devices.Value("PlatformsPanel.Text_Weight_Right"));
        Assert.Equal("64%", Devices.Value("PlatformsPanel.Text_Pressure_Front_Global"));  // 45 / 70
        Assert.Equal("36%", Devices.Value("PlatformsPanel.Text_Pressure_Rear_Global"));   // 25 / 70
        Assert.Equal("75%", Devices.Value("PlatformsPanel.Text_Pressure_Left_Front"));    // 30 / 40
        Assert.Equal("25%", Devices.Value("PlatformsPanel.Text_Pressure_Left_Rear"));
        Assert.Equal("50%", Devices.Value("PlatformsPanel.Text_Pressure_Right_Front"));   // 15 / 30
        Assert.Equal("50%", Devices.Value("PlatformsPanel.Text_Pressure_Right_Rear"));

        // Outer cells at -1 and 1, inner ones at -+5/65: x = (-15 - 25*5/65 + 10*5/65 + 20) / 70
        // = 250 / 4550; y = (45 - 25) / 70 = 2/7. The anchor is 0.5 + axis / 2.
        float x = 250f / 4550f, y = 2f / 7f;
        Vector2 cursor = Object.FindObjectOfType<FeedBack>().cursor.anchorMin;
        Assert.Equal(0.5f + x / 2, cursor.x, 4);
        Assert.Equal(0.5f + y / 2, cursor.y, 4);
        // After 2 s (ten time constants) the smooth axis has reached the raw one.
        Assert.Equal(x, KFORCE_Manager.Inputs.GetAxis().x, 3);
        Assert.Equal(y, KFORCE_Manager.Inputs.GetAxis().y, 3);

        FeedBack feedBack = Object.FindObjectOfType<FeedBack>();
        // Last() is the newest sample in each graph's buffer; the front graph carries the y axis
        // and the right graph the x axis.
        Assert.Equal(y, feedBack.sensorFront._values.Last(), 4);
        Assert.Equal(x, feedBack.sensorRight._values.Last(), 4);
        // The step from the prefilled zeros is drawn flat, then up (fails: one slope from the start).
        Vector2[] line = GameObject.Find("FeedBack.sensorFront.line").GetComponent<UnityEngine.UI.Extensions.UILineRenderer>().Points;
        // Each point is compared with the one before it. A pair passes if it is level or if its x
        // gap is under 1.5/199, so a rise may only happen between close points.
        for (int i = 1; i < line.Length; i++)
            Assert.True(line[i].y == line[i - 1].y || line[i].x - line[i - 1].x < 1.5f / 199);

        Assert.False(Play.Shown("FeedBack.popUp_KFORCEConnection"));
        Assert.Equal("Reading", Play.Text("FeedBack.Text_Connection"));
    }

    [Fact]
    public void AnEmptyPlateGivesTheMiddleAndNoShares()
    {
        Play.Start(plates: new[] { Play.Row(0, 0, 0, 0, 0, 0, 0, 0) });
        Play.Frames(2);

        // With no weight the cursor sits at the centre, the total reads 0.0kg and every share
        // shows "---%" instead of a ratio over zero.
        Assert.Equal(new Vector2(0.5f, 0.5f), Object.FindObjectOfType<FeedBack>().cursor.anchorMin);
        Assert.Equal("0.0kg", Devices.Value("PlatformsPanel.Text_Weight_Global"));
        Assert.Equal("---%", Devices.Value("PlatformsPanel.Text_Pressure_Left_Global"));
        Assert.Equal("---%", Devices.Value("PlatformsPanel.Text_Pressure_Front_Global"));
        Assert.Equal("---%", Devices.Value("PlatformsPanel.Text_Pressure_Right_Rear"));
        Assert.Equal("Reading", Play.Text("FeedBack.Text_Connection"));
    }

    [Fact]
    public void AnUnreadableRowOrNoRecordingShowsTheConnectionPopup()
    {
        // A row with a non-numeric field cannot be read. The state turns to Error without any
        // frame being advanced, and the flexible-mode panel shows its error object rather than the
        // searching one.
        Play.Start(plates: new[] { "10,20,five" });
        Assert.Equal("Error", Play.Text("FeedBack.Text_Connection"));
        Assert.True(Play.Shown("FeedBack.popUp_KFORCEConnection"));
        Assert.True(Play.Shown("PS_2RM_150_UIManager.OBJ_FlexibleModeError"));
        Assert.False(Play.Shown("PS_2RM_150_UIManager.OBJ_FlexibleModeSearching"));
        Assert.Equal("---%", Devices.Value("PlatformsPanel.Text_Pressure_Left_Global"));

        // The test never writes this file, so the rebuilt scene has nothing to read. Three frames
        // later the state is "Searching", the popup stays up, and the panel swaps the error object
        // for the searching one.
        Devices.Rebuild(Path.Combine(Play.Folder, "missing.csv"));
        Play.Frames(3);
        Assert.Equal("Searching", Play.Text("FeedBack.Text_Connection"));
        Assert.True(Play.Shown("FeedBack.popUp_KFORCEConnection"));
        Assert.False(Play.Shown("PS_2RM_150_UIManager.OBJ_FlexibleModeError"));
        Assert.True(Play.Shown("PS_2RM_150_UIManager.OBJ_FlexibleModeSearching"));
    }
}

/// <summary>The P5MP controller's factors, operator panel, flexible mode, centring, emergency stop.</summary>
public class MotionPlatformTests
{
    [Fact]
    public void SlidersSetTheFactorsOfEachSideAndThePanelShowsTheAngles()
    {
        Play.Start();
        // Each entry is a slider's suffix followed by its percent, joined into one set command.
        foreach (var slider in new[] { "Global 80", "Front 60", "Back 40", "Left 40", "Right 20" })
            Play.Command("set PS_2RM_150_UIManager.Slider_" + slider);
        Play.Frames(1);

        // Pitch 0.5 leans front: 0.5 * 0.8 * 0.6; roll -0.4 leans right: -0.4 * 0.8 * 0.2; up 0.5 * 0.8.
        Devices.Send(new Modifier(0.5f, -0.4f, 0.5f));
        // A positive pitch takes the front factor and a negative roll takes the right one; the
        // global factor scales all three axes.
        Assert.Equal(0.24f, Devices.Current().pitch, 5);
        Assert.Equal(-0.064f, Devices.Current().roll, 5);
        Assert.Equal(0.4f, Devices.Current().up, 5);
        Play.Frames(1);
        // Half amplitudes: front 0.6 * 7.7 / 2 = 2.31, back 0.4 * 7.7 / 2 = 1.54, left 0.4 * 12.1 / 2
        // = 2.42, right 0.2 * 12.1 / 2 = 1.21; the current angle is the sent modifier times them.
        Assert.Equal("0.6", Play.Text("PS_2RM_150_UIManager.Text_CurrentAngleFront"));  // 0.24 * 2.31
        Assert.Equal("---", Play.Text("PS_2RM_150_UIManager.Text_CurrentAngleBack"));
        Assert.Equal("---", Play.Text("PS_2RM_150_UIManager.Text_CurrentAngleLeft"));
        Assert.Equal("0.1", Play.Text("PS_2RM_150_UIManager.Text_CurrentAngleRight"));  // 0.064 * 1.21
        // The maxima are the half amplitudes at one decimal after "/ ": 2.31, 1.54, 2.42 and 1.21
        // give 2.3, 1.5, 2.4 and 1.2.
        Assert.Equal("/ 2.3°", Play.Text("PS_2RM_150_UIManager.Text_MaxAngleFront"));
        Assert.Equal("/ 1.5°", Play.Text("PS_2RM_150_UIManager.Text_MaxAngleBack"));
        Assert.Equal("/ 2.4°", Play.Text("PS_2RM_150_UIManager.Text_MaxAngleLeft"));
        Assert.Equal("/ 1.2°", Play.Text("PS_2RM_150_UIManager.Text_MaxAngleRight"));
        Assert.Equal("80%", Play.Text("PS_2RM_150_UIManager.Value_Global"));
        Assert.Equal("20%", Play.Text("PS_2RM_150_UIManager.Value_Right"));

        // Back and left: -0.5 * 0.8 * 0.4 and 0.4 * 0.8 * 0.4.
        Devices.Send(new Modifier(-0.5f, 0.4f, 0f));
        // A negative pitch now takes the back factor and a positive roll the left one.
        Assert.Equal(-0.16f, Devices.Current().pitch, 5);
        Assert.Equal(0.128f, Devices.Current().roll, 5);
        Play.Frames(1);
        Assert.Equal("---", Play.Text("PS_2RM_150_UIManager.Text_CurrentAngleFront"));
        // 0.16 * 1.54 ≈ 0.246 shows as "0.2" and 0.128 * 2.42 ≈ 0.310 as "0.3"; front and right
        // return to "---".
        Assert.Equal("0.2", Play.Text("PS_2RM_150_UIManager.Text_CurrentAngleBack"));   // 0.16 * 1.54
        Assert.Equal("0.3", Play.Text("PS_2RM_150_UIManager.Text_CurrentAngleLeft"));   // 0.128 * 2.42
        Assert.Equal("---", Play.Text("PS_2RM_150_UIManager.Text_CurrentAngleRight"));
    }

    [Fact]
    public void FlexibleModeFollowsThePlatesFromConditionFourUntilGoNormal()
    {
        // 28 kg on the left plate's rear inner cell, 42 kg on the right plate's front outer cell:
        // x = (42 - 28 * 5/65) / 70 = 37/65, y = (42 - 28) / 70 = 0.2.
        Play.Start(plates: new[] { Play.Row(0, 0, 0, 28, 0, 42, 0, 0) });
        MotionPlatform_FlexibleMode flexible = MotionPlatform_Manager.GetActiveController().plateformFlexibleMode;
        Play.Launch(trials: 1, seconds: 1);
        // Each pass checks that the mode is still off and then ends one sequence with space; the
        // third space brings sequence 4, where the mode and its toggle turn on.
        for (int condition = 1; condition <= 3; condition++)
        {
            Assert.False(flexible.IsFlexibleModeActive());
            Play.AtPopup("space");
        }
        Assert.Equal(4, SequenceTest.instance.currentSequence);
        Assert.True(flexible.IsFlexibleModeActive());
        Assert.Equal("PS_2RM_150_UIManager.Toggle_FlexibleMode: shown, on", Play.Show("PS_2RM_150_UIManager.Toggle_FlexibleMode"));

        // What P5MP's Update sends in flexible mode: pitch from y, roll from x, no height.
        Vector2 pitchRoll = flexible.KFORCERotationsToMotionVR(KFORCE_Manager.Inputs.GetAxis());
        Assert.Equal(0.2f, pitchRoll.x, 3);
        Assert.Equal(37f / 65f, pitchRoll.y, 3);
        // No slider was moved, so the stored values match the converted ones to three decimals.
        Devices.Send(new Modifier(pitchRoll, 0));
        Assert.Equal(0.2f, Devices.Current().pitch, 3);
        Assert.Equal(37f / 65f, Devices.Current().roll, 3);
        // With the sensibility on (0.5), half of it.
        Play.Command("click PS_2RM_150_UIManager.SetUsingSensibility true");
        // 37/65 × 0.5 = 18.5/65 ≈ 0.285.
        Assert.Equal(18.5f / 65f, flexible.KFORCERotationsToMotionVR(KFORCE_Manager.Inputs.GetAxis()).y, 3);

        Play.Command("click SequenceTest.goNormal");
        Play.Frames(1);
        Assert.False(flexible.IsFlexibleModeActive());
        Assert.Equal("PS_2RM_150_UIManager.Toggle_FlexibleMode: shown, off", Play.Show("PS_2RM_150_UIManager.Toggle_FlexibleMode"));
    }

    [Fact]
    public void CentreAndRestoreMoveForTwoSecondsWithTheTogglesLocked()
    {
        Play.Start();
        Devices.Send(new Modifier(0.5f, -0.4f, 0.5f));  // factors 1: sent as is
        MotionVR_BaseController controller = MotionPlatform_Manager.GetActiveController();
        Toggle position = Object.FindObjectOfType<PS_2RM_150_UIManager>().Toggles_PlatformPositionControl[0];

        // Centring runs as a coroutine on the controller, and the first position toggle stays
        // locked while it moves.
        Play.Command("click PS_2RM_150_UIManager.CenterIt true");
        Play.Frames(1);
        Assert.True(controller.IsMovedByCoroutine());
        Assert.False(position.interactable);
        Play.Seconds(1);
        // One second into the two-second move, the pitch is checked to one decimal against half of
        // 0.5.
        Assert.Equal(0.25f, Devices.Current().pitch, 1);  // halfway to level
        // The extra 1.2 s passes the two-second end with margin; by then the toggle is unlocked
        // and pitch and roll are exactly 0.
        Play.Seconds(1.2f);
        Assert.False(controller.IsMovedByCoroutine());
        Assert.True(position.interactable);
        Assert.Equal(0f, Devices.Current().pitch);
        Assert.Equal(0f, Devices.Current().roll);

        // Restoring moves back to the modifier stored before centring, checked after 2.2 s.
        Play.Command("click PS_2RM_150_UIManager.RestoreIt true");
        Play.Frames(1);
        Assert.True(controller.IsMovedByCoroutine());
        Play.Seconds(2.2f);
        Assert.False(controller.IsMovedByCoroutine());
        Assert.Equal(0.5f, Devices.Current().pitch, 5);
        Assert.Equal(-0.4f, Devices.Current().roll, 5);
        Assert.Equal(0.5f, Devices.Current().up, 5);
    }

    /// <summary>The operator panel's toggles, ticked on the console, reach the controller.</summary>
    [Fact]
    public void PanelTogglesTurnTheModesOnAndOffAndTheCentreToggleCentres()
    {
        Play.Start();
        MotionVR_BaseController controller = MotionPlatform_Manager.GetActiveController();
        MotionPlatform_FlexibleMode flexible = controller.plateformFlexibleMode;
        // The method groups bind to these controller and flexible-mode instances, so each call
        // reads the state at that moment.
        var modes = new Dictionary<string, System.Func<bool>>
        {
            { "Toggle_ManualMode", controller.IsControllerByUser },
            { "Toggle_FlexibleMode", flexible.IsFlexibleModeActive },
            { "Toggle_FlexibleModeSensibility", flexible.IsUsingSensibility },
        };
        // Each toggle is set on and then off with two frames after each, so the state must follow
        // in both directions, and every mode ends off before the next is tested.
        foreach (var mode in modes)
            foreach (bool on in new[] { true, false })
            {
                Play.Command("set PS_2RM_150_UIManager." + mode.Key + " " + on);
                Play.Frames(2);
                Assert.Equal(on, mode.Value());
                Assert.EndsWith(on ? "on" : "off", Play.Show("PS_2RM_150_UIManager." + mode.Key));
            }

        Toggle park = Object.FindObjectOfType<PS_2RM_150_UIManager>().Toggles_PlatformPositionControl[0];
        // Ticking the second position toggle starts a coroutine move and locks the first toggle,
        // as centring does.
        Play.Command("set PS_2RM_150_UIManager.Toggles_PlatformPositionControl[1] true");
        Play.Frames(1);
        Assert.True(controller.IsMovedByCoroutine());
        Assert.False(park.interactable);
    }

    [Fact]
    public void EmergencyStopTicksThePositionToggleAndManualModeShows()
    {
        Play.Start();
        const string stop = "PS_2RM_150_UIManager.Toggles_PlatformPositionControl[1]";
        Assert.EndsWith("off", Play.Show(stop));
        // The flag is set on the controller directly, not through the panel; one frame later the
        // panel ticks the second position toggle.
        MotionPlatform_Manager.GetActiveController()._emergencyStop = true;
        Play.Frames(1);
        Assert.EndsWith("on", Play.Show(stop));

        // Manual mode can still be switched on after the stop, and its toggle follows.
        Play.Command("click PS_2RM_150_UIManager.SetManualMode true");
        Play.Frames(1);
        Assert.True(MotionPlatform_Manager.GetActiveController().IsControllerByUser());
        Assert.EndsWith("on", Play.Show("PS_2RM_150_UIManager.Toggle_ManualMode"));
    }
}

/// <summary>SliderValue, TrialCountFromGhost, DefilementFeedBack, ResetScrollView, ModeSouple.</summary>
public class SmallComponentsTests
{
    [Fact]
    public void GhostTrialCountSetsTheDropdownThenFollowsIt()
    {
        Play.Start();
        // A fresh scene before its first frame means the ghost text below is in place before the
        // component first reads it.
        Devices.Rebuild(KForcePlates.RecordingPath);
        var ghost = Object.FindObjectOfType<TrialCountFromGhost>();
        ghost.ghostText.text = "2";
        Play.Frames(1);
        Assert.Equal(2, ghost.dropdown.value);  // read at the end of the second frame
        Play.Frames(1);
        Assert.Equal(1, ghost.dropdown.value);  // "2" less deltaIndex 1
        // With the dropdown at index 0 the ghost text reads "1": the index plus one.
        Play.Command("set TrialCount 0");
        Play.Frames(1);
        Assert.Equal("1", ghost.ghostText.text);

        Devices.Rebuild(KForcePlates.RecordingPath);
        ghost = Object.FindObjectOfType<TrialCountFromGhost>();
        // Ghost text that is not a number leaves the dropdown at 0 after two frames.
        ghost.ghostText.text = "three";
        Play.Frames(2);
        Assert.Equal(0, ghost.dropdown.value);
    }

    [Fact]
    public void SliderValueScrollingResetScrollViewAndModeSouple()
    {
        Play.Start();
        Play.Command("set PS_2RM_150_UIManager.Slider_Global 42.4");
        Play.Frames(1);
        Assert.Equal("42%", Play.Text("SliderValue.text"));

        // A 500 x 100 strip: ceil(500 / 100) + 1 tiles.
        var strip = Object.FindObjectOfType<DefilementFeedBack>();
        Assert.Equal(6, strip.content.childCount);
        // After one frame the padding shifts the tiles left by the offset, and the offset wraps as
        // 150 - 100 = 50, so the next frame pads by -50.
        strip.offset = 150;
        Play.Frames(1);
        Assert.Equal(-150, strip.horizontalLayoutGroup.padding.left);
        Assert.Equal(150, strip.horizontalLayoutGroup.padding.right);
        Assert.Equal(50f, strip.offset);  // wrapped by the height
        Play.Frames(1);
        Assert.Equal(-50, strip.horizontalLayoutGroup.padding.left);

        var view = new GameObject("Scroll View");
        view.GetComponent<RectTransform>().anchorMin = view.GetComponent<RectTransform>().anchorMax = new Vector2(0.5f, 0.5f);
        // After a frame, ResetScrollView stretches the anchors from (0, 0) to (1, 1), replacing
        // the centred anchors set above.
        view.AddComponent<ResetScrollView>();
        var souple = view.AddComponent<ModeSouple>();
        Play.Frames(1);
        Assert.Equal(Vector2.zero, view.GetComponent<RectTransform>().anchorMin);
        Assert.Equal(Vector2.one, view.GetComponent<RectTransform>().anchorMax);

        // Each S press flips modeSouple, so two presses bring it back to false.
        Play.Command("key S");
        Play.Frames(1);
        Assert.True(souple.modeSouple);
        Play.Command("key S");
        Play.Frames(1);
        Assert.False(souple.modeSouple);
    }
}
