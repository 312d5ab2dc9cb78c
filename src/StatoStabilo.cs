using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the stabilogram of the sequence picked in the dropdown, with its scale
/// </summary>
public class StatoStabilo : MonoBehaviour
{
    /** @brief drop down list
        Sequence selection drop down list
    */
    public Dropdown choixIndex;
    /** @brief image
        The raw image that displays the stabilogram
    */
    public RawImage image;

    /// <summary>
    /// Displays the stabilogram texture of the chosen sequence and sets the chart's scale from its chosen trace
    /// </summary>
    public void changeStato()
    {
        // The dropdown counts from 0 and sequences count from 1.
        int index = choixIndex.value + 1;
        image.texture = DataManager.instance.getStato(index);

        // Each first point replaces these starting extremes, as in Polaire.CalcMaxMin.
        float max1 = -1000;
        float min1 = 1000;
        float max2 = -1000;
        float min2 = 1000;
        List<Vector2> data = DataManager.instance.getGoodData(index);

        for (int i = 0; i < data.Count; i++)
        {
            if (data[i].y > max1) max1 = data[i].y;
            if (data[i].y < min1) min1 = data[i].y;
            if (data[i].x > max2) max2 = data[i].x;
            if (data[i].x < min2) min2 = data[i].x;
        }

        DataManager.instance.setMaxStab1(max1);
        DataManager.instance.setMinStab1(min1);
        DataManager.instance.setMaxStab2(max2);
        DataManager.instance.setMinStab2(min2);
        DataManager.instance.SetEchelleStato();
    }
}
