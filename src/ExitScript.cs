using UnityEngine;
using UnityEngine.SceneManagement;
using System.IO;

public class ExitScript : MonoBehaviour
{
    /// <summary>
    /// Refenrence SDK vers le gestionnaire de communication, nécessaire pour fermer le fichier d'output (permet notament à la prochaine session de GP de lancer un poopup sans double lancement du soft)
    /// </summary>
    public CommunicationManagerHandler cmh;
    /// <summary>
    /// Gestionnaire de quitte cachant le bouton sur le casque
    /// </summary>
    public QuitManager QuitManager;

    /// <summary>
    /// Quitte le programme en vérifiant s'il est closable (via le fichier du Kit)
    /// </summary>
    public void ExitSki()
    {
        // Si un lock existe et que la séquence est terminée
        if (File.Exists(Application.dataPath + "/../gp.lock") && SequenceTest.instance.fini)
        {
                cmh.RefreshOutputFile();
                Application.Quit();
                Debug.Log("Application closed");
        }
        else
        {
            Application.Quit();
        }
    }
}
