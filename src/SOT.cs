/*
 * Turns recorded sway data into balance scores for each sequence and trial, then derives four
 * synthesis ratios and shows them on the results screens. CalculateEquilibrium and
 * CalculateBestEquilibrium fill the equilibrium and bestEquilibrium arrays. Each runs resetMaxMin,
 * then the max/min step, then the theta step, and these steps pass their results through the
 * shared fields rawDataTmp, maxTmp, minTmp and thetaTmp. Synthese reads the stored scores to build
 * SOM, VIS, VEST and DPV. It then calls displayFullSOT, which scales the values to 0–100, fills
 * the sliders and texts, picks the norms for the age group, colours each result against its norm
 * and labels falls.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/*Class for operations of synthese*/
public class SOT : MonoBehaviour
{
    //Height of the patient
    public int taille;

    public InputField valTaille;
    /// <summary>
    /// Scratch list that the max/min and theta helpers each refill from DataManager. The theta
    /// helpers read it only to check for null.
    /// </summary>
    private List<Vector2> rawDataTmp;

    /// <summary>
    /// Indexed [sequence][trial], both zero-based. It holds a score from 0 to 100, 0 for a fall,
    /// -10000 when the trial has no raw data, or -1 when Initialize has set it and no score has
    /// been computed yet.
    /// </summary>
    public float[][] equilibrium;
    /// <summary>
    /// One score per sequence, computed from the data DataManager returns as good. It uses the same
    /// scale and the same -10000 marker as equilibrium.
    /// </summary>
    public float[] bestEquilibrium;
    /// <summary>
    /// Angle span in degrees between the forward and backward extremes. It is -10000 when no data
    /// was found, and CalculateEquilibrium tests for that value.
    /// </summary>
    public float thetaTmp;
    /// <summary>
    /// The extremes of the recorded y values, multiplied by 24. Because the scan only widens them,
    /// resetMaxMin must run before each new scan.
    /// </summary>
    public float maxTmp;
    public float minTmp;


    //Gameobjects, they appear depending of the number of essai
    public GameObject BestEssaiSom, BestEssaiVis, BestEssaiVest, BestEssaiDpv;
    /// <summary>
    /// These mirror the four best-score sliders and receive identical values, so a second screen
    /// shows the same results.
    /// </summary>
    public GameObject BestEssaiSom_copie, BestEssaiVis_copie, BestEssaiVest_copie, BestEssaiDpv_copie;
    //S1
    public GameObject S1E1, S1E2, S1E3;
    //S2
    public GameObject S2E1, S2E2, S2E3;
    //S3
    public GameObject S3E1, S3E2, S3E3;
    //S4
    public GameObject S4E1, S4E2, S4E3;
    //S5
    public GameObject S5E1, S5E2, S5E3;
    //S6
    public GameObject S6E1, S6E2, S6E3;

    /// <summary>
    /// Its slider value is the composite score as a fraction from 0 to 1, not a percentage.
    /// </summary>
    public GameObject composite;
    public GameObject composite_copie;

    /// <summary>
    /// Holds 19 sliders, laid out as sequence*3 + trial for the 18 trial slots, with index 18 for
    /// the composite. displayFullSOT indexes every slot up to 18.
    /// </summary>
    public GameObject[] essaisScreen;

    // Reference to texts
    public Text BestSOM, BestVIS, BestVEST, BestDPV;
    public Text BestSOM_copie, BestVIS_copie, BestVEST_copie, BestDPV_copie;

    /// <summary>
    /// These divide the sequence-1 reference in the SOM, VIS and VEST ratios. With the default of 1
    /// the ratio is unchanged, and DPV does not use a coefficient.
    /// </summary>
    public float CoeffSOM = 1, CoeffVIS = 1, CoeffVEST = 1, CoeffDPV = 1;
    /// <summary>
    /// Each name is E{trial}S{sequence}, so E2S4 is trial 2 of sequence 4. checkChute can overwrite
    /// these texts with a fall label.
    /// </summary>
    public Text E1S1, E2S1, E3S1, E1S2, E2S2, E3S2, E1S3, E2S3, E3S3, E1S4, E2S4, E3S4, E1S5, E2S5, E3S5, E1S6, E2S6, E3S6;
    /// <summary>
    /// Shows the composite score as a rounded percentage.
    /// </summary>
    public Text TextComposite;

    // The total score of each SOT
    public float SOM, VIS, VEST, DPV;
    // The score of the best essai of each SOT
    public float SOMbest, VISbest, VESTbest, DPVbest;

    // We have 4 norms for each synthese score (1 by age group)
    public float[] normeSOM, normeVIS, normeVEST, normeDPV;

    // Norms for essai, composite and synthese scores (selected by age group)
    public float[] normeS;

    // Score norms for each sequence
    public float[] normeS_14_19;
    /// <summary>
    /// Like normeS_14_19, each array needs at least 7 entries: six per-sequence trial norms
    /// followed by the composite norm. changeNorm copies them in that order.
    /// </summary>
    public float[] normeS_20_59;
    public float[] normeS_60_69;
    public float[] normeS_70_79;

    /// <summary>
    /// The green/red indicators for the four synthesis scores. checkColorSynth sets each one
    /// together with its _copie twin.
    /// </summary>
    public Image colorSOM, colorVIS, colorVEST, colorDPV;

    public Image colorSOM_copie, colorVIS_copie, colorVEST_copie, colorDPV_copie;

    // Object to change color depending on the norm
    public Image[] colorS;
    /// <summary>
    /// Uses 18 entries indexed sequence*3 + trial. Only slots below the trial count are recoloured,
    /// and the others keep their previous colour.
    /// </summary>
    public Image[] colorS_copie;

    public Text Norme_SOM, Norme_VIS, Norme_VEST, Norme_DPV;
    /// <summary>
    /// Needs 7 entries: indexes 0–5 show the per-sequence norms and index 6 shows the composite
    /// norm.
    /// </summary>
    public Text[] sendNorme;
    /// <summary>
    /// The mean of the trial slider values, so it lies in the slider range (0–1 by default). It is
    /// reset to 0 at the start of each displayFullSOT.
    /// </summary>
    public float scoreComposite;

    // Texts to display in the "Ecran movement" page at the end
    public Text[] text_screen_essai;
    /// <summary>
    /// changeNorm fills this text with the localized label of the selected age group.
    /// </summary>
    public Text trancheAge;

    // Norms scroll bars (for essai and synthese page)
    public GameObject[] scrollbarNorme, scrollbarNorme_screen;

    // Start is called before the first frame update
    void Start()
    {
        // The outer array must be created before Initialize, because Initialize allocates and
        // fills one row per sequence.
        equilibrium = new float[DataManager.instance.getNbSequence()][];
        // Fixed at 6 entries, while Initialize and the Calc methods index it by sequence. The
        // sequence count from DataManager must therefore stay at or below 6.
        bestEquilibrium = new float[6];
        Initialize();

        // Sized 11: entries 0–5 are the per-sequence trial norms, 6 is the composite norm and 7–10
        // are the SOM, VIS, VEST and DPV norms.
        normeS = new float[11];
        scoreComposite = 0;
    }

    // Update is called once per frame
    void Update()
    {
    }

    /*Initialize values*/
    public void Initialize()
    {
        // These starting extremes lie far outside the expected sway values, so the first sample
        // replaces both of them.
        maxTmp = -1000;
        minTmp = 1000;
        SOM = 0;
        VIS = 0;
        VEST = 0;
        DPV = 0;
        // Reads the height from DataManager and truncates it to an int. CalculateEquilibrium reads
        // it again before each trial, but CalculateBestEquilibrium uses whatever value was last
        // stored.
        taille = (int)DataManager.instance.getTaille();
        
        //For each essai, init equilibrium at -1
        for (int i = 0; i < DataManager.instance.getNbSequence(); i++)
        {
            // Each row has one slot per trial. The display code reads columns 1 and 2 only when
            // the trial count is 2 or 3.
            equilibrium[i] = new float[DataManager.instance.getNbEssai()];
            // -1 marks a slot that has not been computed. The synthesis checks treat only -10000
            // as missing, so a -1 left here counts as a value.
            bestEquilibrium[i] = -1;
            for (int j = 0; j < DataManager.instance.getNbEssai(); j++)
            {
                equilibrium[i][j] = -1;
            }
        }
    }

    /// <summary>
    /// Must run before each max/min scan. Otherwise the extremes from the previous trial, already
    /// multiplied by 24, would seed the next scan.
    /// </summary>
    public void resetMaxMin()
    {
        maxTmp = -1000;
        minTmp = 1000;
    }

    /*Calc syntheses scores*/
    public void Synthese()
    {
        // The four Calc steps read equilibrium and bestEquilibrium as fractions of the reference,
        // so both arrays must be filled first. Only displayFullSOT turns the results into 0–100
        // percentages.
        CalcSOM();
        CalcVIS();
        CalcVEST();
        CalcDPV();
        // Calling this twice scales SOM and the other ratios by 100 a second time.
        displayFullSOT();
    }
    /*Calc SOM score*/
    private void CalcSOM()
    {
        // Averages the ratio of sequence 2 to sequence 1 over the trials. For example, with scores
        // 60/80 and 0/40 over 2 trials the sum is 0.75 + 0 = 0.75, and SOM = 0.375, which
        // displayFullSOT shows as 38.
        float TotalValueSynthese = 0;
        for (int cpt = 0; cpt < DataManager.instance.getNbEssai(); cpt++)
        {
            // A missing trial in either sequence sets the running total to -1 and ends the loop, so
            // the mean stays negative (no score) whichever trial is missing.
            if (equilibrium[0][cpt] != -10000 && equilibrium[1][cpt] != -10000)
            {
                // A zero reference score adds 0 instead of dividing by zero. The trial still
                // counts in the divisor below.
                if (equilibrium[0][cpt] == 0)
                    TotalValueSynthese += 0;
                else
                    TotalValueSynthese += equilibrium[1][cpt] / (equilibrium[0][cpt] * CoeffSOM);
            }
            else
            {
                TotalValueSynthese = -1;
                break;
            }
        }
        // A missing trial leaves -1 here, so SOM becomes -1/n. After displayFullSOT multiplies by
        // 100 and clamps, that shows as 0.
        SOM = TotalValueSynthese / DataManager.instance.getNbEssai();
        // The best ratio uses the best scores of sequences 1 and 2, without averaging. A missing
        // side gives -1, which also displays as 0.
        if(bestEquilibrium[0] != -10000 && bestEquilibrium[1] != -10000)
        {
            if(bestEquilibrium[0] == 0)
                SOMbest = 0;
            else
                // best SOM score, that will be selected by the orthophoniste
                SOMbest = bestEquilibrium[1] / (bestEquilibrium[0] * CoeffSOM);
        }
        else
        {
            // -1 becomes -100 after scaling and is clamped to 0 on screen.
            SOMbest = -1;
        }
    }
    /*Calc VIS*/
    private void CalcVIS()
    {
        // Same scheme as CalcSOM, with sequence 4 divided by the sequence-1 reference and
        // CoeffVIS.
        float TotalValueSynthese = 0;
        for (int cpt = 0; cpt < DataManager.instance.getNbEssai(); cpt++)
        {
            // A missing sequence-1 or sequence-4 score for any trial ends the loop with the
            // running total set to -1.
            if (equilibrium[0][cpt] != -10000 && equilibrium[3][cpt] != -10000)
            {
                if (equilibrium[0][cpt] == 0)
                    TotalValueSynthese += 0;
                else
                    TotalValueSynthese += equilibrium[3][cpt] / (equilibrium[0][cpt] * CoeffVIS);
            }
            else
            {
                TotalValueSynthese = -1;
                break;
            }
        }
        // The divisor is the full trial count, so a trial whose reference score is zero lowers the
        // mean.
        VIS = TotalValueSynthese / DataManager.instance.getNbEssai();
        // The best-score ratio is sequence 4 over sequence 1, and it falls back to -1 when either
        // best score is missing.
        if(bestEquilibrium[0] != -10000 && bestEquilibrium[3] != -10000)
        {
            if(bestEquilibrium[0] == 0)
                VISbest = 0;
            else
                VISbest = bestEquilibrium[3] / (bestEquilibrium[0] * CoeffVIS);
        }
        else
        {
            // Becomes 0 once displayFullSOT scales and clamps it.
            VISbest = -1;
        }
    }
    /*Calc VEST*/
    private void CalcVEST()
    {
        // Same scheme with sequence 5 over the sequence-1 reference and CoeffVEST. For example,
        // 40/80 with CoeffVEST 1 adds 0.5 for that trial.
        float TotalValueSynthese = 0;
        for (int cpt = 0; cpt < DataManager.instance.getNbEssai(); cpt++)
        {
            // A missing sequence-1 or sequence-5 score for any trial stops the loop with the total
            // at -1.
            if (equilibrium[0][cpt] != -10000 && equilibrium[4][cpt] != -10000)
            {
                if (equilibrium[0][cpt] == 0)
                    TotalValueSynthese += 0;
                else
                    TotalValueSynthese += equilibrium[4][cpt] / (equilibrium[0][cpt] * CoeffVEST);

            }
            else
            {
                TotalValueSynthese = -1;
                break;
            }
        }
        // Mean over every trial. The -1 marker gives a negative value, which is clamped to 0 when
        // displayed.
        VEST = TotalValueSynthese / DataManager.instance.getNbEssai();
        // The best-score version of the same ratio, using index 4 against index 0.
        if(bestEquilibrium[0] != -10000 && bestEquilibrium[4] != -10000)
        {
            if(bestEquilibrium[0] == 0)
                VESTbest = 0;
            else
                VESTbest = bestEquilibrium[4] / (bestEquilibrium[0] * CoeffVEST);
        }
        else
        {
            // Displays as 0 after scaling and clamping.
            VESTbest = -1;
        }
    }
    /*Calc DPV*/
    private void CalcDPV()
    {
        // Averages (sequence 3 + sequence 6) / (sequence 2 + sequence 5) over the trials, without
        // any coefficient. For example, (50 + 30) / (60 + 40) = 0.8, which displays as 80.
        float TotalValueSynthese = 0;
        for (int cpt = 0; cpt < DataManager.instance.getNbEssai(); cpt++)
        {
            // All four sequences must have data for a trial. Otherwise the total drops to -1 and
            // the loop stops.
            if (equilibrium[2][cpt] != -10000 && equilibrium[5][cpt] != -10000 && equilibrium[1][cpt] != -10000 && equilibrium[4][cpt] != -10000)
            {
                // A zero denominator adds nothing, and that trial still counts in the divisor
                // below.
                if (equilibrium[1][cpt] + equilibrium[4][cpt] == 0)
                    TotalValueSynthese += 0;
                else
                    TotalValueSynthese += (equilibrium[2][cpt] + equilibrium[5][cpt]) / (equilibrium[1][cpt] + equilibrium[4][cpt]);

            }
            else
            {
                TotalValueSynthese = -1;
                break;
            }
        }
        // Same division by the trial count as the other three synthesis scores.
        DPV = TotalValueSynthese / DataManager.instance.getNbEssai();
        // Builds the same ratio from the four best sequence scores.
        if(bestEquilibrium[2] != -10000 && bestEquilibrium[5] != -10000 && bestEquilibrium[1] != -10000 && bestEquilibrium[4] != -10000)
        {
            if(bestEquilibrium[1] + bestEquilibrium[4] == 0)
                DPVbest = 0;
            else
                DPVbest = (bestEquilibrium[2] + bestEquilibrium[5]) / (bestEquilibrium[1] + bestEquilibrium[4]);
        }
        else
        {
            // Missing best data gives -1, shown as 0.
            DPVbest = -1;
        }
    }
    /*Calc Max Min*/
    private void CalculateMaxMin(int seq, int _essai)
    {
        // seq and _essai are zero-based here, and DataManager takes 1-based numbers, hence the +1.
        rawDataTmp = DataManager.instance.getRawData(seq + 1, _essai + 1);
        if (rawDataTmp != null)
        {
            // Widens the extremes from their current values. That is why resetMaxMin has to run
            // just before this scan.
            for (int cpt = 0; cpt < rawDataTmp.Count; cpt++)
            {
                if (rawDataTmp[cpt].y > maxTmp)
                    maxTmp = rawDataTmp[cpt].y;
                if (rawDataTmp[cpt].y < minTmp)
                    minTmp = rawDataTmp[cpt].y;
            }
            // Both extremes are multiplied by 24 only when data exists. With null data they stay
            // at ±1000, and the theta step then reports -10000 because it finds the same null
            // list.
            maxTmp *= 24;
            minTmp *= 24;

        }
    }
    /// <summary>
    /// Same scan as CalculateMaxMin, applied to the good data of one sequence instead of a single
    /// trial.
    /// </summary>
    private void CalculateBestMaxMin(int sequence)
    {
        // The +1 converts the zero-based sequence index to DataManager's 1-based number.
        rawDataTmp = DataManager.instance.getGoodData(sequence + 1);
        if (rawDataTmp != null)
        {
            for (int cpt = 0; cpt < rawDataTmp.Count; cpt++)
            {
                if (rawDataTmp[cpt].y > maxTmp)
                    maxTmp = rawDataTmp[cpt].y;
                if (rawDataTmp[cpt].y < minTmp)
                    minTmp = rawDataTmp[cpt].y;
            }
            // The same scaling by 24 as for a single trial, so best and per-trial angles are
            // computed on the same scale.
            maxTmp *= 24;
            minTmp *= 24;
        }
    }

    /// <summary>
    /// Euclidean distance between two points.
    /// </summary>
    private float Distance(Vector2 p1, Vector2 p2)
    {
        return Mathf.Sqrt((p2.x - p1.x) * (p2.x - p1.x) + (p2.y - p1.y) * (p2.y - p1.y));
    }

    /*Calc Theta*/
    private void CalculateTheta(int seq, int _essai)
    {
        // The same list as the max/min step is read again only to tell whether the trial has data.
        // The angles come from maxTmp and minTmp.
        rawDataTmp = DataManager.instance.getRawData(seq + 1, _essai + 1);
        if (rawDataTmp != null)
        {
            // Treats the scaled extreme as the opposite side over a length of 0.5527 × height, and
            // Asin turns that into an angle in radians. For example, with height 170 and maxTmp
            // 4.7, asin(4.7 / 93.96) ≈ 0.050 rad ≈ 2.87°.
            var tmpTheta = Mathf.Asin(maxTmp / (.5527f * taille));
            if (tmpTheta < -1)
                tmpTheta = -1;
            else if (tmpTheta > 1)
                tmpTheta = 1;

            var maxTheta = tmpTheta * (180 / Mathf.PI) - 2.3f; // the angle between ankle and hip, in function of length and forward max

            tmpTheta = Mathf.Asin(minTmp / (.5527f * taille));
            if (tmpTheta < -1)
                tmpTheta = -1;
            else if (tmpTheta > 1)
                tmpTheta = 1;

            var minTheta = tmpTheta * (180 / Mathf.PI) - 2.3f;       // the angle between ankle & hip, in function of length and forward min 

            // The 2.3° offset cancels in the difference, so only the span counts. For example,
            // +2.87° and -2.87° give 5.73°.
            thetaTmp = maxTheta - minTheta;
        }
        else
            thetaTmp = -10000;
    }
    /// <summary>
    /// Same geometry as CalculateTheta, applied to the good data of one sequence, using the
    /// extremes left by CalculateBestMaxMin.
    /// </summary>
    private void CalculateBestTheta(int seq)
    {
        rawDataTmp = DataManager.instance.getGoodData(seq + 1);
        if (rawDataTmp != null)
        {
            var maxTheta = Mathf.Asin(maxTmp / (.5527f * taille)) * (180 / Mathf.PI) - 2.3f; // the angle between ankle and hip, in function of length and forward max
            var minTheta = Mathf.Asin(minTmp / (.5527f * taille)) * (180 / Mathf.PI) - 2.3f;       // the angle between ankle & hip, in function of length and forward min
            // A span in degrees. 12.5 or more leads to a best score of 0 in
            // CalculateBestEquilibrium.
            thetaTmp = maxTheta - minTheta;
        }
        else
            thetaTmp = -10000;
    }

    /*Calc equilibrium for an essai*/
    public float CalculateEquilibrium(int seq, int essai)
    {
        // The reset, then the max/min scan, then the theta step must run in this order, because
        // each step reads the fields the previous one set.
        resetMaxMin();
        // Refreshes the height so that a change made since Initialize affects this trial's angle.
        taille = (int)DataManager.instance.getTaille();
        CalculateMaxMin(seq, essai);
        CalculateTheta(seq, essai);
        if (thetaTmp != -10000)
        {
            // A recorded fall scores 0, whatever the sway.
            if (DataManager.instance.getChute(seq + 1, essai + 1))
                equilibrium[seq][essai] = 0;
            else
            {
                // Maps the angle span linearly: 0° gives 100 and 12.5° gives 0. For example, a
                // span of 5.73° gives (12.5 − 5.73) / 12.5 × 100 ≈ 54.2.
                equilibrium[seq][essai] = (12.5f - thetaTmp) / 12.5f * 100;

                // A span wider than 12.5° would give a negative score, so the score is floored at
                // 0.
                if (equilibrium[seq][essai] < 0)
                    equilibrium[seq][essai] = 0;
            }
        }
        else
            equilibrium[seq][essai] = -10000;
        // The result is both stored and returned, and Synthese and displayFullSOT later read the
        // stored copy.
        return equilibrium[seq][essai];
    }
    /*Calc the best equilibrium for a sequence*/
    public float CalculateBestEquilibrium(int seq)
    {
        // Same pipeline as CalculateEquilibrium, on the good data of the sequence. It does not
        // refresh taille, so it uses the height last read.
        resetMaxMin();
        CalculateBestMaxMin(seq);
        CalculateBestTheta(seq);
        if (thetaTmp != -10000)
        {
            // The fall flag is read from the trial chosen as best.
            if (DataManager.instance.getChute(seq + 1, SequenceTest.instance.bestIndex))
                bestEquilibrium[seq] = 0;
            else
            {
                // Same linear mapping as for a single trial: a span of 12.5° or more gives 0.
                bestEquilibrium[seq] = (12.5f - thetaTmp) / 12.5f * 100;
                if (bestEquilibrium[seq] < 0)
                    bestEquilibrium[seq] = 0;
            }
        }
        else
            bestEquilibrium[seq] = -10000;

        // Stored per sequence for the best-score ratios in the four Calc methods.
        return bestEquilibrium[seq];
    }

    /*Return the id of the best essai*/
    public int checkBest(int sequence)
    {
        // sequence is 1-based and the returned index is 0-based. The strict > keeps the earliest
        // trial on a tie, and 0 is returned when every score is -10000.
        int bestTrial = 0;
        float max = -1000;
        // the picked essai is the one with the highest equilibrium

        for (int i = 0; i < DataManager.instance.getNbEssai(); i++)

        {
            // The -1 and 0 markers compare above the -1000 start, so an uncomputed or fall trial
            // can still be selected when nothing scores higher.
            if (equilibrium[sequence - 1][i] > max)
            {
                max = equilibrium[sequence - 1][i];
                bestTrial = i;
            }
        }
        return bestTrial;
    }

    /*Active the good gameobject in function of the number of essai and display results*/
    public void displayFullSOT()
    {
        // Reads the trial count, which selects the branch below: 1, 2 or 3 trials. Any other count
        // shows no trial sliders and leaves the composite at 0.
        int nbEssai = DataManager.instance.getNbEssai();
      
        // limit the value between 0 and 100
        SOM = Mathf.Clamp(SOM * 100, 0, 100);
        VIS = Mathf.Clamp(VIS * 100, 0, 100);
        VEST = Mathf.Clamp(VEST * 100, 0, 100);
        DPV = Mathf.Clamp(DPV * 100, 0, 100);

        // limit the value between 0 and 100
        SOMbest = Mathf.Clamp(SOMbest * 100, 0, 100);
        VISbest = Mathf.Clamp(VISbest * 100, 0, 100);
        VESTbest = Mathf.Clamp(VESTbest * 100, 0, 100);
        DPVbest = Mathf.Clamp(DPVbest * 100, 0, 100);

        /*Displaying the results & equilibriums */

        BestSOM.text = Mathf.Round(SOMbest).ToString();
        BestVIS.text = Mathf.Round(VISbest).ToString();
        BestVEST.text = Mathf.Round(VESTbest).ToString();
        BestDPV.text = Mathf.Round(DPVbest).ToString();

        BestSOM_copie.text = Mathf.Round(SOMbest).ToString();
        BestVIS_copie.text = Mathf.Round(VISbest).ToString();
        BestVEST_copie.text = Mathf.Round(VESTbest).ToString();
        BestDPV_copie.text = Mathf.Round(DPVbest).ToString();


        // Sliders take a fraction with the percentage rounded up, while the text rounds to
        // nearest. For example, 74.2 shows the text 74 and a slider value of 0.75.
        BestEssaiSom.GetComponent<Slider>().value = Mathf.Ceil(SOMbest) / 100;
        BestEssaiVis.GetComponent<Slider>().value = Mathf.Ceil(VISbest) / 100;
        BestEssaiVest.GetComponent<Slider>().value = Mathf.Ceil(VESTbest) / 100;
        BestEssaiDpv.GetComponent<Slider>().value = Mathf.Ceil(DPVbest) / 100;

        BestEssaiSom_copie.GetComponent<Slider>().value = Mathf.Ceil(SOMbest) / 100;
        BestEssaiVis_copie.GetComponent<Slider>().value = Mathf.Ceil(VISbest) / 100;
        BestEssaiVest_copie.GetComponent<Slider>().value = Mathf.Ceil(VESTbest) / 100;
        BestEssaiDpv_copie.GetComponent<Slider>().value = Mathf.Ceil(DPVbest) / 100;

        // Hides all 18 trial rows first, so that a run with fewer trials does not leave earlier
        // rows visible.
        S1E1.GetComponent<Slider>().transform.parent.gameObject.SetActive(false);
        S2E1.GetComponent<Slider>().transform.parent.gameObject.SetActive(false);
        S3E1.GetComponent<Slider>().transform.parent.gameObject.SetActive(false);
        S4E1.GetComponent<Slider>().transform.parent.gameObject.SetActive(false);
        S5E1.GetComponent<Slider>().transform.parent.gameObject.SetActive(false);
        S6E1.GetComponent<Slider>().transform.parent.gameObject.SetActive(false);
        S1E2.GetComponent<Slider>().transform.parent.gameObject.SetActive(false);
        S2E2.GetComponent<Slider>().transform.parent.gameObject.SetActive(false);
        S3E2.GetComponent<Slider>().transform.parent.gameObject.SetActive(false);
        S4E2.GetComponent<Slider>().transform.parent.gameObject.SetActive(false);
        S5E2.GetComponent<Slider>().transform.parent.gameObject.SetActive(false);
        S6E2.GetComponent<Slider>().transform.parent.gameObject.SetActive(false);
        S1E3.GetComponent<Slider>().transform.parent.gameObject.SetActive(false);
        S2E3.GetComponent<Slider>().transform.parent.gameObject.SetActive(false);
        S3E3.GetComponent<Slider>().transform.parent.gameObject.SetActive(false);
        S4E3.GetComponent<Slider>().transform.parent.gameObject.SetActive(false);
        S5E3.GetComponent<Slider>().transform.parent.gameObject.SetActive(false);
        S6E3.GetComponent<Slider>().transform.parent.gameObject.SetActive(false);

        // The four best-score sliders are shown whatever the trial count.
        BestEssaiSom.SetActive(true);
        BestEssaiVis.SetActive(true);
        BestEssaiVest.SetActive(true);
        BestEssaiDpv.SetActive(true);

        // set the section of the each val at the sequence
        E1S1.text = Mathf.Round(equilibrium[0][0]).ToString();
        E1S2.text = Mathf.Round(equilibrium[1][0]).ToString();
        E1S3.text = Mathf.Round(equilibrium[2][0]).ToString();
        E1S4.text = Mathf.Round(equilibrium[3][0]).ToString();
        E1S5.text = Mathf.Round(equilibrium[4][0]).ToString();
        E1S6.text = Mathf.Round(equilibrium[5][0]).ToString();

        // Uses the same sequence*3 + trial layout as essaisScreen, so sequence 2, trial 1 is index
        // 3.
        text_screen_essai[0].text = Mathf.Round(equilibrium[0][0]).ToString();
        text_screen_essai[3].text = Mathf.Round(equilibrium[1][0]).ToString();
        text_screen_essai[6].text = Mathf.Round(equilibrium[2][0]).ToString();
        text_screen_essai[9].text = Mathf.Round(equilibrium[3][0]).ToString();
        text_screen_essai[12].text = Mathf.Round(equilibrium[4][0]).ToString();
        text_screen_essai[15].text = Mathf.Round(equilibrium[5][0]).ToString();

        // Sequences 1 and 2 are first averaged over their trials. Each then counts once in the
        // composite, while every trial of sequences 3–6 counts on its own.
        var scoreEssai1 = 0f;
        var scoreEssai2 = 0f;
        scoreComposite = 0;

        // Disable all sliders on ecran movement page, and enable them in function of the number of essai
        for (int i = 0; i < 19; i++)
            essaisScreen[i].GetComponent<Slider>().transform.parent.gameObject.SetActive(false);

        if (nbEssai == 1)
        {
            // Mirrors the trial scores onto the main sliders as fractions. A -10000 marker becomes
            // -100, and the slider limits it to its range.
            S1E1.GetComponent<Slider>().value = Mathf.Ceil(equilibrium[0][0]) / 100;
            S2E1.GetComponent<Slider>().value = Mathf.Ceil(equilibrium[1][0]) / 100;
            S3E1.GetComponent<Slider>().value = Mathf.Ceil(equilibrium[2][0]) / 100;
            S4E1.GetComponent<Slider>().value = Mathf.Ceil(equilibrium[3][0]) / 100;
            S5E1.GetComponent<Slider>().value = Mathf.Ceil(equilibrium[4][0]) / 100;
            S6E1.GetComponent<Slider>().value = Mathf.Ceil(equilibrium[5][0]) / 100;

            S1E1.GetComponent<Slider>().transform.parent.gameObject.SetActive(true);
            S2E1.GetComponent<Slider>().transform.parent.gameObject.SetActive(true);
            S3E1.GetComponent<Slider>().transform.parent.gameObject.SetActive(true);
            S4E1.GetComponent<Slider>().transform.parent.gameObject.SetActive(true);
            S5E1.GetComponent<Slider>().transform.parent.gameObject.SetActive(true);
            S6E1.GetComponent<Slider>().transform.parent.gameObject.SetActive(true);

            // These sums read the values back from the sliders, so the rounding up and any range
            // clamping applied by the slider affect the composite.
            scoreEssai1 += S1E1.GetComponent<Slider>().value;
            scoreEssai2 += S2E1.GetComponent<Slider>().value;

            scoreComposite += S3E1.GetComponent<Slider>().value;
            scoreComposite += S4E1.GetComponent<Slider>().value;
            scoreComposite += S5E1.GetComponent<Slider>().value;
            scoreComposite += S6E1.GetComponent<Slider>().value;

            scoreComposite += scoreEssai1;
            scoreComposite += scoreEssai2;

            // The six values are sequences 3–6 plus the sequence-1 and sequence-2 values. For
            // example, 0.5 + 0.6 + 0.7 + 0.4 + 0.8 + 0.6 = 3.6 gives 0.6.
            scoreComposite /= 6; // we have only 6 value

            essaisScreen[0].GetComponent<Slider>().transform.parent.gameObject.SetActive(true);
            essaisScreen[3].GetComponent<Slider>().transform.parent.gameObject.SetActive(true);
            essaisScreen[6].GetComponent<Slider>().transform.parent.gameObject.SetActive(true);
            essaisScreen[9].GetComponent<Slider>().transform.parent.gameObject.SetActive(true);
            essaisScreen[12].GetComponent<Slider>().transform.parent.gameObject.SetActive(true);
            essaisScreen[15].GetComponent<Slider>().transform.parent.gameObject.SetActive(true);


            essaisScreen[0].GetComponent<Slider>().value = Mathf.Ceil(equilibrium[0][0]) / 100;
            essaisScreen[3].GetComponent<Slider>().value = Mathf.Ceil(equilibrium[1][0]) / 100;
            essaisScreen[6].GetComponent<Slider>().value = Mathf.Ceil(equilibrium[2][0]) / 100;
            essaisScreen[9].GetComponent<Slider>().value = Mathf.Ceil(equilibrium[3][0]) / 100;
            essaisScreen[12].GetComponent<Slider>().value = Mathf.Ceil(equilibrium[4][0]) / 100;
            essaisScreen[15].GetComponent<Slider>().value = Mathf.Ceil(equilibrium[5][0]) / 100;
            // The composite is already a fraction, so it is not divided by 100 like the trial
            // scores.
            essaisScreen[18].GetComponent<Slider>().value = scoreComposite;


            essaisScreen[18].GetComponent<Slider>().transform.parent.gameObject.SetActive(true);
        }
        else if (nbEssai == 2)
        {
            // Two trials: both columns of every sequence are pushed to the main sliders before
            // being summed.
            S1E1.GetComponent<Slider>().value = Mathf.Ceil(equilibrium[0][0]) / 100;
            S2E1.GetComponent<Slider>().value = Mathf.Ceil(equilibrium[1][0]) / 100;
            S3E1.GetComponent<Slider>().value = Mathf.Ceil(equilibrium[2][0]) / 100;
            S4E1.GetComponent<Slider>().value = Mathf.Ceil(equilibrium[3][0]) / 100;
            S5E1.GetComponent<Slider>().value = Mathf.Ceil(equilibrium[4][0]) / 100;
            S6E1.GetComponent<Slider>().value = Mathf.Ceil(equilibrium[5][0]) / 100;

            S1E2.GetComponent<Slider>().value = Mathf.Ceil(equilibrium[0][1]) / 100;
            S2E2.GetComponent<Slider>().value = Mathf.Ceil(equilibrium[1][1]) / 100;
            S3E2.GetComponent<Slider>().value = Mathf.Ceil(equilibrium[2][1]) / 100;
            S4E2.GetComponent<Slider>().value = Mathf.Ceil(equilibrium[3][1]) / 100;
            S5E2.GetComponent<Slider>().value = Mathf.Ceil(equilibrium[4][1]) / 100;
            S6E2.GetComponent<Slider>().value = Mathf.Ceil(equilibrium[5][1]) / 100;

            S1E1.GetComponent<Slider>().transform.parent.gameObject.SetActive(true);
            S2E1.GetComponent<Slider>().transform.parent.gameObject.SetActive(true);
            S3E1.GetComponent<Slider>().transform.parent.gameObject.SetActive(true);
            S4E1.GetComponent<Slider>().transform.parent.gameObject.SetActive(true);
            S5E1.GetComponent<Slider>().transform.parent.gameObject.SetActive(true);
            S6E1.GetComponent<Slider>().transform.parent.gameObject.SetActive(true);

            S1E2.GetComponent<Slider>().transform.parent.gameObject.SetActive(true);
            S2E2.GetComponent<Slider>().transform.parent.gameObject.SetActive(true);
            S3E2.GetComponent<Slider>().transform.parent.gameObject.SetActive(true);
            S4E2.GetComponent<Slider>().transform.parent.gameObject.SetActive(true);
            S5E2.GetComponent<Slider>().transform.parent.gameObject.SetActive(true);
            S6E2.GetComponent<Slider>().transform.parent.gameObject.SetActive(true);

            E2S1.text = Mathf.Round(equilibrium[0][1]).ToString();
            E2S2.text = Mathf.Round(equilibrium[1][1]).ToString();
            E2S3.text = Mathf.Round(equilibrium[2][1]).ToString();
            E2S4.text = Mathf.Round(equilibrium[3][1]).ToString();
            E2S5.text = Mathf.Round(equilibrium[4][1]).ToString();
            E2S6.text = Mathf.Round(equilibrium[5][1]).ToString();

            text_screen_essai[1].text = Mathf.Round(equilibrium[0][1]).ToString();
            text_screen_essai[4].text = Mathf.Round(equilibrium[1][1]).ToString();
            text_screen_essai[7].text = Mathf.Round(equilibrium[2][1]).ToString();
            text_screen_essai[10].text = Mathf.Round(equilibrium[3][1]).ToString();
            text_screen_essai[13].text = Mathf.Round(equilibrium[4][1]).ToString();
            text_screen_essai[16].text = Mathf.Round(equilibrium[5][1]).ToString();

            // Each sum covers both trials and is halved below. For example, 0.8 and 0.6 give 0.7
            // for sequence 1.
            scoreEssai1 += S1E1.GetComponent<Slider>().value;
            scoreEssai1 += S1E2.GetComponent<Slider>().value;
            scoreEssai2 += S2E1.GetComponent<Slider>().value;
            scoreEssai2 += S2E2.GetComponent<Slider>().value;

            scoreEssai1 /= 2;
            scoreEssai2 /= 2;

            scoreComposite += S3E1.GetComponent<Slider>().value;
            scoreComposite += S4E1.GetComponent<Slider>().value;
            scoreComposite += S5E1.GetComponent<Slider>().value;
            scoreComposite += S6E1.GetComponent<Slider>().value;
            scoreComposite += S3E2.GetComponent<Slider>().value;
            scoreComposite += S4E2.GetComponent<Slider>().value;
            scoreComposite += S5E2.GetComponent<Slider>().value;
            scoreComposite += S6E2.GetComponent<Slider>().value;


            scoreComposite += scoreEssai1;
            scoreComposite += scoreEssai2;
            // Ten terms: eight trial values from sequences 3–6 plus the two averages. For example,
            // (4.0 + 0.7 + 0.6) / 10 = 0.53, shown as 53.
            scoreComposite /= 10;

            essaisScreen[0].GetComponent<Slider>().transform.parent.gameObject.SetActive(true);
            essaisScreen[3].GetComponent<Slider>().transform.parent.gameObject.SetActive(true);
            essaisScreen[6].GetComponent<Slider>().transform.parent.gameObject.SetActive(true);
            essaisScreen[9].GetComponent<Slider>().transform.parent.gameObject.SetActive(true);
            essaisScreen[12].GetComponent<Slider>().transform.parent.gameObject.SetActive(true);
            essaisScreen[15].GetComponent<Slider>().transform.parent.gameObject.SetActive(true);
            essaisScreen[1].GetComponent<Slider>().transform.parent.gameObject.SetActive(true);
            essaisScreen[4].GetComponent<Slider>().transform.parent.gameObject.SetActive(true);
            essaisScreen[7].GetComponent<Slider>().transform.parent.gameObject.SetActive(true);
            essaisScreen[10].GetComponent<Slider>().transform.parent.gameObject.SetActive(true);
            essaisScreen[13].GetComponent<Slider>().transform.parent.gameObject.SetActive(true);
            essaisScreen[16].GetComponent<Slider>().transform.parent.gameObject.SetActive(true);


            // The movement-screen sliders repeat the main slider values, using the sequence*3 +
            // trial layout.
            essaisScreen[0].GetComponent<Slider>().value = Mathf.Ceil(equilibrium[0][0]) / 100;
            essaisScreen[3].GetComponent<Slider>().value = Mathf.Ceil(equilibrium[1][0]) / 100;
            essaisScreen[6].GetComponent<Slider>().value = Mathf.Ceil(equilibrium[2][0]) / 100;
            essaisScreen[9].GetComponent<Slider>().value = Mathf.Ceil(equilibrium[3][0]) / 100;
            essaisScreen[12].GetComponent<Slider>().value = Mathf.Ceil(equilibrium[4][0]) / 100;
            essaisScreen[15].GetComponent<Slider>().value = Mathf.Ceil(equilibrium[5][0]) / 100;

            essaisScreen[1].GetComponent<Slider>().value = Mathf.Ceil(equilibrium[0][1]) / 100;
            essaisScreen[4].GetComponent<Slider>().value = Mathf.Ceil(equilibrium[1][1]) / 100;
            essaisScreen[7].GetComponent<Slider>().value = Mathf.Ceil(equilibrium[2][1]) / 100;
            essaisScreen[10].GetComponent<Slider>().value = Mathf.Ceil(equilibrium[3][1]) / 100;
            essaisScreen[13].GetComponent<Slider>().value = Mathf.Ceil(equilibrium[4][1]) / 100;
            essaisScreen[16].GetComponent<Slider>().value = Mathf.Ceil(equilibrium[5][1]) / 100;

            essaisScreen[18].GetComponent<Slider>().value = scoreComposite;


            essaisScreen[18].GetComponent<Slider>().transform.parent.gameObject.SetActive(true);
        }
        else if (nbEssai == 3)
        {
            // Three trials: all three columns of every sequence are filled, so the rows of
            // equilibrium must have at least 3 entries here.
            S1E1.GetComponent<Slider>().value = Mathf.Ceil(equilibrium[0][0]) / 100;
            S2E1.GetComponent<Slider>().value = Mathf.Ceil(equilibrium[1][0]) / 100;
            S3E1.GetComponent<Slider>().value = Mathf.Ceil(equilibrium[2][0]) / 100;
            S4E1.GetComponent<Slider>().value = Mathf.Ceil(equilibrium[3][0]) / 100;
            S5E1.GetComponent<Slider>().value = Mathf.Ceil(equilibrium[4][0]) / 100;
            S6E1.GetComponent<Slider>().value = Mathf.Ceil(equilibrium[5][0]) / 100;

            S1E2.GetComponent<Slider>().value = Mathf.Ceil(equilibrium[0][1]) / 100;
            S2E2.GetComponent<Slider>().value = Mathf.Ceil(equilibrium[1][1]) / 100;
            S3E2.GetComponent<Slider>().value = Mathf.Ceil(equilibrium[2][1]) / 100;
            S4E2.GetComponent<Slider>().value = Mathf.Ceil(equilibrium[3][1]) / 100;
            S5E2.GetComponent<Slider>().value = Mathf.Ceil(equilibrium[4][1]) / 100;
            S6E2.GetComponent<Slider>().value = Mathf.Ceil(equilibrium[5][1]) / 100;

            S1E3.GetComponent<Slider>().value = Mathf.Ceil(equilibrium[0][2]) / 100;
            S2E3.GetComponent<Slider>().value = Mathf.Ceil(equilibrium[1][2]) / 100;
            S3E3.GetComponent<Slider>().value = Mathf.Ceil(equilibrium[2][2]) / 100;
            S4E3.GetComponent<Slider>().value = Mathf.Ceil(equilibrium[3][2]) / 100;
            S5E3.GetComponent<Slider>().value = Mathf.Ceil(equilibrium[4][2]) / 100;
            S6E3.GetComponent<Slider>().value = Mathf.Ceil(equilibrium[5][2]) / 100;

            S1E1.GetComponent<Slider>().transform.parent.gameObject.SetActive(true);
            S2E1.GetComponent<Slider>().transform.parent.gameObject.SetActive(true);
            S3E1.GetComponent<Slider>().transform.parent.gameObject.SetActive(true);
            S4E1.GetComponent<Slider>().transform.parent.gameObject.SetActive(true);
            S5E1.GetComponent<Slider>().transform.parent.gameObject.SetActive(true);
            S6E1.GetComponent<Slider>().transform.parent.gameObject.SetActive(true);

            S1E2.GetComponent<Slider>().transform.parent.gameObject.SetActive(true);
            S2E2.GetComponent<Slider>().transform.parent.gameObject.SetActive(true);
            S3E2.GetComponent<Slider>().transform.parent.gameObject.SetActive(true);
            S4E2.GetComponent<Slider>().transform.parent.gameObject.SetActive(true);
            S5E2.GetComponent<Slider>().transform.parent.gameObject.SetActive(true);
            S6E2.GetComponent<Slider>().transform.parent.gameObject.SetActive(true);

            S1E3.GetComponent<Slider>().transform.parent.gameObject.SetActive(true);
            S2E3.GetComponent<Slider>().transform.parent.gameObject.SetActive(true);
            S3E3.GetComponent<Slider>().transform.parent.gameObject.SetActive(true);
            S4E3.GetComponent<Slider>().transform.parent.gameObject.SetActive(true);
            S5E3.GetComponent<Slider>().transform.parent.gameObject.SetActive(true);
            S6E3.GetComponent<Slider>().transform.parent.gameObject.SetActive(true);

            E2S1.text = Mathf.Round(equilibrium[0][1]).ToString();
            E2S2.text = Mathf.Round(equilibrium[1][1]).ToString();
            E2S3.text = Mathf.Round(equilibrium[2][1]).ToString();
            E2S4.text = Mathf.Round(equilibrium[3][1]).ToString();
            E2S5.text = Mathf.Round(equilibrium[4][1]).ToString();
            E2S6.text = Mathf.Round(equilibrium[5][1]).ToString();

            E3S1.text = Mathf.Round(equilibrium[0][2]).ToString();
            E3S2.text = Mathf.Round(equilibrium[1][2]).ToString();
            E3S3.text = Mathf.Round(equilibrium[2][2]).ToString();
            E3S4.text = Mathf.Round(equilibrium[3][2]).ToString();
            E3S5.text = Mathf.Round(equilibrium[4][2]).ToString();
            E3S6.text = Mathf.Round(equilibrium[5][2]).ToString();

            text_screen_essai[1].text = Mathf.Round(equilibrium[0][1]).ToString();
            text_screen_essai[4].text = Mathf.Round(equilibrium[1][1]).ToString();
            text_screen_essai[7].text = Mathf.Round(equilibrium[2][1]).ToString();
            text_screen_essai[10].text = Mathf.Round(equilibrium[3][1]).ToString();
            text_screen_essai[13].text = Mathf.Round(equilibrium[4][1]).ToString();
            text_screen_essai[16].text = Mathf.Round(equilibrium[5][1]).ToString();

            text_screen_essai[2].text = Mathf.Round(equilibrium[0][2]).ToString();
            text_screen_essai[5].text = Mathf.Round(equilibrium[1][2]).ToString();
            text_screen_essai[8].text = Mathf.Round(equilibrium[2][2]).ToString();
            text_screen_essai[11].text = Mathf.Round(equilibrium[3][2]).ToString();
            text_screen_essai[14].text = Mathf.Round(equilibrium[4][2]).ToString();
            text_screen_essai[17].text = Mathf.Round(equilibrium[5][2]).ToString();

            // The three trials of sequences 1 and 2 are summed here and divided by 3 below.
            scoreEssai1 += S1E1.GetComponent<Slider>().value;
            scoreEssai1 += S1E2.GetComponent<Slider>().value;
            scoreEssai1 += S1E3.GetComponent<Slider>().value;

            scoreEssai2 += S2E1.GetComponent<Slider>().value;
            scoreEssai2 += S2E2.GetComponent<Slider>().value;
            scoreEssai2 += S2E3.GetComponent<Slider>().value;

            scoreEssai1 /= 3;
            scoreEssai2 /= 3;

            scoreComposite += S3E1.GetComponent<Slider>().value;
            scoreComposite += S4E1.GetComponent<Slider>().value;
            scoreComposite += S5E1.GetComponent<Slider>().value;
            scoreComposite += S6E1.GetComponent<Slider>().value;
            scoreComposite += S3E2.GetComponent<Slider>().value;
            scoreComposite += S4E2.GetComponent<Slider>().value;
            scoreComposite += S5E2.GetComponent<Slider>().value;
            scoreComposite += S6E2.GetComponent<Slider>().value;
            scoreComposite += S3E3.GetComponent<Slider>().value;
            scoreComposite += S4E3.GetComponent<Slider>().value;
            scoreComposite += S5E3.GetComponent<Slider>().value;
            scoreComposite += S6E3.GetComponent<Slider>().value;

            scoreComposite += scoreEssai1;
            scoreComposite += scoreEssai2;
            // Fourteen terms: twelve trial values from sequences 3–6 plus the two averages.
            scoreComposite /= 14;

            essaisScreen[0].GetComponent<Slider>().transform.parent.gameObject.SetActive(true);
            essaisScreen[3].GetComponent<Slider>().transform.parent.gameObject.SetActive(true);
            essaisScreen[6].GetComponent<Slider>().transform.parent.gameObject.SetActive(true);
            essaisScreen[9].GetComponent<Slider>().transform.parent.gameObject.SetActive(true);
            essaisScreen[12].GetComponent<Slider>().transform.parent.gameObject.SetActive(true);
            essaisScreen[15].GetComponent<Slider>().transform.parent.gameObject.SetActive(true);
            essaisScreen[1].GetComponent<Slider>().transform.parent.gameObject.SetActive(true);
            essaisScreen[4].GetComponent<Slider>().transform.parent.gameObject.SetActive(true);
            essaisScreen[7].GetComponent<Slider>().transform.parent.gameObject.SetActive(true);
            essaisScreen[10].GetComponent<Slider>().transform.parent.gameObject.SetActive(true);
            essaisScreen[13].GetComponent<Slider>().transform.parent.gameObject.SetActive(true);
            essaisScreen[16].GetComponent<Slider>().transform.parent.gameObject.SetActive(true);
            essaisScreen[2].GetComponent<Slider>().transform.parent.gameObject.SetActive(true);
            essaisScreen[5].GetComponent<Slider>().transform.parent.gameObject.SetActive(true);
            essaisScreen[8].GetComponent<Slider>().transform.parent.gameObject.SetActive(true);
            essaisScreen[11].GetComponent<Slider>().transform.parent.gameObject.SetActive(true);
            essaisScreen[14].GetComponent<Slider>().transform.parent.gameObject.SetActive(true);
            essaisScreen[17].GetComponent<Slider>().transform.parent.gameObject.SetActive(true);


            // Column 0 goes to indexes 0, 3, …, 15, column 1 to 1, 4, …, 16, and column 2 to 2, 5,
            // …, 17.
            essaisScreen[0].GetComponent<Slider>().value = Mathf.Ceil(equilibrium[0][0]) / 100;
            essaisScreen[3].GetComponent<Slider>().value = Mathf.Ceil(equilibrium[1][0]) / 100;
            essaisScreen[6].GetComponent<Slider>().value = Mathf.Ceil(equilibrium[2][0]) / 100;
            essaisScreen[9].GetComponent<Slider>().value = Mathf.Ceil(equilibrium[3][0]) / 100;
            essaisScreen[12].GetComponent<Slider>().value = Mathf.Ceil(equilibrium[4][0]) / 100;
            essaisScreen[15].GetComponent<Slider>().value = Mathf.Ceil(equilibrium[5][0]) / 100;

            essaisScreen[1].GetComponent<Slider>().value = Mathf.Ceil(equilibrium[0][1]) / 100;
            essaisScreen[4].GetComponent<Slider>().value = Mathf.Ceil(equilibrium[1][1]) / 100;
            essaisScreen[7].GetComponent<Slider>().value = Mathf.Ceil(equilibrium[2][1]) / 100;
            essaisScreen[10].GetComponent<Slider>().value = Mathf.Ceil(equilibrium[3][1]) / 100;
            essaisScreen[13].GetComponent<Slider>().value = Mathf.Ceil(equilibrium[4][1]) / 100;
            essaisScreen[16].GetComponent<Slider>().value = Mathf.Ceil(equilibrium[5][1]) / 100;

            essaisScreen[2].GetComponent<Slider>().value = Mathf.Ceil(equilibrium[0][2]) / 100;
            essaisScreen[5].GetComponent<Slider>().value = Mathf.Ceil(equilibrium[1][2]) / 100;
            essaisScreen[8].GetComponent<Slider>().value = Mathf.Ceil(equilibrium[2][2]) / 100;
            essaisScreen[11].GetComponent<Slider>().value = Mathf.Ceil(equilibrium[3][2]) / 100;
            essaisScreen[14].GetComponent<Slider>().value = Mathf.Ceil(equilibrium[4][2]) / 100;
            essaisScreen[17].GetComponent<Slider>().value = Mathf.Ceil(equilibrium[5][2]) / 100;

            essaisScreen[18].GetComponent<Slider>().value = scoreComposite;


            essaisScreen[18].GetComponent<Slider>().transform.parent.gameObject.SetActive(true);
        }

        composite.GetComponent<Slider>().value = scoreComposite;
        // Shown as a rounded percentage. For example, 0.534 gives 53.
        TextComposite.text = Mathf.Round(scoreComposite * 100).ToString();
        text_screen_essai[18].text = Mathf.Round(scoreComposite * 100).ToString();
        // The order matters. changeNorm fills normeS, applyNorme sets the norm scrollbars that
        // checkColorSynth reads for the composite, and checkChute runs last so that its fall
        // labels replace the numbers written above.
        changeNorm();
        applyNorme();
        checkColorSynth();
        checkChute();
    }

    /// <summary>
    /// Returns the stored value with zero-based indexes, including the -1 and -10000 markers, with
    /// no scaling.
    /// </summary>
    public float getEquilibriumScore(int seq, int essai)
    {
        return equilibrium[seq][essai];
    }


    /*Set a color for essai & synthese score, depending of the value of norm*/
    public void checkColorSynth()
    {
        // The best scores are compared as percentages, so this check needs displayFullSOT to have
        // scaled them first. A score equal to the norm counts as green.
        if (SOMbest >= normeS[7])
        {
            colorSOM.color = Color.green;
            colorSOM_copie.color = Color.green;
        }
        else
        {
            colorSOM.color = Color.red;
            colorSOM_copie.color = Color.red;
        }

        if (VISbest >= normeS[8])
        {
            colorVIS.color = Color.green;
            colorVIS_copie.color = Color.green;
        }
        else
        {
            colorVIS.color = Color.red;
            colorVIS_copie.color = Color.red;
        }
        if (VESTbest >= normeS[9])
        {
            colorVEST.color = Color.green;
            colorVEST_copie.color = Color.green;
        }
        else
        {
            colorVEST.color = Color.red;
            colorVEST_copie.color = Color.red;
        }

        if (DPVbest >= normeS[10])
        {
            colorDPV.color = Color.green;
            colorDPV_copie.color = Color.green;
        }
        else
        {
            colorDPV.color = Color.red;
            colorDPV_copie.color = Color.red;
        }
        // Walks the 18 trial slots. i / 3 gives the sequence, i % 3 gives the trial, and normeS[i
        // / 3] is that sequence's norm.
        for (int i = 0; i < 18; i++)
        {
            if (i < 3)
            {
                // Slots beyond the trial count are skipped and keep whatever colour they had
                // before.
                if (i % 3 < DataManager.instance.getNbEssai())
                {
                    // Compares the raw stored score (0–100, or a negative marker) with the norm,
                    // which is also in percent.
                    if (equilibrium[i / 3][i % 3] >= normeS[0])
                    {
                        colorS[i].color = Color.green;
                        colorS_copie[i].color = Color.green;
                    }
                    else
                    {
                        colorS[i].color = Color.red;
                        colorS_copie[i].color = Color.red;
                    }
                }
            }
            else if (i >= 3 && i < 6)
            {
                if (i % 3 < DataManager.instance.getNbEssai())
                {
                    if (equilibrium[i / 3][i % 3] >= normeS[1])
                    {
                        colorS[i].color = Color.green;
                        colorS_copie[i].color = Color.green;
                    }
                    else
                    {
                        colorS[i].color = Color.red;
                        colorS_copie[i].color = Color.red;
                    }
                }
            }
            else if (i >= 6 && i < 9)
            {
                if (i % 3 < DataManager.instance.getNbEssai())
                {
                    if (equilibrium[i / 3][i % 3] >= normeS[2])
                    {
                        colorS[i].color = Color.green;
                        colorS_copie[i].color = Color.green;
                    }
                    else
                    {
                        colorS[i].color = Color.red;
                        colorS_copie[i].color = Color.red;
                    }
                }
            }
            else if (i >= 9 && i < 12)
            {
                if (i % 3 < DataManager.instance.getNbEssai())
                {
                    if (equilibrium[i / 3][i % 3] >= normeS[3])
                    {
                        colorS[i].color = Color.green;
                        colorS_copie[i].color = Color.green;
                    }
                    else
                    {
                        colorS[i].color = Color.red;
                        colorS_copie[i].color = Color.red;
                    }
                }
            }
            else if (i >= 12 && i < 15)
            {
                if (i % 3 < DataManager.instance.getNbEssai())
                {
                    if (equilibrium[i / 3][i % 3] >= normeS[4])
                    {
                        colorS[i].color = Color.green;
                        colorS_copie[i].color = Color.green;
                    }
                    else
                    {
                        colorS[i].color = Color.red;
                        colorS_copie[i].color = Color.red;
                    }
                }
            }
            else if (i >= 15 && i < 18)
            {
                if (i % 3 < DataManager.instance.getNbEssai())
                {
                    if (equilibrium[i / 3][i % 3] >= normeS[5])
                    {
                        colorS[i].color = Color.green;
                        colorS_copie[i].color = Color.green;
                    }
                    else
                    {
                        colorS[i].color = Color.red;
                        colorS_copie[i].color = Color.red;
                    }
                }
            }

            // This compares the composite fraction with the composite norm bar that applyNorme set
            // to normeS[6] / 100. The comparison is strict, so a composite equal to the norm shows
            // red.
            if (scoreComposite > scrollbarNorme[18].GetComponent<Scrollbar>().value)
            {
                composite.GetComponent<Slider>().image.color = Color.green;
                composite_copie.GetComponent<Slider>().image.color = Color.green;
            }
            else
            {
                composite.GetComponent<Slider>().image.color = Color.red;
                composite_copie.GetComponent<Slider>().image.color = Color.red;
            }
        }
    }

    public void changeNorm()
    {
        // Age groups: up to 20 uses index 0, 21–59 uses 1, 60–69 uses 2, and 70 and above uses 3.
        // Negative ages fall into the first group.
        int age = DataManager.instance.age;
        if (age <= 20)
        {
            // Copies the six per-sequence trial norms and the composite norm from the age table
            // into normeS[0..6].
            for (int i = 0; i < 7; i++)
            {
                normeS[i] = normeS_14_19[i];
            }
            // Each synthesis norm array must have at least 4 entries, one per age group.
            normeS[7] = normeSOM[0];
            normeS[8] = normeVIS[0];
            normeS[9] = normeVEST[0];
            normeS[10] = normeDPV[0];
            trancheAge.text = GlobalFunctions.Localize("moins de 20 ans", "less than 20 years");
        }
        else if (age > 20 && age <= 59)
        {
            for (int i = 0; i < 7; i++)
            {
                normeS[i] = normeS_20_59[i];
            }
            normeS[7] = normeSOM[1];
            normeS[8] = normeVIS[1];
            normeS[9] = normeVEST[1];
            normeS[10] = normeDPV[1];
            trancheAge.text = GlobalFunctions.Localize("20 / 59 ans", "20 / 59 years");
        }
        else if (age > 59 && age <= 69)
        {
            for (int i = 0; i < 7; i++)
            {
                normeS[i] = normeS_60_69[i];
            }
            normeS[7] = normeSOM[2];
            normeS[8] = normeVIS[2];
            normeS[9] = normeVEST[2];
            normeS[10] = normeDPV[2];
            trancheAge.text = GlobalFunctions.Localize("59 / 69 ans", "59 / 69 years");
        }
        else if (age > 69 && age <= 79)
        {
            for (int i = 0; i < 7; i++)
            {
                normeS[i] = normeS_70_79[i];
            }
            normeS[7] = normeSOM[3];
            normeS[8] = normeVIS[3];
            normeS[9] = normeVEST[3];
            normeS[10] = normeDPV[3];
            trancheAge.text = GlobalFunctions.Localize("69 / 79 ans", "69 / 79 years");
        }
        else
        {
            // Ages above 79 reuse the 70–79 norms and only change the label.
            for (int i = 0; i < 7; i++)
            {
                normeS[i] = normeS_70_79[i];
            }
            normeS[7] = normeSOM[3];
            normeS[8] = normeVIS[3];
            normeS[9] = normeVEST[3];
            normeS[10] = normeDPV[3];
            trancheAge.text = GlobalFunctions.Localize("plus de 79 ans", "more than 79 years");
        }
        // Writes the seven norms as plain numbers, with no rounding.
        for (int i = 0; i < 6; i++)
        {
            sendNorme[i].text = normeS[i].ToString();
        }
        sendNorme[6].text = normeS[6].ToString();

        // The synthesis norms are displayed next to their scores.
        Norme_SOM.text = normeS[7].ToString();
        Norme_VIS.text = normeS[8].ToString();
        Norme_VEST.text = normeS[9].ToString();
        Norme_DPV.text = normeS[10].ToString();
    }

    public void applyNorme()
    {
        int age = DataManager.instance.age;

        for (int i = 0; i < 6; i++)

        {
            // A sequence's norm is copied to its three trial bars. For example, i = 2 sets bars 6,
            // 7 and 8 to normeS[2] / 100.
            scrollbarNorme[i * 3].GetComponent<Scrollbar>().value = normeS[i] / 100f;
            scrollbarNorme[i * 3 + 1].GetComponent<Scrollbar>().value = normeS[i] / 100f;
            scrollbarNorme[i * 3 + 2].GetComponent<Scrollbar>().value = normeS[i] / 100f;
            // The composite bar is set on every pass with the same value. checkColorSynth compares
            // the composite against this bar.
            scrollbarNorme[18].GetComponent<Scrollbar>().value = normeS[6] / 100f;


            scrollbarNorme_screen[i * 3].GetComponent<Scrollbar>().value = normeS[i] / 100f;
            scrollbarNorme_screen[i * 3 + 1].GetComponent<Scrollbar>().value = normeS[i] / 100f;
            scrollbarNorme_screen[i * 3 + 2].GetComponent<Scrollbar>().value = normeS[i] / 100f;
            scrollbarNorme_screen[18].GetComponent<Scrollbar>().value = normeS[6] / 100f;

        }

        // Bars 19–22 hold the SOM, VIS, VEST and DPV norms, so both scrollbar arrays need at least
        // 23 entries.
        scrollbarNorme[19].GetComponent<Scrollbar>().value = normeS[7] / 100f;
        scrollbarNorme[20].GetComponent<Scrollbar>().value = normeS[8] / 100f;
        scrollbarNorme[21].GetComponent<Scrollbar>().value = normeS[9] / 100f;
        scrollbarNorme[22].GetComponent<Scrollbar>().value = normeS[10] / 100f;


        scrollbarNorme_screen[19].GetComponent<Scrollbar>().value = normeS[7] / 100f;
        scrollbarNorme_screen[20].GetComponent<Scrollbar>().value = normeS[8] / 100f;
        scrollbarNorme_screen[21].GetComponent<Scrollbar>().value = normeS[9] / 100f;
        scrollbarNorme_screen[22].GetComponent<Scrollbar>().value = normeS[10] / 100f;
    }

    public void checkChute()
    {
        // Checks all three trials of every sequence, whatever the trial count. A fall replaces the
        // number written earlier with the label "Chute", which is why this must run after the
        // texts are filled.
        if (DataManager.instance.getChute(1, 1))
        {
            E1S1.text = "Chute";
        }
        if (DataManager.instance.getChute(1, 2))
        {
            E2S1.text = "Chute";
        }
        if (DataManager.instance.getChute(1, 3))
        {
            E3S1.text = "Chute";
        }
        if (DataManager.instance.getChute(2, 1))
        {
            E1S2.text = "Chute";
        }
        if (DataManager.instance.getChute(2, 2))
        {
            E2S2.text = "Chute";
        }
        if (DataManager.instance.getChute(2, 3))
        {
            E3S2.text = "Chute";
        }
        if (DataManager.instance.getChute(3, 1))
        {
            E1S3.text = "Chute";
        }
        if (DataManager.instance.getChute(3, 2))
        {
            E2S3.text = "Chute";
        }
        if (DataManager.instance.getChute(3, 3))
        {
            E3S3.text = "Chute";
        }
        if (DataManager.instance.getChute(4, 1))
        {
            E1S4.text = "Chute";
        }
        if (DataManager.instance.getChute(4, 2))
        {
            E2S4.text = "Chute";
        }
        if (DataManager.instance.getChute(4, 3))
        {
            E3S4.text = "Chute";
        }
        if (DataManager.instance.getChute(5, 1))
        {
            E1S5.text = "Chute";
        }
        if (DataManager.instance.getChute(5, 2))
        {
            E2S5.text = "Chute";
        }
        if (DataManager.instance.getChute(5, 3))
        {
            E3S5.text = "Chute";
        }
        if (DataManager.instance.getChute(6, 1))
        {
            E1S6.text = "Chute";
        }
        if (DataManager.instance.getChute(6, 2))
        {
            E2S6.text = "Chute";
        }
        if (DataManager.instance.getChute(6, 3))
        {
            E3S6.text = "Chute";
        }
    }
}
