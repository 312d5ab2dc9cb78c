using System.Collections.Generic;
using System.IO;
using System.Linq;
using I2.Loc;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

/// <summary>Traces and image computations for the chart tests.</summary>
static class Charts
{
    /// <summary>
    /// Sixty points around (x, y), stepping right, up, left, down in turn: the first four at
    /// distance far, the others at near. Exact binary fractions, so the mean is exactly (x, y).
    /// atCentre puts one more point, (x, y) itself, first.
    /// </summary>
    public static List<Vector2> Cross(float x, float y, float far, float near, bool atCentre = false)
    {
        var steps = new[] { new Vector2(1, 0), new Vector2(0, 1), new Vector2(-1, 0), new Vector2(0, -1) };
        var trace = new List<Vector2>();
        if (atCentre) trace.Add(new Vector2(x, y));
        for (int i = 0; i < 60; i++) trace.Add(new Vector2(x, y) + (i < 4 ? far : near) * steps[i % 4]);
        return trace;
    }

    /// <summary>
    /// Computes sequence n's images as SequenceTest does (a rerun: the special scaling) and runs
    /// until Threads stored them; fails on the thread's own error log.
    /// </summary>
    public static void Draw(int n, bool special = false)
    {
        string bug = null;
        Application.LogCallback log = (text, stack, type) => { if (text.StartsWith("Bug du thread")) bug = text; };
        Application.logMessageReceived += log;
        try
        {
            if (special) Threads.instance.startSpecialCalcThread(n);
            else Threads.instance.startCalcThread(n);
            Threads.instance.startDrawThread();
            Play.Until(() => bug != null || (Threads.instance.PolalreadyDrawn[n - 1] && Threads.instance.OndalreadyDrawn[n - 1]));
        }
        finally { Application.logMessageReceived -= log; }
        Assert.Null(bug);
    }

    /// <summary>Height of the coloured bar of a polar image's column (its non-white pixels).</summary>
    public static int Bar(Texture2D image, int column)
    {
        return Enumerable.Range(0, image.height).Count(j => image.GetPixel(column, j) != Color.white);
    }
}

/// <summary>Polar and wavelet images, stabilogram, strategy, COG, ellipses, and saving them.</summary>
public class ChartsTests
{
    [Fact]
    public void ChartsPolarAndWaveletImagesOfASequence()
    {
        Play.Start();
        DataManager.instance.setGoodData(1, Charts.Cross(0.5f, 0.5f, 0.25f, 0.125f));
        Charts.Draw(1);

        var threads = Threads.instance;
        foreach (bool[] flags in new[] { threads.finThreadsPolaire, threads.finThreadsOndelette1, threads.finThreadsOndelette2, threads.PolalreadyDrawn, threads.OndalreadyDrawn })
            Assert.Equal(new[] { true, false, false, false, false, false }, flags);
        Texture2D polar = DataManager.instance.getImagePolaire(1);
        foreach (Texture2D image in new[] { polar, DataManager.instance.getImageOndelette(1, true), DataManager.instance.getImageOndelette(1, false) })
            Assert.Equal(new[] { 500, 500 }, new[] { image.width, image.height });
        // Column 0 is the first point, the farthest, at angle 0: distances scale from [near, far]
        // to [0, 0.8] of the height, so a green bar of 0.8 x 500 = 400 rows.
        Assert.InRange(Charts.Bar(polar, 0), 399, 400);
        Assert.Equal(new Color(0, 1, 0, 1), polar.GetPixel(0, 0));

        // Shown per sequence (the dropdown's sequence 1).
        Play.Command("click Polaire.display");
        Play.Command("click Ondelette.display");
        Assert.Contains("image 500x500", Play.Show("Polaire.image"));
        Assert.Contains("image 500x500", Play.Show("Ondelette.image"));

        // Saving waits for all six sequences: nothing is written yet.
        string folder = Directory.CreateDirectory(Path.Combine(Play.Folder, "images")).FullName;
        DataManager.instance.StartCoroutine(DataManager.instance.SaveAllTextureToFile(folder));
        Play.Frames(20);
        Assert.Empty(Directory.GetFiles(folder));
    }

    [Fact]
    public void ChartsRerunScalesByTheLargestDistanceOfAllSequences()
    {
        Play.Start();
        DataManager.instance.setGoodData(1, Charts.Cross(0.5f, 0.5f, 0.5f, 0.25f));
        DataManager.instance.setGoodData(2, Charts.Cross(0.5f, 0.5f, 0.25f, 0.125f));
        Charts.Draw(1);
        Charts.Draw(2);
        // Own scaling: [0.125, 0.25] to [0, 0.8], the first column 400 rows high.
        Assert.InRange(Charts.Bar(DataManager.instance.getImagePolaire(2), 0), 399, 400);

        // Rerun of sequence 2, as SequenceTest.SpecialInitialize and checkFirst do: the top is
        // now maxAbsolu, sequence 1's 0.5 (over sqrt 2 as all distances), so
        // (0.25 - 0.125) / (0.5 - 0.125) x 0.8 x 500 = 133 rows.
        Threads.instance.SpecialReset(1);
        Charts.Draw(2, special: true);
        Assert.InRange(Charts.Bar(DataManager.instance.getImagePolaire(2), 0), 133, 134);
    }

    [Fact]
    public void ChartsStabilogramScaleFromTheChosenTrace()
    {
        Play.Start();
        Play.Command("set SequenceTest.dureeSequence 30");
        Play.Frames(2);
        DataManager.instance.setGoodData(3, new List<Vector2> { new Vector2(0.4f, 0.2f), new Vector2(0.9f, 0.5f), new Vector2(0.1f, 0.7f) });
        Play.Command("set StatoStabilo.choixIndex 2");

        // y from 0.2 to 0.7, x from 0.1 to 0.9; time in twentieths of 30 s.
        var expected = new Dictionary<string, string>
        {
            { "max_stab7", "0.7000" }, { "med_stab7", "0.4500" }, { "min_stab7", "0.2000" },
            { "max_stab8", "0.9000" }, { "med_stab8", "0.5000" }, { "min_stab8", "0.1000" },
            { "un_vingtieme3", "1.5" }, { "dix_vingtieme3", "15" }, { "vingt_vingtieme3", "30" },
        };
        foreach (var label in expected) Assert.Equal(label.Value, Play.Text("DataManager." + label.Key));
    }

    [Fact]
    public void ChartsStrategyIsTheMeanSpeedOfEachTrial()
    {
        Play.Start();
        Play.Command("set TrialCount 1");
        Play.Command("set SequenceTest.dureeSequence 2");
        Play.Frames(2);
        // Path length with every step (as LongQuad): 0.3-0.4-0.5 triangle, 0.4 up, then 0.4-0.9
        // back to 0 (0.985), 1.885 over 2 s = 94 %/s; 0.257 + 0.828 over 2 s = 54; sequence 6
        // trial 2: 5 x 0.25 = 1.25, 62.5, rounded to even 62. Trial 3 is not run, so its text stays.
        DataManager.instance.setRawData(1, 1, new List<Vector2> { new Vector2(0.1f, 0.1f), new Vector2(0.4f, 0.5f), new Vector2(0.4f, 0.9f), new Vector2(0, 0) });
        DataManager.instance.setRawData(1, 2, new List<Vector2> { new Vector2(0.2f, 0.2f), new Vector2(0.2f, 0.457f), new Vector2(0.9f, 0.9f) });
        DataManager.instance.setRawData(6, 2, Enumerable.Range(0, 6).Select(i => new Vector2(0.25f * (i % 2), 0.5f)).ToList());
        StrategyAnalysis.instance.listStrats3[0].text = "-";
        StrategyAnalysis.instance.calcMovementStrategy();

        string Strat(int trial, int sequence) { return Play.Text("StrategyAnalysis.listStrats" + trial + "[" + (sequence - 1) + "]"); }
        Assert.Equal(new[] { "94", "54", "0", "0", "62", "-" }, new[] { Strat(1, 1), Strat(2, 1), Strat(1, 6), Strat(2, 5), Strat(2, 6), Strat(3, 1) });
    }

    [Fact]
    public void ChartsTimerTextInBothLanguages()
    {
        Play.Start();
        try
        {
            LocalizationManager.CurrentLanguage = "French";
            Play.Launch(trials: 1, seconds: 5);
            Play.Seconds(3.5f);
            Assert.True(SequenceTest.instance.testOn);
            Assert.Equal("Temps Restant = ", Play.Text("SequenceTest.timer"));
            LocalizationManager.CurrentLanguage = "English";
            Play.Frames(2);
            Assert.Equal("Remaining Time = ", Play.Text("SequenceTest.timer"));
        }
        finally { LocalizationManager.CurrentLanguage = "English"; }
    }

    /// <summary>
    /// A finished test (1 trial, 1 s sequences) of a patient of 70 kg, 14 kg on each front cell of
    /// the right plate, 7 kg on the others; one reading in three moves 0.7 kg from the rear to the
    /// front of the right plate. Then the charts are saved.
    /// </summary>
    [Fact]
    public void ChartsFinishedTestShowsEllipsesAndCOGAndSavesEveryChart()
    {
        string row = Play.Row(7, 7, 7, 7, 14, 14, 7, 7);
        Play.Start(plates: new[] { row, row, Play.Row(7, 7, 7, 7, 14.7f, 14, 6.3f, 7) });
        Play.Launch(trials: 1, seconds: 1);
        for (int i = 0; i < 6; i++) Play.AtPopup("space");
        Assert.True(SequenceTest.instance.fini);

        Assert.NotEmpty(DataManager.instance.Elr1.Points);
        Assert.True(DataManager.instance.Elr1.gameObject.activeSelf);
        // Mean centre of pressure (the smoothing leaves a ripple below 0.001): y = (42 - 28 + 1.4 / 3)
        // / 70; x = (-14 + 21 + (21 - 14) / 13) / 70, the inner cells at 5 / 65 of the half-width;
        // as anchors 0.5 + half of each.
        var start = new Vector2(0.5f + 0.05f * 14f / 13f, 0.6f + 0.01f / 3f);
        RectTransform[] markers = COGalignment.instance.markers;
        for (int i = 0; i < markers.Length; i++)
        {
            Assert.Equal(i < 6, markers[i].gameObject.activeSelf);
            if (i < 6) Assert.True(Vector2.Distance(start, markers[i].anchorMin) < 1e-3f, "marker " + i + " at " + markers[i].anchorMin);
        }

        Play.Until(() => Threads.instance.PolalreadyDrawn.All(d => d) && Threads.instance.OndalreadyDrawn.All(d => d));
        Play.Seconds(1);
        Assert.Contains("image 1024x1024", Play.Show("StatoStabilo.image"));

        // The folder dialog reads the next console line: empty cancels.
        ConsoleInput.Type("");
        Play.Command("click SaveImage.saveAll");
        Play.Frames(40);
        Assert.Empty(Directory.GetFiles(Play.Folder, "*.png", SearchOption.AllDirectories));

        string folder = Directory.CreateDirectory(Path.Combine(Play.Folder, "charts")).FullName;
        ConsoleInput.Type(folder);
        Play.Command("click SaveImage.saveAll");
        Play.Frames(40);
        var expected = new List<string> { "SOT.png", "Essais.png", "Strat.png", "COG.png" };
        for (int n = 1; n <= 6; n++)
            expected.AddRange(new[] { "Polaire_" + n, "Ondelette_1_" + n, "Ondelette_2_" + n, "Stato_" + n }.Select(f => f + ".png"));
        string[] files = Directory.GetFiles(folder);
        Assert.Equal(expected.OrderBy(f => f), files.Select(Path.GetFileName).OrderBy(f => f));
        foreach (string file in files)
            Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, File.ReadAllBytes(file).Take(4));
    }
}

/// <summary>The calculations of the confidence ellipse, the polar image and the wavelet image.</summary>
public class ChartCalculationTests
{
    static EllipseDeConfiance Ellipse() { return SequenceTest.instance.GetComponent<EllipseDeConfiance>(); }

    [Fact]
    public void EllipseCentreOfTheSecondSequence()
    {
        Play.Start();
        DataManager.instance.setGoodData(1, Charts.Cross(0.5f, 0.5f, 0.25f, 0.125f));
        DataManager.instance.setGoodData(2, new List<Vector2> { new Vector2(0.25f, 0.5f), new Vector2(0.5f, 0.75f), new Vector2(0.75f, 1f), new Vector2(1f, 0.25f) });
        Ellipse().CalcAllAndDraw(1);
        Ellipse().CalcAllAndDraw(2);
        Assert.Equal(0.625f, Ellipse().Xmean);
        Assert.Equal(0.625f, Ellipse().Ymean);
    }

    /// <summary>
    /// Sequence n's drawn ellipse against its trace: the centre is the mean, the half-axes are
    /// sqrt(4.6 x) the eigenvalues of the trace's covariance matrix (the points are drawn from
    /// t = 0 in steps of 0.01 pi: point 0 ends the long axis, point 50 the short one, point 100
    /// the other end of the long one). Returns the long axis.
    /// </summary>
    static double CheckEllipse(int n)
    {
        List<Vector2> trace = DataManager.instance.getGoodData(n), ellipse = DataManager.instance.getEllipseDeConfiance(n - 1);
        int count = trace.Count;
        double mx = trace.Average(p => p.x), my = trace.Average(p => p.y);
        double vx = trace.Sum(p => (p.x - mx) * (p.x - mx)) / (count - 1), vy = trace.Sum(p => (p.y - my) * (p.y - my)) / (count - 1);
        double cov = trace.Sum(p => (p.x - mx) * (p.y - my)) / (count - 1);
        double root = System.Math.Sqrt((vx - vy) * (vx - vy) / 4 + cov * cov);
        double longAxis = System.Math.Sqrt(4.6 * ((vx + vy) / 2 + root)), shortAxis = System.Math.Sqrt(4.6 * ((vx + vy) / 2 - root));

        Vector2 centre = (ellipse[0] + ellipse[100]) / 2;
        Assert.Equal(mx, centre.x, 1e-4);
        Assert.Equal(my, centre.y, 1e-4);
        Assert.Equal(longAxis, Vector2.Distance(ellipse[0], centre), 1e-4);
        Assert.Equal(shortAxis, Vector2.Distance(ellipse[50], centre), 1e-4);
        return longAxis;
    }

    /// <summary>
    /// A test (1 trial, 1 s sequences) swaying in a tilted cloud, 3.5 kg from the left
    /// plate's rear-left cell to the right plate's front-right one and 1.75 kg between the front
    /// and rear cells, at two other rates; then sequence 1's trace with x still and y a sine, and
    /// that trace twice as wide.
    /// </summary>
    [Fact]
    public void EllipseAxesFromTheTraceCovariance()
    {
        var rows = Enumerable.Range(0, 120).Select(i =>
        {
            float d = 3.5f * Mathf.Sin(i * 0.3f), f = 1.75f * Mathf.Sin(i * 0.7f);
            return Play.Row(8.75f + f, 8.75f + f, 8.75f - d - f, 8.75f - f, 8.75f + f, 8.75f + d + f, 8.75f - f, 8.75f - f);
        }).ToArray();
        Play.Start(plates: rows);
        Play.Launch(trials: 1, seconds: 1);
        for (int i = 0; i < 6; i++) Play.AtPopup("space");
        Assert.True(SequenceTest.instance.fini);
        for (int n = 1; n <= 6; n++) Assert.True(CheckEllipse(n) > 0.01, "sequence " + n);

        DataManager.instance.setGoodData(1, Enumerable.Range(0, 60).Select(i => new Vector2(0.5f, 0.5f + 0.05f * Mathf.Sin(i * 0.3f))).ToList());
        Ellipse().CalcAllAndDraw(1);
        CheckEllipse(1);

        List<Vector2> trace = DataManager.instance.getGoodData(2);
        Vector2 mean = new Vector2(trace.Average(p => p.x), trace.Average(p => p.y));
        double width = CheckEllipse(2);
        DataManager.instance.setGoodData(2, trace.Select(p => mean + 2 * (p - mean)).ToList());
        Ellipse().CalcAllAndDraw(2);
        Assert.Equal(2 * width, CheckEllipse(2), 1e-4);
    }

    [Fact]
    public void EllipseOfAOnePointTraceBailsOut()
    {
        Play.Start();
        DataManager.instance.setGoodData(1, Charts.Cross(0.5f, 0.5f, 0.25f, 0.125f));
        DataManager.instance.setGoodData(2, new List<Vector2> { new Vector2(0.5f, 0.5f) });
        Ellipse().CalcAllAndDraw(1);
        Ellipse().CalcAllAndDraw(2);
        Assert.NotEmpty(DataManager.instance.Elr1.Points);
        Assert.Empty(DataManager.instance.Elr2.Points);
        Assert.Empty(DataManager.instance.getEllipseDeConfiance(1));
    }

    [Fact]
    public void PolarCentreOfTheSecondSequence()
    {
        Play.Start();
        DataManager.instance.setGoodData(1, Charts.Cross(0.5f, 0.5f, 0.25f, 0.125f));
        DataManager.instance.setGoodData(2, Charts.Cross(0.25f, 0.75f, 0.25f, 0.125f));
        Charts.Draw(1);
        Charts.Draw(2);
        Assert.Equal(0.25f, SequenceTest.instance.pol.Xmean);
        Assert.Equal(0.75f, SequenceTest.instance.pol.Ymean);
    }

    [Fact]
    public void PolarImageOfATraceStartingAtItsCentre()
    {
        Play.Start();
        DataManager.instance.setGoodData(1, Charts.Cross(0.5f, 0.5f, 0.25f, 0.125f, atCentre: true));
        Charts.Draw(1);
        Assert.NotNull(DataManager.instance.getImagePolaire(1));
    }

    /// <summary>A two-point trace, a trace along y = x whose far end is below the mean, their path.</summary>
    [Fact]
    public void EllipseAngleAndPathOfShortTraces()
    {
        Play.Start();
        var traces = new[] { new List<Vector2> { new Vector2(0.25f, 0.25f), new Vector2(0.75f, 0.75f) },
            new List<Vector2> { new Vector2(0.2f, 0.2f), new Vector2(0.6f, 0.6f), new Vector2(0.65f, 0.65f), new Vector2(0.7f, 0.7f) } };
        foreach (List<Vector2> trace in traces)
        {
            DataManager.instance.setGoodData(1, trace);
            Ellipse().CalcAllAndDraw(1);
            Assert.Equal(45f, Ellipse().angleRotation, 3);
            // Every step: 0.5 x sqrt 2 for both.
            Assert.Equal(0.5f * Mathf.Sqrt(2), Ellipse().longueurQuad, 5);
        }
    }

    /// <summary>The polar extremes of a sequence loaded again, and a sequence with no data.</summary>
    [Fact]
    public void PolarExtremesOfAReloadedSequenceAndNoData()
    {
        Play.Start();
        Polaire pol = SequenceTest.instance.pol;
        DataManager.instance.setGoodData(1, Charts.Cross(0.5f, 0.5f, 0.25f, 0.125f));
        pol.CalcMaxMin(1);
        DataManager.instance.setGoodData(1, Charts.Cross(0.5f, 0.5f, 0.125f, 0.0625f));
        pol.CalcMaxMin(1);
        var data = DataManager.instance;
        Assert.Equal(new[] { 0.625f, 0.375f, 0.625f, 0.375f }, new[] { data.getMaxStab1(), data.getMinStab1(), data.getMaxStab2(), data.getMinStab2() });

        data.setGoodData(2, null);
        pol.CalcMaxMin(2);
        bool fin = false;
        Color[][] col = null;
        pol.CalcAllAndDraw(2, new float[0, 4], ref fin, ref col, false);
        Assert.False(fin);
    }

    /// <summary>
    /// The first wavelet image of a run (the component's stride factor is still 1 s x 4,
    /// so the low lines step two samples): the bottom row, line 510, shows sample 1 (columns 9 to
    /// 16) filled from sample 2 (columns 17 to 24).
    /// </summary>
    [Fact]
    public void WaveletCellsBetweenStridedSamplesAreFilled()
    {
        Play.Start();
        Play.Command("set SequenceTest.dureeSequence 1");
        Play.Frames(2);
        DataManager.instance.setGoodData(1, Enumerable.Range(0, 60).Select(i => new Vector2(0.5f, 0.5f + 0.2f * Mathf.Sin(i * 0.2f))).ToList());
        // No frame runs until the computation ends, as none runs between its start and its stride in Unity.
        Threads.instance.startCalcThread(1);
        Assert.True(System.Threading.SpinWait.SpinUntil(() => Threads.instance.finThreadsOndelette1[0], 60000));
        Threads.instance.startDrawThread();
        Play.Until(() => Threads.instance.OndalreadyDrawn[0]);
        Texture2D image = DataManager.instance.getImageOndelette(1, true);
        // Not the gradient's start (blue), which an unfilled cell shows.
        Assert.NotEqual(Color.blue, image.GetPixel(17, 0));
        Assert.Equal(image.GetPixel(17, 0), image.GetPixel(9, 0));
    }
}
