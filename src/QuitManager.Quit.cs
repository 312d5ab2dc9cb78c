using UnityEngine;

/// <summary>
/// The quit's entry point, and the check that every image the export reads is held in memory.
/// </summary>
public partial class QuitManager
{
    private void OnApplicationQuit()
    {
        applicationQuit();
    }

    /// <summary>
    /// True once SaveImage's four captures and the six stabilograms are stored, and outside headset
    /// mode the six polar and twelve wavelet images too.
    /// </summary>
    private bool IsAllImagesLoaded()
    {
        if (!si.Sot || !si.Essais || !si.Strat || !si.COG)
            return false;

        for (int i = 1; i <= 6; i++)
        {
            if (DataManager.instance.getStato(i) == null)
                return false;

            if (!SequenceTest.instance.pp.modeCasque && (DataManager.instance.getImagePolaire(i) == null ||
                DataManager.instance.getImageOndelette(i, true) == null || DataManager.instance.getImageOndelette(i, false) == null))
                return false;
        }

        return true;
    }
}
