using UnityEngine;

/// <summary>
/// Gère la communication entre le soft et le Kit en fonction du mode choisi (casque ou plateformes)
/// </summary>
public class GPManager : MonoBehaviour
{
    public CommunicationManagerHandler communicationManager_input_platforms;
    public CommunicationManagerHandler communicationManager_input_headset;
    public CommunicationManagerHandler communicationManager_output_platforms;
    public CommunicationManagerHandler communicationManager_output_headset;

    /// <summary>
    /// Rafraîchis le fichier INPUT (GP vers soft) en fonction du mode choisi
    /// </summary>
    public void RefreshInput()
    {
        // Each refresh is routed to the handler of the active mode (headset or platforms). All
        // four references must be set in the inspector.
        if (BuildSelector.instance.modeCasque)
        {
            communicationManager_input_headset.RefreshInputFile();
        }
        else
        {
            communicationManager_input_platforms.RefreshInputFile();
        }
    }

    /// <summary>
    /// Rafraîchis le fichier OUTPUT (soft vers GP) en fonction du mode choisi
    /// </summary>
    public void RefreshOutput()
    {
        if (BuildSelector.instance.modeCasque)
        {
            communicationManager_output_headset.RefreshOutputFile();
        }
        else
        {
            communicationManager_output_platforms.RefreshOutputFile();
        }
    }

    /// <summary>
    /// Permet au ExitScript de récupérer le bon OUTPUT en fonction du mode choisi
    /// </summary>
    /// <returns></returns>
    public CommunicationManagerHandler GetOuputManager()
    {
        // This uses the same mode test as RefreshOutput, so the caller gets the handler that
        // RefreshOutput would use.
        return BuildSelector.instance.modeCasque ? communicationManager_output_headset : communicationManager_output_platforms;
    }
}
