/*
 * Holds one shared store for six numbered sequences, reached through the static instance set in
 * Awake: point lists per sequence and per trial, fall flags, textures for each sequence, and the
 * UI line renderers, cursors and axis labels that show them. Start and reloadParam size every
 * array to six sequences with three trial slots each. Most accessors take one-based numbers and
 * shift them to zero-based slots. The SetEchelle methods turn tempsSequence, the stab bounds and
 * maxAbsolu into label text. Stored textures are encoded to JPG or PNG on request, and
 * SaveAllTextureToFile writes them all once Threads reports every sequence drawn.
 */
using UnityEngine.UI.Extensions;
using UnityEngine.UI;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System;

public class DataManager : MonoBehaviour
{
    /// <summary>
    /// Shared handle assigned in Awake; it stays null until a DataManager has woken, and later
    /// duplicates never replace it.
    /// </summary>
    public static DataManager instance=null;
    /// <summary>
    /// Trials per sequence, 1 to 3. Start sets 3 and reloadParam may replace it from the dropdown,
    /// but the trial arrays below always keep three slots whatever this value is.
    /// </summary>
    public int nbEssais;
    public int nbSequences;
    public GameObject PanelSequence, PanelPolaire,PanelOndelette;
    /// <summary>
    /// Width and height in pixels of the scratch texture that PolaireToJpg and SaveTextureToFile
    /// create before copying a polar image into it; getDimensions returns the pair as a Vector2.
    /// </summary>
    public int dimensionX=500;
    public int dimensionY=500;
    /// <summary>
    /// Indexed [sequence][trial], both zero-based, six by three after Start; setRawData and
    /// getRawData shift one-based numbers onto it, so sequence 2, trial 3 lands in [1][2].
    /// </summary>
    public List<Vector2>[][] tableRawData=null;
    /// <summary>
    /// One list per sequence, written and read through setGoodData and getGoodData with one-based
    /// sequence numbers.
    /// </summary>
    public List<Vector2>[] goodRawData;
    public List<Vector2>[] traceSmooth=null;
    public List<Vector2>[] tableCasqueData=null;
    public GameObject stato1, stato2, stato3, stato4, stato5, stato6;
    /// <summary>
    /// One ellipse point list per sequence; setEllipse writes it with a one-based number while
    /// getEllipseDeConfiance reads it with a zero-based one.
    /// </summary>
    public List<Vector2>[] el=null;


    /// <summary>
    /// Three parallel sets of six renderers, numbered 1 to 6 by the get...LineRenderer switches;
    /// activeLineRenderer shows either the Plr set or the csq set, never both at once.
    /// </summary>
    public UILineRenderer Plr1, Plr2, Plr3, Plr4, Plr5, Plr6;
    public UILineRenderer Elr1, Elr2, Elr3, Elr4, Elr5, Elr6;
    public UILineRenderer csq1, csq2, csq3, csq4, csq5, csq6;

    /// <summary>
    /// Numbered 1 to 6 by getCursorSmooth and activationCursor; numbers outside that range give
    /// null or change nothing.
    /// </summary>
    public GameObject cursorSmooth1, cursorSmooth2, cursorSmooth3, cursorSmooth4, cursorSmooth5, cursorSmooth6;

    public float RF, RR, LF, LR;
    /// <summary>
    /// tempsSequence is the top value of every time axis: each SetEchelle method labels twenty
    /// ticks at one-twentieth steps of it.
    /// </summary>
    public int tempsSequence, tempsPause;
    public float maxPolaire;
    /// <summary>
    /// The two stab ranges are printed by all three SetEchelle methods with four decimals, together
    /// with their midpoint.
    /// </summary>
    public float maxStab1;
    public float minStab1;
    public float maxStab2;
    public float minStab2;

    /// <summary>
    /// Fall flags indexed [sequence][trial], zero-based, six by three, all false after Start or
    /// reloadParam; setChute and getChute take one-based numbers and check no bounds.
    /// </summary>
    public bool[][] chute;

    /// <summary>
    /// Twenty time-axis labels for the polar panel; SetEchellePolaire gives the k-th label k/20 of
    /// tempsSequence.
    /// </summary>
    public GameObject un_vingtieme;
    public GameObject deux_vingtieme;
    public GameObject trois_vingtieme;
    public GameObject quatre_vingtieme;
    public GameObject cinq_vingtieme;
    public GameObject six_vingtieme;
    public GameObject sept_vingtieme;
    public GameObject huit_vingtieme;
    public GameObject neuf_vingtieme;
    public GameObject dix_vingtieme;
    public GameObject onze_vingtieme;
    public GameObject douze_vingtieme;
    public GameObject treize_vingtieme;
    public GameObject quatorze_vingtieme;
    public GameObject quinze_vingtieme;
    public GameObject seize_vingtieme;
    public GameObject dix_sept_vingtieme;
    public GameObject dix_huit_vingtieme;
    public GameObject dix_neuf_vingtieme;
    public GameObject vingt_vingtieme;

    /// <summary>
    /// Stab labels for the polar panel: max, midpoint and min of the first and second stab ranges.
    /// </summary>
    public GameObject max_stab1;
    public GameObject med_stab1;
    public GameObject min_stab1;
    public GameObject max_stab2;
    public GameObject med_stab2;
    public GameObject min_stab2;

    /// <summary>
    /// Polar radius labels filled from maxAbsolu; the quarter and eighth labels together give eight
    /// even steps from maxAbsolu/8 up to maxAbsolu.
    /// </summary>
    public GameObject un_quart;
    public GameObject deux_quart;
    public GameObject trois_quart;
    public GameObject un_huitieme;
    public GameObject trois_huitieme;
    public GameObject cinq_huitieme;
    public GameObject sept_huitieme;
    public GameObject huit_huitieme;

    /// <summary>
    /// Second set of twenty time labels, written by SetEchelleOndelette with the same steps as the
    /// polar set.
    /// </summary>
    public GameObject un_vingtieme2;
    public GameObject deux_vingtieme2;
    public GameObject trois_vingtieme2;
    public GameObject quatre_vingtieme2;
    public GameObject cinq_vingtieme2;
    public GameObject six_vingtieme2;
    public GameObject sept_vingtieme2;
    public GameObject huit_vingtieme2;
    public GameObject neuf_vingtieme2;
    public GameObject dix_vingtieme2;
    public GameObject onze_vingtieme2;
    public GameObject douze_vingtieme2;
    public GameObject treize_vingtieme2;
    public GameObject quatorze_vingtieme2;
    public GameObject quinze_vingtieme2;
    public GameObject seize_vingtieme2;
    public GameObject dix_sept_vingtieme2;
    public GameObject dix_huit_vingtieme2;
    public GameObject dix_neuf_vingtieme2;
    public GameObject vingt_vingtieme2;

    /// <summary>
    /// Sets 3 and 4 are written by SetEchelleOndelette and sets 7 and 8 below by SetEchelleStato,
    /// all from the first and second stab ranges.
    /// </summary>
    public GameObject max_stab3;
    public GameObject med_stab3;
    public GameObject min_stab3;
    public GameObject max_stab4;
    public GameObject med_stab4;
    public GameObject min_stab4;
    public GameObject max_stab5;
    public GameObject med_stab5;
    public GameObject min_stab5;
    public GameObject max_stab6;
    public GameObject med_stab6;
    public GameObject min_stab6;

    /// <summary>
    /// Third set of twenty time labels, written by SetEchelleStato.
    /// </summary>
    public GameObject un_vingtieme3;
    public GameObject deux_vingtieme3;
    public GameObject trois_vingtieme3;
    public GameObject quatre_vingtieme3;
    public GameObject cinq_vingtieme3;
    public GameObject six_vingtieme3;
    public GameObject sept_vingtieme3;
    public GameObject huit_vingtieme3;
    public GameObject neuf_vingtieme3;
    public GameObject dix_vingtieme3;
    public GameObject onze_vingtieme3;
    public GameObject douze_vingtieme3;
    public GameObject treize_vingtieme3;
    public GameObject quatorze_vingtieme3;
    public GameObject quinze_vingtieme3;
    public GameObject seize_vingtieme3;
    public GameObject dix_sept_vingtieme3;
    public GameObject dix_huit_vingtieme3;
    public GameObject dix_neuf_vingtieme3;
    public GameObject vingt_vingtieme3;

    public GameObject max_stab7;
    public GameObject med_stab7;
    public GameObject min_stab7;
    public GameObject max_stab8;
    public GameObject med_stab8;
    public GameObject min_stab8;

    /// <summary>
    /// Per-sequence textures numbered 1 to 6. The wavelet ones come in pairs: _1 is chosen by an
    /// axe or axis argument of true and _2 by false.
    /// </summary>
    public Texture2D ImagePolaire1, ImagePolaire2, ImagePolaire3, ImagePolaire4, ImagePolaire5, ImagePolaire6;
    public Texture2D Ondelette1_1, Ondelette1_2, Ondelette2_1, Ondelette2_2, Ondelette3_1, Ondelette3_2, Ondelette4_1, Ondelette4_2, Ondelette5_1, Ondelette5_2, Ondelette6_1, Ondelette6_2;
    public Texture2D Stato1, Stato2, Stato3, Stato4, Stato5, Stato6;
    /// <summary>
    /// SOT, Essais, Strat and COG are single textures with their own setters; DestroyTextures frees
    /// them but clear does not touch them.
    /// </summary>
    public Texture2D SOT;

    public Texture2D Essais;
    public Texture2D Strat;
    public Texture2D COG;

    public Button go;
    public float taille;
    public int age=-1;
    /// <summary>
    /// Dropdown whose zero-based selection, plus one, gives the trial count in reloadParam.
    /// </summary>
    public Dropdown dp;

    public SOT st;

    /// <summary>
    /// Filled by SaveAllTextureToFile three entries per sequence, so it needs at least 3 ×
    /// nbSequences entries, 18 for six sequences.
    /// </summary>
    public Text[] BytesData;

    /// <summary>
    /// Top of the polar radius scale; SetEchellePolaire splits it into quarters and eighths for the
    /// radius labels.
    /// </summary>
    public float maxAbsolu;


    /// <summary>
    /// Runs after Awake. nbEssais is set to 3 before reloadParam so it holds a count even when the
    /// dropdown value is rejected there.
    /// </summary>
    private void Start()
    {
        maxAbsolu = -1000;
        nbEssais = 3;
        // go and dp are dereferenced inside reloadParam, so both must be assigned in the
        // Inspector. Whatever storage reloadParam builds is replaced by the allocation further
        // down, which runs regardless of the dropdown.
        reloadParam(nbEssais);

        // Only the sequence panel is visible at start; the polar and wavelet panels stay hidden.
        PanelSequence.SetActive(true);
        PanelPolaire.SetActive(false);
        PanelOndelette.SetActive(false);

        // These slots start empty, so their getters return null and DestroyTextures skips them
        // until images are stored.
        ImagePolaire1 = null;
        ImagePolaire2 = null;
        ImagePolaire3 = null;
        ImagePolaire4 = null;
        ImagePolaire5 = null;
        ImagePolaire6 = null;

        Ondelette1_1 = null;
        Ondelette1_2 = null;
        Ondelette2_1 = null;
        Ondelette2_2 = null;
        Ondelette3_1 = null;
        Ondelette3_2 = null;
        Ondelette4_1 = null;
        Ondelette4_2 = null;
        Ondelette5_1 = null;
        Ondelette5_2 = null;
        Ondelette6_1 = null;
        Ondelette6_2 = null;

        Stato1 = null;
        Stato2 = null;
        Stato3 = null;
        Stato4 = null;
        Stato5 = null;
        Stato6 = null;

        this.SOT = null;
        Essais = null;

        // Six sequences, each with three trial slots: tableRawData becomes 6 × 3 empty lists and
        // chute 6 × 3 false flags, and the other per-sequence lists start empty.
        nbSequences = 6;

       
            tableRawData = new List<Vector2>[nbSequences][];

            goodRawData = new List<Vector2>[nbSequences];

            traceSmooth = new List<Vector2>[nbSequences];

            tableCasqueData = new List<Vector2>[nbSequences];

            el = new List<Vector2>[nbSequences];

            chute = new bool[nbSequences][];
            for (int i = 0; i < nbSequences; i++)
            {
                tableRawData[i] = new List<Vector2>[3];

                goodRawData[i] = new List<Vector2>();

                chute[i] = new bool[3];

                for (int k = 0; k < 3; k++)
                {
                    tableRawData[i][k] = new List<Vector2>();
                    chute[i][k] = false;
                }


                traceSmooth[i] = new List<Vector2>();

                tableCasqueData[i] = new List<Vector2>();

                el[i] = new List<Vector2>();
            }
        
    }

    /// <summary>
    /// Rebuilds the session storage for a new trial count. Previously stored point lists and fall
    /// flags are dropped, while the texture slots are left as they are.
    /// </summary>
    public void reloadParam(int nb)
    {
        // go is disabled on every call, including when the count is rejected and nothing else
        // changes.
        go.interactable = false;

        // The count comes from the dropdown: selection 0 gives 1 trial and selection 2 gives 3.
        nb = dp.value + 1;

        // Only counts 1 to 3 are accepted, matching the three trial slots allocated per sequence.
        if (nb < 4 && nb > 0)
        {
            nbEssais = nb;
            nbSequences = 6;
            tableRawData = null;
            goodRawData = null;
            tableCasqueData = null;
            traceSmooth = null;
            el = null;

            tableRawData = new List<Vector2>[nbSequences][];

            goodRawData = new List<Vector2>[nbSequences];

            traceSmooth = new List<Vector2>[nbSequences];

            tableCasqueData = new List<Vector2>[nbSequences];

            el = new List<Vector2>[nbSequences];

            chute = new bool[nbSequences][];
            for (int i = 0; i < nbSequences; i++)
            {
                tableRawData[i] = new List<Vector2>[3];

                goodRawData[i] = new List<Vector2>();

                chute[i] = new bool[3];

                for (int k = 0; k < 3; k++)
                {
                    tableRawData[i][k] = new List<Vector2>();

                    chute[i][k] = false;
                }

                traceSmooth[i] = new List<Vector2>();

                tableCasqueData[i] = new List<Vector2>();

                el[i] = new List<Vector2>();
            }

            // Reached only for an accepted count and only after the new arrays are in place.
            SequenceTest.instance.changeSize(nb);
            st.Initialize();
        }
    }

    /// <summary>
    /// Frees every texture slot, including SOT, Strat, Essais and COG. Each is checked with Unity's
    /// object truth test, which is false for both null and already destroyed textures, so a second
    /// call destroys nothing twice. The fields keep their references, so afterwards they test false
    /// but are not null.
    /// </summary>
    public void DestroyTextures()
    {
        Debug.Log("DestroyTextures");

        if (ImagePolaire1)
            Destroy(ImagePolaire1);

        if (ImagePolaire2)
            Destroy(ImagePolaire2);

        if (ImagePolaire3)
            Destroy(ImagePolaire3);

        if (ImagePolaire4)
            Destroy(ImagePolaire4);

        if (ImagePolaire5)
            Destroy(ImagePolaire5);

        if (ImagePolaire6)
            Destroy(ImagePolaire6);

        if (Ondelette1_1)
            Destroy(Ondelette1_1);

        if (Ondelette2_1)
            Destroy(Ondelette2_1);

        if (Ondelette3_1)
            Destroy(Ondelette3_1);

        if (Ondelette4_1)
            Destroy(Ondelette4_1);

        if (Ondelette5_1)
            Destroy(Ondelette5_1);

        if (Ondelette6_1)
            Destroy(Ondelette6_1);

        if (Ondelette1_2)
            Destroy(Ondelette1_2);

        if (Ondelette2_2)
            Destroy(Ondelette2_2);

        if (Ondelette3_2)
            Destroy(Ondelette3_2);

        if (Ondelette4_2)
            Destroy(Ondelette4_2);

        if (Ondelette5_2)
            Destroy(Ondelette5_2);

        if (Ondelette6_2)
            Destroy(Ondelette6_2);

        if (Stato1)
            Destroy(Stato1);

        if (Stato2)
            Destroy(Stato2);

        if (Stato3)
            Destroy(Stato3);

        if (Stato4)
            Destroy(Stato4);

        if (Stato5)
            Destroy(Stato5);

        if (Stato6)
            Destroy(Stato6);

        if (SOT)
            Destroy(SOT);

        if (Strat)
            Destroy(Strat);

        if (Essais)
            Destroy(Essais);

        if (COG)
            Destroy(COG);

        Debug.Log("End DestroyTextures");
    }

    /// <summary>
    /// Keeps the first DataManager as instance. A later one removes only this component and leaves
    /// its GameObject in place. Awake runs before Start, so instance is already set when Start
    /// calls reloadParam.
    /// </summary>
    void Awake()
    {
        if (instance == null || instance == this)
        {
            instance = this;
        }
        else
            Destroy(this);
    }

    void Update()
    {
    }

    public int getNbSequence()
    {
        return nbSequences;
    }

    /// <summary>
    /// Changing nbSequences does not resize any array; it only changes the loops and bound checks
    /// that read it.
    /// </summary>
    public void setNbSequence(int nb)
    {
        nbSequences = nb;
    }

    public int getNbEssai()
    {
        return nbEssais;
    }

    public void setNbEssai(int nb)
    {
        nbEssais = nb;
    }

    public float getTaille()
    {
        return taille;
    }

    public void setTaille(float nb)
    {
        taille = nb;
    }

    /// <summary>
    /// Takes one-based sequence and trial numbers, so (2, 3) writes [1][2]. It stores the caller's
    /// list object itself, and with no bounds check a number outside 1..6 or 1..3 throws.
    /// </summary>
    public void setRawData(int index, int essai, List<Vector2> data)
    {
        tableRawData[index - 1][essai - 1] = data;
    }

    /// <summary>
    /// Returns null when the sequence number falls outside 1..nbSequences, but the trial number is
    /// not checked: a trial of 0 or 4 throws an index exception.
    /// </summary>
    public List<Vector2> getRawData(int index, int essai)
    {
        if ((index - 1 >= 0) && (index - 1 < nbSequences))
            return tableRawData[index - 1][essai - 1];
        else
            return null;
    }

    /// <summary>
    /// Replaces the list for a one-based sequence number; there is no bounds check, so 0 or 7
    /// throws.
    /// </summary>
    public void setGoodData(int index, List<Vector2> data)
    {
        goodRawData[index - 1] = data;
    }

    /// <summary>
    /// One-based like setGoodData. Unlike getSmoothData and getCasqueData, it throws for an
    /// out-of-range number instead of returning null.
    /// </summary>
    public List<Vector2> getGoodData(int index)
    {
        return goodRawData[index - 1];
    }

    public void setCasqueData(int index, List<Vector2> data)
    {
        tableCasqueData[index - 1] = data;
    }

    /// <summary>
    /// Sequence number 1 reads slot 0; numbers outside 1..nbSequences return null instead of
    /// throwing.
    /// </summary>
    public List<Vector2> getCasqueData(int index)
    {
        if ((index - 1 >= 0) && (index - 1 < nbSequences))
            return tableCasqueData[index - 1];
        else
            return null;
    }

    /// <summary>
    /// Same one-based layout and missing bounds check as setCasqueData.
    /// </summary>
    public void setSmoothData(int index, List<Vector2> data)
    {
        traceSmooth[index - 1] = data;
    }

    public List<Vector2> getSmoothData(int index)
    {
        if ((index - 1 >= 0) && (index - 1 < nbSequences))
            return traceSmooth[index - 1];
        else
            return null;
    }


    /// <summary>
    /// Writes slot index - 1, so setEllipse(1, ...) fills slot 0.
    /// </summary>
    public void setEllipse(int index, List<Vector2> ell)
    {
        el[index - 1] = ell;
    }

    /// <summary>
    /// Takes a zero-based index, unlike setEllipse: getEllipseDeConfiance(0) returns what
    /// setEllipse(1, ...) stored. An index below 0 or at nbSequences or above gives null.
    /// </summary>
    public List<Vector2> getEllipseDeConfiance(int index)
    {
        if (index >= 0 && index < nbSequences)
            return el[index];

        return null;

    }

    /// <summary>
    /// Maps 1 to 6 onto the platform renderers; any other number, 0 included, gives null.
    /// </summary>
    public UILineRenderer getPlateformsLineRenderer(int number)
    {
        switch (number)
        {
            case 1: return Plr1;
            case 2: return Plr2;
            case 3: return Plr3;
            case 4: return Plr4;
            case 5: return Plr5;
            case 6: return Plr6;
            default: return null;
        }
    }

    /// <summary>
    /// Same 1-to-6 mapping for the ellipse renderers.
    /// </summary>
    public UILineRenderer getEllipseLineRenderer(int number)
    {
        switch (number)
        {
            case 1: return Elr1;
            case 2: return Elr2;
            case 3: return Elr3;
            case 4: return Elr4;
            case 5: return Elr5;
            case 6: return Elr6;
            default: return null;
        }
    }

    /// <summary>
    /// Same 1-to-6 mapping for the csq renderers.
    /// </summary>
    public UILineRenderer getCasqueLineRenderer(int number)
    {
        switch (number)
        {
            case 1: return csq1;
            case 2: return csq2;
            case 3: return csq3;
            case 4: return csq4;
            case 5: return csq5;
            case 6: return csq6;
            default: return null;
        }
    }
    //setters
    public void setRF(float val) { RF = val; }

    public void setRR(float val) { RR = val; }

    public void setLF(float val) { LF = val; }

    public void setLR(float val) { LR = val; }

    //getters
    public float getRF() { return RF; }

    public float getRR() { return RR; }

    public float getLF() { return LF; }

    public float getLR() { return LR; }

    public GameObject getStato1() { return stato1; }

    public GameObject getStato2() { return stato2; }

    public GameObject getStato3() { return stato3; }

    public GameObject getStato4() { return stato4; }

    public GameObject getStato5() { return stato5; }

    public GameObject getStato6() { return stato6; }

    public void setTempsSequence(int val) { tempsSequence = val; }

    public void setTempsPause(int val) { tempsPause = val; }

    public int getTempsSequence() { return tempsSequence; }

    public int getTempsPause() { return tempsPause; }

    public void setMaxPolaire(float val) { maxPolaire = val; }

    public float getMaxPolaire() { return maxPolaire; }

    public void setMaxStab1(float val) { maxStab1 = val; }

    public void setMinStab1(float val) { minStab1 = val; }

    public void setMaxStab2(float val) { maxStab2 = val; }

    public void setMinStab2(float val) { minStab2 = val; }

    public float getMaxStab1() { return maxStab1; }

    public float getMinStab1() { return minStab1; }

    public float getMaxStab2() { return maxStab2; }

    public float getMinStab2() { return minStab2; }

    /// <summary>
    /// Writes the polar panel's axis text. Time ticks use float division, so tempsSequence 30 gives
    /// 1.5, 3, 4.5 … 28.5, and the last label prints 30 directly. Plain ToString follows the
    /// current culture's decimal separator.
    /// </summary>
    public void SetEchellePolaire()
    {
        un_vingtieme.GetComponent<Text>().text = ((tempsSequence / 20f).ToString());
        deux_vingtieme.GetComponent<Text>().text = ((2f * (tempsSequence / 20f)).ToString());
        trois_vingtieme.GetComponent<Text>().text = ((3f * (tempsSequence / 20f)).ToString());
        quatre_vingtieme.GetComponent<Text>().text = ((4f * (tempsSequence / 20f)).ToString());
        cinq_vingtieme.GetComponent<Text>().text = ((5f * (tempsSequence / 20f)).ToString());
        six_vingtieme.GetComponent<Text>().text = ((6f * (tempsSequence / 20f)).ToString());
        sept_vingtieme.GetComponent<Text>().text = ((7f * (tempsSequence / 20f)).ToString());
        huit_vingtieme.GetComponent<Text>().text = ((8f * (tempsSequence / 20f)).ToString());
        neuf_vingtieme.GetComponent<Text>().text = ((9f * (tempsSequence / 20f)).ToString());
        dix_vingtieme.GetComponent<Text>().text = ((10f * (tempsSequence / 20f)).ToString());
        onze_vingtieme.GetComponent<Text>().text = ((11f * (tempsSequence / 20f)).ToString());
        douze_vingtieme.GetComponent<Text>().text = ((12f * (tempsSequence / 20f)).ToString());
        treize_vingtieme.GetComponent<Text>().text = ((13f * (tempsSequence / 20f)).ToString());
        quatorze_vingtieme.GetComponent<Text>().text = ((14f * (tempsSequence / 20f)).ToString());
        quinze_vingtieme.GetComponent<Text>().text = ((15f * (tempsSequence / 20f)).ToString());
        seize_vingtieme.GetComponent<Text>().text = ((16f * (tempsSequence / 20f)).ToString());
        dix_sept_vingtieme.GetComponent<Text>().text = ((17f * (tempsSequence / 20f)).ToString());
        dix_huit_vingtieme.GetComponent<Text>().text = ((18f * (tempsSequence / 20f)).ToString());
        dix_neuf_vingtieme.GetComponent<Text>().text = ((19f * (tempsSequence / 20f)).ToString());
        vingt_vingtieme.GetComponent<Text>().text = tempsSequence.ToString();

        // Stab labels use four decimals and show the midpoint between the bounds: min -0.2 and max
        // 0.6 print -0.2000, 0.2000 and 0.6000.
        max_stab1.GetComponent<Text>().text = maxStab1.ToString("F4");
        med_stab1.GetComponent<Text>().text = (((minStab1 + maxStab1) / 2f).ToString("F4"));
        min_stab1.GetComponent<Text>().text = minStab1.ToString("F4");
        max_stab2.GetComponent<Text>().text = maxStab2.ToString("F4");
        med_stab2.GetComponent<Text>().text = (((minStab2 + maxStab2) / 2f).ToString("F4"));
        min_stab2.GetComponent<Text>().text = minStab2.ToString("F4");


        // The three quarters and the four odd eighths interleave into eight even steps. With
        // maxAbsolu 8 the labels read 1.000, 2.000 … 7.000 and 8.000; even eighths need no label
        // because the quarters already cover them.
        un_quart.GetComponent<Text>().text = ((maxAbsolu / 4f).ToString("F3"));
        deux_quart.GetComponent<Text>().text = ((2f * (maxAbsolu / 4f)).ToString("F3"));
        trois_quart.GetComponent<Text>().text = ((3f * (maxAbsolu / 4f)).ToString("F3"));
        un_huitieme.GetComponent<Text>().text = ((maxAbsolu / 8f).ToString("F3"));
        trois_huitieme.GetComponent<Text>().text = ((3f * (maxAbsolu / 8f)).ToString("F3"));
        cinq_huitieme.GetComponent<Text>().text = ((5f * (maxAbsolu / 8f)).ToString("F3"));
        sept_huitieme.GetComponent<Text>().text = ((7f * (maxAbsolu / 8f)).ToString("F3"));
        huit_huitieme.GetComponent<Text>().text = (maxAbsolu.ToString("F3"));
    }

    /// <summary>
    /// Same twenty time steps as SetEchellePolaire on the wavelet panel's label set, plus both stab
    /// ranges on sets 3 and 4; the radius labels are not touched.
    /// </summary>
    public void SetEchelleOndelette()
    {
        un_vingtieme2.GetComponent<Text>().text = ((tempsSequence / 20f).ToString());
        deux_vingtieme2.GetComponent<Text>().text = ((2f * (tempsSequence / 20f)).ToString());
        trois_vingtieme2.GetComponent<Text>().text = ((3f * (tempsSequence / 20f)).ToString());
        quatre_vingtieme2.GetComponent<Text>().text = ((4f * (tempsSequence / 20f)).ToString());
        cinq_vingtieme2.GetComponent<Text>().text = ((5f * (tempsSequence / 20f)).ToString());
        six_vingtieme2.GetComponent<Text>().text = ((6f * (tempsSequence / 20f)).ToString());
        sept_vingtieme2.GetComponent<Text>().text = ((7f * (tempsSequence / 20f)).ToString());
        huit_vingtieme2.GetComponent<Text>().text = ((8f * (tempsSequence / 20f)).ToString());
        neuf_vingtieme2.GetComponent<Text>().text = ((9f * (tempsSequence / 20f)).ToString());
        dix_vingtieme2.GetComponent<Text>().text = ((10f * (tempsSequence / 20f)).ToString());
        onze_vingtieme2.GetComponent<Text>().text = ((11f * (tempsSequence / 20f)).ToString());
        douze_vingtieme2.GetComponent<Text>().text = ((12f * (tempsSequence / 20f)).ToString());
        treize_vingtieme2.GetComponent<Text>().text = ((13f * (tempsSequence / 20f)).ToString());
        quatorze_vingtieme2.GetComponent<Text>().text = ((14f * (tempsSequence / 20f)).ToString());
        quinze_vingtieme2.GetComponent<Text>().text = ((15f * (tempsSequence / 20f)).ToString());
        seize_vingtieme2.GetComponent<Text>().text = ((16f * (tempsSequence / 20f)).ToString());
        dix_sept_vingtieme2.GetComponent<Text>().text = ((17f * (tempsSequence / 20f)).ToString());
        dix_huit_vingtieme2.GetComponent<Text>().text = ((18f * (tempsSequence / 20f)).ToString());
        dix_neuf_vingtieme2.GetComponent<Text>().text = ((19f * (tempsSequence / 20f)).ToString());
        vingt_vingtieme2.GetComponent<Text>().text = tempsSequence.ToString();

        max_stab3.GetComponent<Text>().text = maxStab1.ToString("F4");
        med_stab3.GetComponent<Text>().text = (((minStab1 + maxStab1) / 2f).ToString("F4"));
        min_stab3.GetComponent<Text>().text = minStab1.ToString("F4");
        max_stab4.GetComponent<Text>().text = maxStab2.ToString("F4");
        med_stab4.GetComponent<Text>().text = (((minStab2 + maxStab2) / 2f).ToString("F4"));
        min_stab4.GetComponent<Text>().text = minStab2.ToString("F4");
    }

    /// <summary>
    /// Same time steps again on the stato panel's labels, with the stab ranges on sets 7 and 8.
    /// </summary>
    public void SetEchelleStato()
    {
        un_vingtieme3.GetComponent<Text>().text = ((tempsSequence / 20f).ToString());
        deux_vingtieme3.GetComponent<Text>().text = ((2f * (tempsSequence / 20f)).ToString());
        trois_vingtieme3.GetComponent<Text>().text = ((3f * (tempsSequence / 20f)).ToString());
        quatre_vingtieme3.GetComponent<Text>().text = ((4f * (tempsSequence / 20f)).ToString());
        cinq_vingtieme3.GetComponent<Text>().text = ((5f * (tempsSequence / 20f)).ToString());
        six_vingtieme3.GetComponent<Text>().text = ((6f * (tempsSequence / 20f)).ToString());
        sept_vingtieme3.GetComponent<Text>().text = ((7f * (tempsSequence / 20f)).ToString());
        huit_vingtieme3.GetComponent<Text>().text = ((8f * (tempsSequence / 20f)).ToString());
        neuf_vingtieme3.GetComponent<Text>().text = ((9f * (tempsSequence / 20f)).ToString());
        dix_vingtieme3.GetComponent<Text>().text = ((10f * (tempsSequence / 20f)).ToString());
        onze_vingtieme3.GetComponent<Text>().text = ((11f * (tempsSequence / 20f)).ToString());
        douze_vingtieme3.GetComponent<Text>().text = ((12f * (tempsSequence / 20f)).ToString());
        treize_vingtieme3.GetComponent<Text>().text = ((13f * (tempsSequence / 20f)).ToString());
        quatorze_vingtieme3.GetComponent<Text>().text = ((14f * (tempsSequence / 20f)).ToString());
        quinze_vingtieme3.GetComponent<Text>().text = ((15f * (tempsSequence / 20f)).ToString());
        seize_vingtieme3.GetComponent<Text>().text = ((16f * (tempsSequence / 20f)).ToString());
        dix_sept_vingtieme3.GetComponent<Text>().text = ((17f * (tempsSequence / 20f)).ToString());
        dix_huit_vingtieme3.GetComponent<Text>().text = ((18f * (tempsSequence / 20f)).ToString());
        dix_neuf_vingtieme3.GetComponent<Text>().text = ((19f * (tempsSequence / 20f)).ToString());
        vingt_vingtieme3.GetComponent<Text>().text = tempsSequence.ToString();

        max_stab7.GetComponent<Text>().text = maxStab1.ToString("F4");
        med_stab7.GetComponent<Text>().text = (((minStab1 + maxStab1) / 2f).ToString("F4"));
        min_stab7.GetComponent<Text>().text = minStab1.ToString("F4");
        max_stab8.GetComponent<Text>().text = maxStab2.ToString("F4");
        med_stab8.GetComponent<Text>().text = (((minStab2 + maxStab2) / 2f).ToString("F4"));
        min_stab8.GetComponent<Text>().text = minStab2.ToString("F4");
    }

    /// <summary>
    /// One-based sequence and trial numbers into the 6 × 3 flags, so (6, 3) writes [5][2]. With no
    /// bounds check, numbers past those ranges throw.
    /// </summary>
    public void setChute(int index, int essai, bool val)
    {
        chute[index - 1][essai - 1] = val;
    }

    /// <summary>
    /// Reads with the same one-based numbers as setChute. Flags are false until set, and
    /// reloadParam resets all of them.
    /// </summary>
    public bool getChute(int index, int essai)
    {
        return chute[index - 1][essai - 1];
    }

    /// <summary>
    /// Looks up the RectTransform on every call rather than caching it; numbers outside 1..6 give
    /// null.
    /// </summary>
    public RectTransform getCursorSmooth(int index)
    {
        switch (index)
        {
            case 1: return cursorSmooth1.GetComponent<RectTransform>();
            case 2: return cursorSmooth2.GetComponent<RectTransform>();
            case 3: return cursorSmooth3.GetComponent<RectTransform>();
            case 4: return cursorSmooth4.GetComponent<RectTransform>();
            case 5: return cursorSmooth5.GetComponent<RectTransform>();
            case 6: return cursorSmooth6.GetComponent<RectTransform>();
            default: return null;
        }
    }

    /// <summary>
    /// Numbers outside 1..6 match no case and leave every cursor as it is.
    /// </summary>
    public void activationCursor(int index, bool act)
    {
        switch (index)
        {
            case 1:
                cursorSmooth1.SetActive(act);
                break;
            case 2:
                cursorSmooth2.SetActive(act);
                break;
            case 3:
                cursorSmooth3.SetActive(act);
                break;
            case 4:
                cursorSmooth4.SetActive(act);
                break;
            case 5:
                cursorSmooth5.SetActive(act);
                break;
            case 6:
                cursorSmooth6.SetActive(act);
                break;
        }
    }

    /// <summary>
    /// Shows all six ellipse renderers at once; DisabledEllipse hides the same six.
    /// </summary>
    public void EnabledEllipse()
    {
        Elr1.gameObject.SetActive(true);
        Elr2.gameObject.SetActive(true);
        Elr3.gameObject.SetActive(true);
        Elr4.gameObject.SetActive(true);
        Elr5.gameObject.SetActive(true);
        Elr6.gameObject.SetActive(true);
    }

    public void DisabledEllipse()
    {
        Elr1.gameObject.SetActive(false);
        Elr2.gameObject.SetActive(false);
        Elr3.gameObject.SetActive(false);
        Elr4.gameObject.SetActive(false);
        Elr5.gameObject.SetActive(false);
        Elr6.gameObject.SetActive(false);
    }

    public Vector2 getDimensions()
    {
        return new Vector2(dimensionX, dimensionY);
    }

    /// <summary>
    /// Returns the stored texture itself, not a copy, so destroying it through clear or
    /// DestroyTextures also affects whoever received it here.
    /// </summary>
    public Texture2D getImagePolaire(int index)
    {
        switch (index)
        {
            case 1: return ImagePolaire1;
            case 2: return ImagePolaire2;
            case 3: return ImagePolaire3;
            case 4: return ImagePolaire4;
            case 5: return ImagePolaire5;
            case 6: return ImagePolaire6;
            default: return null;
        }
    }

    /// <summary>
    /// Overwrites the slot; the texture it held before is not destroyed by this method. Numbers
    /// outside 1..6 are ignored.
    /// </summary>
    public void setImagePolaire(int index, Texture2D img)
    {
        switch (index)
        {
            case 1: ImagePolaire1 = img; break;
            case 2: ImagePolaire2 = img; break;
            case 3: ImagePolaire3 = img; break;
            case 4: ImagePolaire4 = img; break;
            case 5: ImagePolaire5 = img; break;
            case 6: ImagePolaire6 = img; break;
        }
    }


    /// <summary>
    /// axe true selects the sequence's _1 wavelet and false its _2; numbers outside 1..6 give null.
    /// </summary>
    public Texture2D getImageOndelette(int index, bool axe)
    {
        if (axe == true)
        {
            switch (index)
            {
                case 1: return Ondelette1_1;
                case 2: return Ondelette2_1;
                case 3: return Ondelette3_1;
                case 4: return Ondelette4_1;
                case 5: return Ondelette5_1;
                case 6: return Ondelette6_1;
                default: return null;
            }
        }
        else
        {
            switch (index)
            {
                case 1: return Ondelette1_2;
                case 2: return Ondelette2_2;
                case 3: return Ondelette3_2;
                case 4: return Ondelette4_2;
                case 5: return Ondelette5_2;
                case 6: return Ondelette6_2;
                default: return null;
            }
        }


    }

    /// <summary>
    /// Stores under the same axe convention as getImageOndelette; numbers outside 1..6 are ignored.
    /// </summary>
    public void setImageOndelette(int index, bool axe, Texture2D img)
    {
        if (axe == true)
        {
            switch (index)
            {
                case 1: Ondelette1_1 = img; break;
                case 2: Ondelette2_1 = img; break;
                case 3: Ondelette3_1 = img; break;
                case 4: Ondelette4_1 = img; break;
                case 5: Ondelette5_1 = img; break;
                case 6: Ondelette6_1 = img; break;
            }
        }
        else
        {
            switch (index)
            {
                case 1: Ondelette1_2 = img; break;
                case 2: Ondelette2_2 = img; break;
                case 3: Ondelette3_2 = img; break;
                case 4: Ondelette4_2 = img; break;
                case 5: Ondelette5_2 = img; break;
                case 6: Ondelette6_2 = img; break;
            }
        }

    }

    /// <summary>
    /// Numbers 1 to 6 map to the stato slots; any other gives null.
    /// </summary>
    public Texture2D getStato(int index)
    {
        switch (index)
        {
            case 1: return Stato1;
            case 2: return Stato2;
            case 3: return Stato3;
            case 4: return Stato4;
            case 5: return Stato5;
            case 6: return Stato6;
            default: return null;
        }
    }

    /// <summary>
    /// Overwrites the stato slot for numbers 1 to 6 and ignores any other number.
    /// </summary>
    public void setStato(int index, Texture2D img)
    {
        switch (index)
        {
            case 1: Stato1 = img; break;
            case 2: Stato2 = img; break;
            case 3: Stato3 = img; break;
            case 4: Stato4 = img; break;
            case 5: Stato5 = img; break;
            case 6: Stato6 = img; break;
        }
    }

    /// <summary>
    /// Copies the stored polar image into a fresh dimensionX × dimensionY texture and encodes that
    /// copy. The stored image must have exactly that pixel count, because SetPixels needs a
    /// full-size array, and an empty slot throws at GetPixels.
    /// </summary>
    public byte[] PolaireToJpg(int index)
    {
        Texture2D texture = new Texture2D(dimensionX, dimensionY);
        switch (index)
        {
            case 1:
                texture.SetPixels(ImagePolaire1.GetPixels());

                return texture.EncodeToJPG();
            case 2:
                texture.SetPixels(ImagePolaire2.GetPixels());
                return texture.EncodeToJPG();
            case 3:
                texture.SetPixels(ImagePolaire3.GetPixels());
                return texture.EncodeToJPG();
            case 4:
                texture.SetPixels(ImagePolaire4.GetPixels());
                return texture.EncodeToJPG();
            case 5:
                texture.SetPixels(ImagePolaire5.GetPixels());
                return texture.EncodeToJPG();
            case 6:
                texture.SetPixels(ImagePolaire6.GetPixels());
                return texture.EncodeToJPG();
            default:
                return null;
        }
    }

    /// <summary>
    /// Encodes the stored wavelet texture directly, with no copy. axis true picks _1 and false
    /// picks _2, and an empty slot throws.
    /// </summary>
    public byte[] OndeletteToJpg(int index, bool axis)
    {
        if (axis == true)
        {
            switch (index)
            {
                case 1: return Ondelette1_1.EncodeToJPG();
                case 2: return Ondelette2_1.EncodeToJPG();
                case 3: return Ondelette3_1.EncodeToJPG();
                case 4: return Ondelette4_1.EncodeToJPG();
                case 5: return Ondelette5_1.EncodeToJPG();
                case 6: return Ondelette6_1.EncodeToJPG();
                default: return null;
            }
        }
        else
        {
            switch (index)
            {
                case 1: return Ondelette1_2.EncodeToJPG();
                case 2: return Ondelette2_2.EncodeToJPG();
                case 3: return Ondelette3_2.EncodeToJPG();
                case 4: return Ondelette4_2.EncodeToJPG();
                case 5: return Ondelette5_2.EncodeToJPG();
                case 6: return Ondelette6_2.EncodeToJPG();
                default: return null;
            }
        }

    }

    /// <summary>
    /// choix true saves the sequence's polar image through a fresh copy; false saves the stored
    /// wavelet texture chosen by axe. The PNG is written to Application.dataPath joined with
    /// fileName.
    /// </summary>
    public void SaveTextureToFile(int index, bool choix, bool axe, string fileName)
    {

        Texture2D texture = new Texture2D(dimensionX, dimensionY);

        if (choix == true)
        {
            texture.SetPixels(getImagePolaire(index).GetPixels());
        }
        else
        {
            // The wavelet path does not need the scratch texture, so it is freed before texture is
            // pointed at the stored image.
            Destroy(texture);
            texture = getImageOndelette(index, axe);
        }


        // Only the wavelet path can arrive here with null, from an empty slot, and then nothing is
        // written; an empty polar slot has already thrown at GetPixels.
        if (texture != null)
        {

            byte[] bytes = texture.EncodeToPNG();

            // FileMode.Create replaces an existing file of the same name.
            FileStream fs = File.Open(Application.dataPath + "/" + fileName, FileMode.Create);
            BinaryWriter writer = new BinaryWriter(fs);
            writer.Write(bytes);
            fs.Close();
            // Only the polar copy is this method's own; the wavelet texture stays stored.
            if (choix)
                Destroy(texture);
        }

    }

    /// <summary>
    /// True only when both Threads flags are set for every sequence from 0 to nbSequences - 1; the
    /// first unset flag returns false. With nbSequences 0 the loop does not run and the result is
    /// true.
    /// </summary>
    bool ReadyToSave()
    {
        for (int i = 0; i < nbSequences; i++)
        {
            if (Threads.instance.PolalreadyDrawn[i] == false)
            {
                return false;
            }

            if (Threads.instance.OndalreadyDrawn[i] == false)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Coroutine. For each sequence it writes three PNGs into path and puts each PNG's bytes, read
    /// as code page 1252 text, into BytesData. Sequence 2 (i = 1) writes Polaire_2.png,
    /// Ondelette_1_2.png and Ondelette_2_2.png and fills BytesData[3], [4] and [5].
    /// </summary>
    public IEnumerator SaveAllTextureToFile(string path)
    {
        if (ReadyToSave())
        {
            Texture2D texture;
            for (int i = 0; i < nbSequences; i++)
            {
                // Points at the stored image. A missing image for any sequence throws here or in
                // the wavelet steps below.
                texture = getImagePolaire(i + 1);
                byte[] bytes = texture.EncodeToPNG();
                File.WriteAllBytes(path + "/Polaire_" + (i + 1) + ".png", bytes);

                // Code page 1252 is a single-byte encoding, so every byte becomes one character
                // and the text length equals the byte count.
                String text = System.Text.Encoding.GetEncoding(1252).GetString(bytes, 0, bytes.Length);
                BytesData[i * 3].text = text;

                // Waiting for the end of the frame after each image spreads the encoding and file
                // writes over several frames instead of doing all eighteen in one.
                yield return new WaitForEndOfFrame();

                texture = getImageOndelette(i + 1, true);
                bytes = texture.EncodeToPNG();
                File.WriteAllBytes(path + "/Ondelette_1_" + (i + 1) + ".png", bytes);

                text = System.Text.Encoding.GetEncoding(1252).GetString(bytes, 0, bytes.Length);
                BytesData[i * 3 + 1].text = text;

                yield return new WaitForEndOfFrame();

                texture = getImageOndelette(i + 1, false);
                bytes = texture.EncodeToPNG();
                File.WriteAllBytes(path + "/Ondelette_2_" + (i + 1) + ".png", bytes);

                text = System.Text.Encoding.GetEncoding(1252).GetString(bytes, 0, bytes.Length);
                BytesData[i * 3 + 2].text = text;

                yield return new WaitForEndOfFrame();
            }
        }
        else
        {
            // When any sequence is not yet drawn, nothing is written; the coroutine only logs and
            // ends.
            Debug.Log("toute les images sont pas terminées");
        }
    }

    /// <summary>
    /// Destroys the polar, wavelet and stato textures and then nulls their slots, so the getters
    /// return null and DestroyTextures skips them later. SOT, Essais, Strat and COG are left alone.
    /// </summary>
    public void clear()
    {
        Destroy(ImagePolaire1);
        Destroy(ImagePolaire2);
        Destroy(ImagePolaire3);
        Destroy(ImagePolaire4);
        Destroy(ImagePolaire5);
        Destroy(ImagePolaire6);
        Destroy(Ondelette1_1);
        Destroy(Ondelette1_2);
        Destroy(Ondelette2_1);
        Destroy(Ondelette2_2);
        Destroy(Ondelette3_1);
        Destroy(Ondelette3_2);
        Destroy(Ondelette4_1);
        Destroy(Ondelette4_2);
        Destroy(Ondelette5_1);
        Destroy(Ondelette5_2);
        Destroy(Ondelette6_1);
        Destroy(Ondelette6_2);
        Destroy(Stato1);
        Destroy(Stato2);
        Destroy(Stato3);
        Destroy(Stato4);
        Destroy(Stato5);
        Destroy(Stato6);
        ImagePolaire1 = null;
        ImagePolaire2 = null;
        ImagePolaire3 = null;
        ImagePolaire4 = null;
        ImagePolaire5 = null;
        ImagePolaire6 = null;
        Ondelette1_1 = null;
        Ondelette1_2 = null;
        Ondelette2_1 = null;
        Ondelette2_2 = null;
        Ondelette3_1 = null;
        Ondelette3_2 = null;
        Ondelette4_1 = null;
        Ondelette4_2 = null;
        Ondelette5_1 = null;
        Ondelette5_2 = null;
        Ondelette6_1 = null;
        Ondelette6_2 = null;
        Stato1 = null;
        Stato2 = null;
        Stato3 = null;
        Stato4 = null;
        Stato5 = null;
        Stato6 = null;
    }



    /// <summary>
    /// b true shows the six csq renderers and hides the six Plr ones; false does the reverse.
    /// </summary>
    public void activeLineRenderer(bool b)
    {
        Plr1.transform.gameObject.SetActive(!b);
        Plr2.transform.gameObject.SetActive(!b);
        Plr3.transform.gameObject.SetActive(!b);
        Plr4.transform.gameObject.SetActive(!b);
        Plr5.transform.gameObject.SetActive(!b);
        Plr6.transform.gameObject.SetActive(!b);
        csq1.transform.gameObject.SetActive(b);
        csq2.transform.gameObject.SetActive(b);
        csq3.transform.gameObject.SetActive(b);
        csq4.transform.gameObject.SetActive(b);
        csq5.transform.gameObject.SetActive(b);
        csq6.transform.gameObject.SetActive(b);
    }

    /// <summary>
    /// The four single-texture setters only replace the reference; DestroyTextures is the only
    /// method here that frees these textures.
    /// </summary>
    public void setSOT(Texture2D image)
    {
        SOT = image;
    }

    public void setEssais(Texture2D image)
    {
        Essais = image;
    }

    public void setStrat(Texture2D image)
    {
        Strat = image;
    }

    public void setCOG(Texture2D image)
    {
        COG = image;
    }
}
