using System;
using System.Collections;
using System.Threading;
using UnityEngine;

/// <summary>
/// Computes the polar and wavelet images of each sequence off the main thread, then turns them
/// into textures on the main thread and stores them in the DataManager
/// </summary>
public class Threads : MonoBehaviour
{
    public static Threads instance = null;

    public Polaire pol;
    public Ondelette ond;

    /// <summary>
    /// One slot per sequence (0-based): set when the computation of the image ends
    /// </summary>
    public bool[] finThreadsPolaire, finThreadsOndelette1, finThreadsOndelette2;
    /// <summary>
    /// One slot per sequence (0-based): set when the texture is stored in the DataManager
    /// </summary>
    public bool[] PolalreadyDrawn, OndalreadyDrawn;

    // Colours filled by the computations, column i, row j, until the drawing turns them into textures.
    private Color[][][] colPolaire, colOndelette1, colOndelette2;
    // Polaire and Ondelette keep state between calls, so only one computation runs at a time.
    private readonly object calcLock = new object();
    private bool drawing;

    void Awake()
    {
        if (instance == null || instance == this)
        {
            instance = this;
        }
        else
            Destroy(this);

        // Six sequences, as in the DataManager.
        finThreadsPolaire = new bool[6];
        finThreadsOndelette1 = new bool[6];
        finThreadsOndelette2 = new bool[6];
        PolalreadyDrawn = new bool[6];
        OndalreadyDrawn = new bool[6];
        colPolaire = new Color[6][][];
        colOndelette1 = new Color[6][][];
        colOndelette2 = new Color[6][][];
    }

    public int getNumberSequence()
    {
        return DataManager.instance.getNbSequence();
    }

    /// <summary>
    /// Computes the images of sequence n (1-based) with the polar graph's own scaling
    /// </summary>
    public void startCalcThread(int n)
    {
        StartCalc(n, false);
    }

    /// <summary>
    /// Computes the images of sequence n (1-based) with the polar scaling shared by all sequences, for a rerun
    /// </summary>
    public void startSpecialCalcThread(int n)
    {
        StartCalc(n, true);
    }

    private void StartCalc(int n, bool special)
    {
        int i = n - 1;
        // Read on the main thread; the table holds (rho, angle, X, Y) for each point of the chosen trace.
        Vector2 resolution = DataManager.instance.getDimensions();
        float[,] tab = new float[DataManager.instance.getGoodData(n).Count, 4];

        Thread thread = new Thread(() =>
        {
            lock (calcLock)
            {
                try
                {
                    colPolaire[i] = NewColors(resolution);
                    pol.CalcAllAndDraw(n, tab, ref finThreadsPolaire[i], ref colPolaire[i], special);
                    colOndelette1[i] = NewColors(resolution);
                    ond.CalcDraw(n, ref finThreadsOndelette1[i], ref colOndelette1[i], true);
                    colOndelette2[i] = NewColors(resolution);
                    ond.CalcDraw(n, ref finThreadsOndelette2[i], ref colOndelette2[i], false);
                }
                catch (Exception e)
                {
                    Debug.Log("Bug du thread " + n + " == " + e);
                }
            }
        });
        thread.IsBackground = true;
        thread.Start();
    }

    private static Color[][] NewColors(Vector2 resolution)
    {
        Color[][] col = new Color[(int)resolution.x][];
        for (int i = 0; i < col.Length; i++)
        {
            col[i] = new Color[(int)resolution.y];
        }
        return col;
    }

    /// <summary>
    /// Starts the drawing on the main thread, unless it is already running
    /// </summary>
    public void startDrawThread()
    {
        if (!drawing)
        {
            drawing = true;
            StartCoroutine(Draw());
        }
    }

    /// <summary>
    /// Each frame, stores a texture for every finished computation, until every sequence is drawn
    /// </summary>
    private IEnumerator Draw()
    {
        while (!AllDrawn())
        {
            for (int i = 0; i < PolalreadyDrawn.Length; i++)
            {
                if (finThreadsPolaire[i] && colPolaire[i] != null)
                {
                    DataManager.instance.setImagePolaire(i + 1, ToTexture(colPolaire[i]));
                    colPolaire[i] = null;
                    PolalreadyDrawn[i] = true;
                }
                if (finThreadsOndelette1[i] && colOndelette1[i] != null)
                {
                    DataManager.instance.setImageOndelette(i + 1, true, ToTexture(colOndelette1[i]));
                    colOndelette1[i] = null;
                }
                if (finThreadsOndelette2[i] && colOndelette2[i] != null)
                {
                    DataManager.instance.setImageOndelette(i + 1, false, ToTexture(colOndelette2[i]));
                    colOndelette2[i] = null;
                }
                // Both wavelet textures are stored once both computations ended and their colours were used.
                if (finThreadsOndelette1[i] && finThreadsOndelette2[i] && colOndelette1[i] == null && colOndelette2[i] == null)
                {
                    OndalreadyDrawn[i] = true;
                }
            }
            yield return null;
        }
        drawing = false;
    }

    private bool AllDrawn()
    {
        for (int i = 0; i < PolalreadyDrawn.Length; i++)
        {
            if (!PolalreadyDrawn[i] || !OndalreadyDrawn[i])
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Texture whose pixel (i, j) is col[i][j]; Unity objects are only made on the main thread
    /// </summary>
    private Texture2D ToTexture(Color[][] col)
    {
        int width = col.Length;
        int height = col[0].Length;
        Color[] pixels = new Color[width * height];
        for (int i = 0; i < width; i++)
        {
            for (int j = 0; j < height; j++)
            {
                pixels[j * width + i] = col[i][j];
            }
        }
        Texture2D texture = new Texture2D(width, height);
        texture.SetPixels(pixels);
        texture.Apply();
        return texture;
    }

    /// <summary>
    /// Clears the flags and the pending colours of every sequence
    /// </summary>
    public void Reset()
    {
        for (int i = 0; i < PolalreadyDrawn.Length; i++)
        {
            SpecialReset(i);
        }
    }

    /// <summary>
    /// Clears the flags and the pending colours of one sequence (0-based)
    /// </summary>
    public void SpecialReset(int i)
    {
        finThreadsPolaire[i] = false;
        finThreadsOndelette1[i] = false;
        finThreadsOndelette2[i] = false;
        PolalreadyDrawn[i] = false;
        OndalreadyDrawn[i] = false;
        colPolaire[i] = null;
        colOndelette1[i] = null;
        colOndelette2[i] = null;
    }
}
