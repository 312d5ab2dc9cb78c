using System.Collections.Generic;
using System.Linq;
using Xunit;

/// <summary>The main job: a whole test through the scene, scored from a recording.</summary>
public class TestRunTests
{
    /// <summary>
    /// Sways front and back: 1.5 s with 60 % of 70 kg on the front cells, 1.5 s with 60 % on the
    /// rear ones, evenly left and right. A 5 s trial holds both plateaus, so the trace's y goes from
    /// 0.4 to 0.6 of the plates' depth.
    /// </summary>
    public static string[] Sway()
    {
        var rows = new List<string>();
        for (int i = 0; i < 90; i++) rows.Add(Play.Row(10.5f, 10.5f, 7f, 7f, 10.5f, 10.5f, 7f, 7f));
        for (int i = 0; i < 90; i++) rows.Add(Play.Row(7f, 7f, 10.5f, 10.5f, 7f, 7f, 10.5f, 10.5f));
        return rows.ToArray();
    }

    [Fact]
    public void SixConditionsInOrderAreScoredFromTheCentreOfPressure()
    {
        Play.Start(plates: Sway());
        Play.Launch(trials: 1, seconds: 5);

        var order = new List<int>();
        for (int i = 0; i < 6; i++)
        {
            Play.Until(() => SequenceTest.instance.PopUp_ChooseBest.activeSelf);
            order.Add(SequenceTest.instance.currentSequence);
            Play.Command("key space");
            Play.Frames(2);
        }

        Assert.Equal(new[] { 1, 2, 3, 4, 5, 6 }, order);
        Assert.True(SequenceTest.instance.fini);
        // 24 cm deep plates, 160 cm tall patient: asin(14.4 / 88.432) - asin(9.6 / 88.432) is
        // 3.139 degrees of sway, so (12.5 - 3.139) / 12.5 = 74.9 %.
        foreach (string score in new[] { "SOT.E1S1", "SOT.E1S2", "SOT.E1S3", "SOT.E1S4", "SOT.E1S5", "SOT.E1S6" })
            Assert.Equal("75", Play.Text(score));
        Assert.Equal("100", Play.Text("SOT.BestSOM"));
        Assert.Equal("100", Play.Text("SOT.BestVIS"));
        Assert.Equal("100", Play.Text("SOT.BestVEST"));
        Assert.Equal("100", Play.Text("SOT.BestDPV"));
        Assert.Equal("75", Play.Text("SOT.TextComposite"));
    }
}
