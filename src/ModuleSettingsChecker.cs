using UnityEngine;

/// <summary>
/// The controls that choose the module's variant: the toggles under panels[0] and dropdowns[0].
/// CommunicationManagerHandler appends the chosen one to the selected module's name.
/// </summary>
public class ModuleSettingsChecker : MonoBehaviour
{
    // Unity gives inspector arrays an empty array, never null
    public GameObject[] panels = new GameObject[0];
    public GameObject[] dropdowns = new GameObject[0];
}
