/*
 * Builds a wavelet scalogram of one sequence's sway trace and displays it as a color image.
 * loadData fetches the sequence's points from DataManager and splits them into Xsource/Ysource
 * along with their min and max. CalcDraw convolves the chosen axis with a Gaussian-windowed
 * complex oscillation (Morlet form) at nbRaie frequencies. It stores 2·ln(magnitude/√FIR length +
 * 1) in a [sample, frequency] grid, and PaintLine maps that grid onto the caller's Color[][]
 * buffer through colorGradient. display shows the image DataManager already holds, or polls every
 * 0.1 s until one appears, then redraws the two axis graphs using the stored bounds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Ondelette : MonoBehaviour
{
    // --------------------------   PUBLIC  ------------------------------
    public int index;
    /// <summary>
    /// Divisor in CutCouleur: magnitudes at or above this value saturate to the top gradient color.
    /// </summary>
    [Range(0.001f, 1)]
    public float maxAmplitude;
    public AnimationCurve animCurve;
    public Gradient colorGradient;
    public bool axeChoisi = true;
    /// <summary>
    /// fMin and fMax are divided by 100 in FrequenceCourante, and fech is the sampling rate used to
    /// size each FIR and its time step.
    /// </summary>
    public float fMin = 10f, fMax = 999f, fech = 75f;
    public int nbRaie = 512;
    // -------------------------- Privée -----------------------------
    private List<Vector2> data = new List<Vector2>();
    private List<float> Xsource = new List<float>();
    private List<float> Ysource = new List<float>();
    private float[,] ondelettePrincipale, ondeletteSecondaire;
    private float[] tabAxePrincipal, tabAxeSecondaire, mereR, mereI;
    public bool mode3D = false;
    private bool frequenceSuivante, finCalcul;
    public int pitchHorizontal, pitchVertical;
    public float facteurConvolution;
    // -------------------------- Reférences -----------------------------
    public SequenceTest st;
    private Texture2D texture, tmp;
    private Vector2 resolution;
    public RawImage image;
    public SensorGraph X_Axis, Y_Axis;
    public Toggle medioLateral, anteroPosterieur, complet;
    public GameObject panel2D, panel3D;
    // ---------------------------------------------- 
    public Dropdown choixIndex;
    public float maxYStab, minYStab, maxXStab, minXStab;
    public GameObject popUp;

    // Start is called before the first frame update
    void Start()
    {
        // Both textures are sized from DataManager's dimensions, which PaintLine also uses as the
        // pixel grid.
        resolution = DataManager.instance.getDimensions();
        texture = new Texture2D((int)resolution.x, (int)resolution.y);
        tmp = new Texture2D((int)resolution.x, (int)resolution.y);
        loadData();

    }

    private void OnApplicationQuit()
    {
        Debug.Log("Destroy textures");
        // Releases the two textures created in Start.
        Destroy(texture);
        Destroy(tmp);
    }

    // Update is called once per frame
    void Update()
    {
        if (st != null && st.dureeSequence.text != string.Empty)
        {
            // Adds four times the sequence duration to the point count, for example "30" with 900
            // points gives 1020. A larger value shrinks stepTime in CalcDraw. The text must parse
            // as an integer, because int.Parse throws otherwise.
            facteurConvolution = (int.Parse(st.dureeSequence.text) * 4f) + data.Count;
        }
    }

    private void MaxMin()
    {
        // Must run after FillTableXY has set the four bounds; display calls loadData first for
        // that reason.
        DataManager.instance.setMaxStab1(maxYStab);
        DataManager.instance.setMinStab1(minYStab);
        DataManager.instance.setMaxStab2(maxXStab);
        DataManager.instance.setMinStab2(minXStab);
        DataManager.instance.SetEchelleOndelette();
    }
    private void FillTableXY()
    {
        // Xsource and Ysource are appended to and never cleared here, so callers clear them before
        // calling.
        float maximumY = -1000, minimumY = 1000, maximumX = -1000, minimumX = 1000;
        for (int i = 0; i < data.Count; i++)
        {
            Xsource.Add(data[i].x);
            Ysource.Add(data[i].y);
            if (data[i].y > maximumY)
            {
                maximumY = data[i].y;
            }
            if (data[i].y < minimumY)
            {
                minimumY = data[i].y;
            }
            if (data[i].x > maximumX)
            {
                maximumX = data[i].x;
            }
            if (data[i].x < minimumX)
            {
                minimumX = data[i].x;
            }
        }
        maxYStab = maximumY;
        minYStab = minimumY;
        maxXStab = maximumX;
        minXStab = minimumX;
    }



    public void display()
    {
        popUp.SetActive(false);
        Xsource.Clear();
        Ysource.Clear();
        // Dropdown entry 0 maps to sequence 1. loadData leaves data unchanged when index is 0.
        index = choixIndex.value + 1;
        // Reads the toggles before the lookup, because the cached image is keyed by both index and
        // axis.
        changeAxis();
        if (DataManager.instance.getImageOndelette(index, axeChoisi) != null)
        {
            image.texture = DataManager.instance.getImageOndelette(index, axeChoisi);
            loadData();
            MaxMin();
            DrawStabilos();
        }

        else
        {
            popUp.SetActive(true);
            // The popup stays visible while waitForImage polls.
            StartCoroutine(waitForImage(index, axeChoisi));
        }
    }

    IEnumerator waitForImage(int index, bool axe)
    {
        while (DataManager.instance.getImageOndelette(index, axe) == null)
        {
            yield return new WaitForSeconds(0.1f);
        }
        popUp.SetActive(false);
        // Calls display again, which re-reads the dropdown and toggles, so the image shown matches
        // the current selection rather than the one requested.
        display();
    }


    /// <summary>
    /// col must be indexed [resolution.x][resolution.y]. finThreads is set true only at the very
    /// end, after painting and garbage collection, so a caller can poll it to know the buffers are
    /// complete.
    /// </summary>
    public void CalcDraw(int index, ref bool finThreads, ref Color[][] col, bool axe)
    {
        Debug.Log("START THREAD ONDELETTE " + index + " sur axe == " + axe);
        Xsource.Clear();
        Ysource.Clear();
        axeChoisi = axe;
        mode3D = false;
        resolution = DataManager.instance.getDimensions();
        this.index = index;

        loadData();
        if (data != null && data.Count > 1)
        {
            frequenceSuivante = false; finCalcul = false;
            ondelettePrincipale = null; ondeletteSecondaire = null; tabAxePrincipal = null; tabAxeSecondaire = null;
            tabAxePrincipal = new float[data.Count];
            tabAxeSecondaire = new float[data.Count];

            FillTableXY();

            if (axeChoisi == true)
            {
                // axe true analyses Y as the main axis; false analyses X.
                tabAxePrincipal = Ysource.ToArray();
                tabAxeSecondaire = Xsource.ToArray();
            }
            else
            {
                tabAxePrincipal = Xsource.ToArray();
                tabAxeSecondaire = Ysource.ToArray();
            }

            pitchHorizontal = data.Count;
            pitchVertical = nbRaie;
            ondelettePrincipale = new float[pitchHorizontal, nbRaie];
            ondeletteSecondaire = new float[pitchHorizontal, nbRaie];
            // fcour starts at the last line and counts down to 0. In FrequenceCourante this raises
            // the frequency: with the defaults, 511 of 512 gives about 0.1009, and 0 gives 0.1 +
            // 9.89·99/100 ≈ 9.89.
            int fcour = nbRaie - 1;
            float MaxOndel = 0, MinOndel = 10, MaxOndelMO = 0, MinOndelMO = 10, mySample = 0, mySampleMO = 0;

            float frequence = FrequenceCourante(fcour, pitchVertical);
            // Columns computed per step. For example, with 750 points at fech 75,
            // facteurConvolution 790 and a frequency of 0.1, the value is round(10/79) = 0, which
            // is raised to 1, so every sample is computed.
            float stepTime = Mathf.Round((pitchHorizontal / fech) / (facteurConvolution * frequence));
            if (stepTime < 1) { stepTime = 1; }
            //On parcourt les fréquences a priori par ondelettes mount d'Horlet du fenetre dans l'ordre décroissant (pour minimiser l'emcombrement de la FIR de la mère
            while (!finCalcul)
            {
                // Five seconds of samples per cycle of the current frequency, so low frequencies
                // need long filters. For example, 375/0.1009 ≈ 3717 taps, and 375/9.89 ≈ 38.
                float tailleFIR = Mathf.Round(fech * 5 / frequence);
                mereR = new float[(int)tailleFIR];
                mereI = new float[(int)tailleFIR];
                for (int i = 0; i < tailleFIR - 1; i++)
                {
                    mereR[i] = mereI[i] = 0;
                }
                for (int j = 0; j < tailleFIR - 1; j++)
                {
                    // The taps span t from −3 to 3, covering three standard deviations of the
                    // Gaussian on each side.
                    float _t = -3 + 6 * j / tailleFIR;
                    mereR[j] = (1 / Mathf.Sqrt(Mathf.PI * 2)) * Mathf.Exp(-((_t * _t) / 2)) * Mathf.Cos(5 * Mathf.PI / 3 * _t);
                    mereI[j] = (1 / Mathf.Sqrt(Mathf.PI * 2)) * Mathf.Exp(-((_t * _t) / 2)) * Mathf.Sin(5 * Mathf.PI / 3 * _t);
                }

                //convolution signal mère sur le tableau de data;
                //pour tous les pas de chronologie
                int sample = 0;
                while (sample < pitchHorizontal)
                {
                    // Centers the filter on the current sample, so the window starts half a filter
                    // length earlier.
                    int currentTime = Mathf.RoundToInt(sample - (tailleFIR / 2));

                    //rapproduit ce qui se passerait en réel;"memoire vive"
                    float tMereR = 0, tMereI = 0, tMereRMO = 0, tMereIMO = 0;
                    //calcul du résultat la convolution actuelle
                    for (int j = 0; j < tailleFIR - 1; j++)
                    {//parcourt de la TF
                        if (currentTime < 0)
                        {
                            // Before the start of the signal the index is mirrored, so time −k
                            // reads sample k.
                            if (-currentTime < pitchHorizontal)
                            {
                                tMereR += tabAxePrincipal[-currentTime] * mereR[j];
                                tMereI += tabAxePrincipal[-currentTime] * mereI[j];
                                if (mode3D)
                                {
                                    tMereRMO += tabAxeSecondaire[-currentTime] * mereR[j];
                                    tMereIMO += tabAxeSecondaire[-currentTime] * mereI[j];
                                }
                            }

                        }
                        else if (currentTime > pitchHorizontal - 1)
                        {
                            // Past the end, the index is reflected about the last sample: with 10
                            // points, time 11 reads 18 − 11 = 7. Beyond twice the last index, taps
                            // add nothing.
                            if (currentTime <= 2 * (pitchHorizontal - 1))
                            {
                                tMereR += tabAxePrincipal[2 * (pitchHorizontal - 1) - currentTime] * mereR[j];
                                tMereI += tabAxePrincipal[2 * (pitchHorizontal - 1) - currentTime] * mereI[j];
                                if (mode3D)
                                {
                                    tMereRMO += tabAxeSecondaire[2 * (pitchHorizontal - 1) - currentTime] * mereR[j];
                                    tMereIMO += tabAxeSecondaire[2 * (pitchHorizontal - 1) - currentTime] * mereI[j];
                                }
                            }
                            //sinon si on ne rentre pas en estrapolation, l'erreur dû au bord du trajet est nulle?
                        }
                        else
                        { //entrée en memoire normale
                            tMereR += tabAxePrincipal[currentTime] * mereR[j];
                            tMereI += tabAxePrincipal[currentTime] * mereI[j];
                            if (mode3D)
                            {
                                tMereRMO += tabAxeSecondaire[currentTime] * mereR[j];
                                tMereIMO += tabAxeSecondaire[currentTime] * mereI[j];
                            }
                        }

                        currentTime++;

                    }
                    //FIN PASSE Convolution;
                    float tempoAp = (2 * Mathf.Log((Mathf.Sqrt((tMereR * tMereR) + (tMereI * tMereI)) / Mathf.Sqrt(tailleFIR) + 1)));

                    ondelettePrincipale[sample, fcour] = tempoAp;

                    if (tempoAp > MaxOndel)
                    {
                        MaxOndel = tempoAp;
                    }
                    if (tempoAp < MinOndel)
                    {
                        MinOndel = tempoAp;
                    }

                    float tempoApMO = (2 * Mathf.Log((Mathf.Sqrt((tMereRMO * tMereRMO) + (tMereIMO * tMereIMO)) / Mathf.Sqrt(tailleFIR) + 1)));
                    if (mode3D)
                    {
                        ondeletteSecondaire[sample, fcour] = tempoApMO;
                        if (tempoApMO > MaxOndelMO)
                        {
                            MaxOndelMO = tempoApMO;
                        }
                        if (tempoApMO < MinOndelMO)
                        {
                            MinOndelMO = tempoAp;
                        }
                    }
                    //remplissage au cas ou l'écartement des pixels sur l'horizontale est superieur a la périodicité.
                    if (stepTime > 1 && sample > 0)
                    {
                        // When stepTime skips columns, the skipped columns behind the current
                        // sample receive the same value, so the grid has no empty cells.
                        for (float q = sample - (stepTime - 1); q < sample; q++)
                        {
                            ondelettePrincipale[(int)q, fcour] = tempoAp;
                            if (mode3D)
                            {
                                float lerpMO = mySampleMO + (tempoApMO - mySampleMO) * ((q - (sample - (stepTime - 1))) / (stepTime - 1));
                                ondeletteSecondaire[(int)q, fcour] = tempoApMO;
                            }
                        }
                    }

                    // Set on the previous pass, so the last column has just been written before
                    // moving on. The break leaves the sample loop, and the outer loop then
                    // rebuilds the filter for the next frequency.
                    if (frequenceSuivante)
                    {
                        fcour--;
                        if (fcour < 0)
                        {
                            finCalcul = true;
                            break;
                        }
                        frequence = FrequenceCourante(fcour, pitchVertical);
                        stepTime = Mathf.Round(pitchHorizontal / fech / (facteurConvolution * frequence)); //lissage purement esthétiquement
                        if (stepTime < 1) { stepTime = 1; }
                        frequenceSuivante = false;
                        break;
                    }

                    // Clamps the final step onto the last sample so the right edge is always
                    // computed, then flags that the frequency should change after it.
                    if (sample + stepTime > pitchHorizontal - 1)
                    {
                        stepTime = pitchHorizontal - 1 - sample;
                        sample = pitchHorizontal - 1;
                        if (stepTime < 1) { stepTime = 1; }
                        frequenceSuivante = true;
                    }
                    else
                    {
                        sample += (int)stepTime;

                    }
                    mySample = tempoAp; mySampleMO = tempoApMO;

                }//fin tour positionnement tchronologique
            }//fin fréquence

            PaintLine(ref col);

        }
        else
        {
            Debug.Log("pas de data!!");
        }
        System.GC.Collect();
        finThreads = true;


    }

    void PaintLine(ref Color[][] col)
    {
        try
        {

            int j = 0;
            Debug.Log("axe choisi == " + axeChoisi);
            // Each pixel samples the grid by scaling: column i reads sample
            // i·pitchHorizontal/width, and row k reads line k·nbRaie/height.
            for (int i = 0; i < resolution.x; i++)
            {
                j = (int)resolution.y - 1;
                for (int k = 0; k < resolution.y; k++)
                {
                    float _val = ondelettePrincipale[(int)(i * (pitchHorizontal / resolution.x)), (int)(k * (pitchVertical / resolution.y))];
                    _val = CutCouleur(_val);
                    col[i][j] = couleurOndel(_val);
                    j--;
                }
            }

        }
        catch (System.Exception e)
        {
            // Errors are logged and not rethrown, so CalcDraw still sets finThreads.
            Debug.Log("BUG PaintLine Ondel " + index + " " + e);
        }
    }
    private float NonLineaire(float val)
    {
        return animCurve.Evaluate(val);
    }
    private float CutCouleur(float valeur)
    {
        // Values below 0.006 become 0; the others are scaled and clamped. With maxAmplitude 0.5,
        // 0.3 becomes 0.6 and 0.8 becomes 1.
        if (valeur < 0.006f)
        {
            return 0;
        }
        return Mathf.Clamp(valeur / maxAmplitude, 0.0f, 1.0f);
    }

    private Color couleurOndel(float val)
    {

        return colorGradient.Evaluate(val);
    }


    private float FrequenceCourante(int fcour, int pitchV)
    {
        // Maps line fcour onto a logarithmic scale: the term 10^(2·(1 − fcour/pitchV)) runs from 1
        // to 100, so the result runs from fMin/100 up to fMax/100 with denser spacing at low
        // frequencies.
        return ((fMin) / 100) + ((fMax - fMin) / 100 * ((Mathf.Pow(10, 2 * (1 - ((float)fcour / pitchV)))) - 1) / Mathf.Pow(10, 2));
    }

    private void DrawStabilos()
    {

        for (int i = 0; i < data.Count; i++)
        {
            if (X_Axis)
            {
                // Normalizes each value into [−1, 1]: with min 2 and max 6, a value of 5 gives
                // 2·3/4 − 1 = 0.5.
                X_Axis.AddPoint((2 * (Xsource[i] - minXStab) / (maxXStab - minXStab) - 1), -1);
            }
            if (Y_Axis)
            {
                Y_Axis.AddPoint((2 * (Ysource[i] - minYStab) / (maxYStab - minYStab) - 1), -1);
            }
        }
    }

    public void changeAxis()
    {
        // When both toggles or neither are on, axeChoisi keeps its previous value.
        if (!medioLateral.isOn && anteroPosterieur.isOn)
        {
            axeChoisi = true;
        }
        else if (medioLateral.isOn && !anteroPosterieur.isOn)
        {
            axeChoisi = false;
        }
        if (complet.isOn)
        {
            mode3D = true;
        }
        else
        {
            mode3D = false;
        }
    }

    public void updatePanel()
    {
        if (mode3D == false)
        {
            panel2D.SetActive(true);
            panel3D.SetActive(false);
        }
        else
        {
            panel2D.SetActive(false);
            panel3D.SetActive(true);
        }
    }

    public void loadData()
    {
        // Index 0 keeps the current list, which starts empty.
        if (index != 0)
        {
            data = DataManager.instance.getGoodData(index);
        }
        if (X_Axis)
        {
            // Graph capacity follows the point count so one full sequence fits.
            X_Axis.maxPoints = data.Count;
        }
        if (Y_Axis)
        {
            Y_Axis.maxPoints = data.Count;
        }
        FillTableXY();
    }
}
