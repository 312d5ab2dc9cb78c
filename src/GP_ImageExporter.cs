using UnityEngine;

/// <summary>
/// File names of the images exported for GP (see QuitManager.TextureToString), one slot per
/// sequence for the per-sequence charts.
/// </summary>
public class GP_ImageExporter : MonoBehaviour
{
    public string[] Ondel_AP;
    public string[] Ondel_ML;
    public string[] Polar;
    public string[] Stato;

    public string Sot;
    public string Essais;
    public string Strat;
    public string COG;
}
