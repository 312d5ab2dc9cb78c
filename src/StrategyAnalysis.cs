using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Computes the movement strategy of each trial: the mean speed of its centre of pressure
/// </summary>
public class StrategyAnalysis : MonoBehaviour
{
    public static StrategyAnalysis instance = null;

    /// <summary>
    /// One text per sequence for trials 1, 2 and 3 (QuitManager exports the same lists)
    /// </summary>
    public List<Text> listStrats1, listStrats2, listStrats3;

    void Awake()
    {
        if (instance == null || instance == this)
        {
            instance = this;
        }
        else
            Destroy(this);
    }

    /// <summary>
    /// Writes, for each sequence and each trial run, the trial's mean speed in percent of the platform per second
    /// </summary>
    public void calcMovementStrategy()
    {
        for (int i = 1; i < DataManager.instance.getNbSequence() + 1; i++)
        {
            for (int j = 1; j < DataManager.instance.getNbEssai() + 1; j++)
            {
                List<Text> list = j == 1 ? listStrats1 : (j == 2 ? listStrats2 : listStrats3);
                list[i - 1].text = Mathf.Round(VitesseMoyenne(DataManager.instance.getRawData(i, j))).ToString();
            }
        }
    }

    /// <summary>
    /// Mean speed of a raw trace: its quadratic length, summed as EllipseDeConfiance.LongQuad does,
    /// over the sequence time, as in VitessMoy. The trace is in 0..1 of the platform, so x100 gives percent.
    /// </summary>
    private float VitesseMoyenne(List<Vector2> data)
    {
        float lQ = 0;
        for (int i = 1; i < data.Count; i++)
        {
            lQ += Mathf.Sqrt((data[i].x - data[i - 1].x) * (data[i].x - data[i - 1].x) + (data[i].y - data[i - 1].y) * (data[i].y - data[i - 1].y));
        }

        // No path means no speed, which also avoids 0/0.
        if (lQ == 0)
        {
            return 0;
        }
        return 100 * lQ / DataManager.instance.getTempsSequence();
    }
}
