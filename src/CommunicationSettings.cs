/*
 * Holds the selected module name, which may be followed by ';' and a suffix, the selected patient,
 * and a SettingsManager whose parameter dictionary the handler fills before writing Input.json or
 * Output.json. The constructors replace null strings with empty ones and a null Settings with a
 * new SettingsManager, and the copy paths pass Settings through SettingsManager.Clone.
 */
using UnityEngine;
using Newtonsoft.Json;

public class CommunicationSettings
{
    // Le nom du module de communication sélectionné
    public string SelectedModule;
    // Le nom du patient de communication sélectionné
    public string SelectedPatient;
    // Les paramètres de la session
    public SettingsManager Settings;

    // Clone the current instance
    public CommunicationSettings Clone()
    {
        return new CommunicationSettings(this);
    }

    public CommunicationSettings()
    {
        SelectedModule = string.Empty;
        SelectedPatient = string.Empty;
        Settings = new SettingsManager();
    }
    /// <summary>
    /// selectedPatient defaults to an empty string, and null for any argument gives the same empty
    /// defaults as the parameterless constructor.
    /// </summary>
    public CommunicationSettings(string selectedModule, string selectedPatient = "", SettingsManager settings = null)
    {
        SelectedModule = (selectedModule != null ? selectedModule.Clone() as string : string.Empty);
        SelectedPatient = (selectedPatient != null ? selectedPatient.Clone() as string : string.Empty);
        Settings = settings != null ? settings.Clone() : new SettingsManager();
    }
    public CommunicationSettings(CommunicationSettings other)
    {
        SelectedModule = (other.SelectedModule != null ? other.SelectedModule.Clone() as string : string.Empty);
        SelectedPatient = (other.SelectedPatient != null ? other.SelectedPatient.Clone() as string : string.Empty);
        Settings = other.Settings != null ? other.Settings.Clone() : new SettingsManager();
    }
}
