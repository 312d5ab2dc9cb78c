/*
 * Holds back application exit until the test sequence has finished and its result images are
 * saved, then quits. applicationQuit is the entry point: before the sequence ends it shows
 * popUp_quit. When a gp.lock file sits beside the data folder, it cancels the quit and starts
 * _WaitForAllImages. That coroutine waits for the images or a timeout, saves each texture as a
 * JPEG and puts the file names on the GP_ImageExporter component. It then adds the score and
 * strategy Text fields as result parameters to the first communication module, refreshes output,
 * sets _canQuit and quits. Image files go to the folder from getGoodPath, or to one named in a
 * GPData.path file.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public partial class QuitManager : MonoBehaviour
{
    public GPManager GP_Manager;
    /// <summary>
    /// Holds the running wait coroutine, so repeated quit requests do not start a second one.
    /// </summary>
    private Coroutine C_WaitForAllImages;
    /// <summary>
    /// Set only after output has been refreshed. Once it is true, applicationQuit no longer cancels
    /// the quit.
    /// </summary>
    private bool _canQuit;

    public List<Text> listEssais1;
    public List<Text> listEssais2;
    public List<Text> listEssais3;

    public List<Text> listStrats1;
    public List<Text> listStrats2;
    public List<Text> listStrats3;

    public GameObject popUp_quit;

    public SaveImage si;

    /// <summary>
    /// Set by testTimeOut once tempsSequence seconds have passed since it started.
    /// </summary>
    public bool timeOut;

    private void SendImagesToImagesExporter()
    {
        GP_ImageExporter component = GetComponent<GP_ImageExporter>();
        // Each call creates fresh six-slot arrays. In modeCasque only Stato is filled, so the
        // other three arrays hold six null entries.
        component.Ondel_AP = new string[6];
        component.Ondel_ML = new string[6];
        component.Polar = new string[6];
        component.Stato = new string[6];
        if (!SequenceTest.instance.pp.modeCasque)
        {
            component.Ondel_AP[0] = TextureToString(DataManager.instance.Ondelette1_1, "Ondel_AP[0]");
            component.Ondel_AP[1] = TextureToString(DataManager.instance.Ondelette2_1, "Ondel_AP[1]");
            component.Ondel_AP[2] = TextureToString(DataManager.instance.Ondelette3_1, "Ondel_AP[2]");
            component.Ondel_AP[3] = TextureToString(DataManager.instance.Ondelette4_1, "Ondel_AP[3]");
            component.Ondel_AP[4] = TextureToString(DataManager.instance.Ondelette5_1, "Ondel_AP[4]");
            component.Ondel_AP[5] = TextureToString(DataManager.instance.Ondelette6_1, "Ondel_AP[5]");
            Debug.Log("Ondel_AP converted");
            component.Ondel_ML[0] = TextureToString(DataManager.instance.Ondelette1_2, "Ondel_ML[0]");
            component.Ondel_ML[1] = TextureToString(DataManager.instance.Ondelette2_2, "Ondel_ML[1]");
            component.Ondel_ML[2] = TextureToString(DataManager.instance.Ondelette3_2, "Ondel_ML[2]");
            component.Ondel_ML[3] = TextureToString(DataManager.instance.Ondelette4_2, "Ondel_ML[3]");
            component.Ondel_ML[4] = TextureToString(DataManager.instance.Ondelette5_2, "Ondel_ML[4]");
            component.Ondel_ML[5] = TextureToString(DataManager.instance.Ondelette6_2, "Ondel_ML[5]");
            Debug.Log("Ondel_ML converted");
            component.Polar[0] = TextureToString(DataManager.instance.ImagePolaire1, "Polar[0]");
            component.Polar[1] = TextureToString(DataManager.instance.ImagePolaire2, "Polar[1]");
            component.Polar[2] = TextureToString(DataManager.instance.ImagePolaire3, "Polar[2]");
            component.Polar[3] = TextureToString(DataManager.instance.ImagePolaire4, "Polar[3]");
            component.Polar[4] = TextureToString(DataManager.instance.ImagePolaire5, "Polar[4]");
            component.Polar[5] = TextureToString(DataManager.instance.ImagePolaire6, "Polar[5]");
            Debug.Log("Polar converted");
        }

        component.Stato[0] = TextureToString(DataManager.instance.Stato1, "Stato[0]");
        component.Stato[1] = TextureToString(DataManager.instance.Stato2, "Stato[1]");
        component.Stato[2] = TextureToString(DataManager.instance.Stato3, "Stato[2]");
        component.Stato[3] = TextureToString(DataManager.instance.Stato4, "Stato[3]");
        component.Stato[4] = TextureToString(DataManager.instance.Stato5, "Stato[4]");
        component.Stato[5] = TextureToString(DataManager.instance.Stato6, "Stato[5]");
        Debug.Log("Stato converted");
    }

    public string TextureToString(Texture2D texture, string name = "")
    {
        try
        {
            // Nothing is written unless a texture is given and gp.lock exists one level above
            // Application.dataPath; otherwise the result is an empty string.
            if (texture != null && File.Exists(Application.dataPath + "\\..\\gp.lock"))
            {
                var prefix = File.ReadAllText(Application.dataPath + "\\..\\gp.lock");
                // getGoodPath gives the default folder. A GPData.path file under the gp.lock
                // prefix replaces it when its text names an existing directory.
                var gpDataFolder = getGoodPath();
                if (File.Exists(prefix + "GPData.path"))
                {
                    var text = File.ReadAllText(prefix + "GPData.path");
                    if (Directory.Exists(text)) gpDataFolder = text;
                }

                if (!Directory.Exists(gpDataFolder)) Directory.CreateDirectory(gpDataFolder);
                if (!Directory.Exists(gpDataFolder + "\\Images")) Directory.CreateDirectory(gpDataFolder + "\\Images");
                // The current time is formatted in the current culture, and slashes, spaces,
                // brackets and colons become underscores. A single pass then collapses double
                // underscores. For the name "Stato[0]", the start "CTSIB_Stato[0]_" becomes
                // "CTSIB_Stato_0__" and then "CTSIB_Stato_0_". A run of three underscores would
                // still leave two.
                var fileName = ("CTSIB_" + name + "_" + DateTime.Now + ".jpg").Replace("\\", "_")
                    .Replace("/", "_").Replace(" ", "_").Replace("[", "_").Replace("]", "_").Replace(":", "_")
                    .Replace("__", "_");
                File.WriteAllBytes(gpDataFolder + "\\Images\\" + fileName, texture.EncodeToJPG());

                Debug.Log("<b>OnApplicationQuit</b> : Creation of " + fileName);
                return fileName;
            }
        }
        catch (Exception ex)
        {
            // Any exception is logged and turned into an empty file name, so the caller goes on to
            // the next texture.
            Debug.LogException(ex);
            return string.Empty;
        }

        return string.Empty;
    }

    public void quit()
    {
        Application.Quit();
    }

    public void applicationQuit()
    {
        Debug.Log("OnApplicationQuit called");
        // Before SequenceTest reports the run finished, only the popup is shown, and this branch
        // does not call CancelQuit.
        if (!SequenceTest.instance.fini)
        {
            popUp_quit.SetActive(true);
            return;
        }

        // With gp.lock present and the export not yet done, the quit is cancelled. The null check
        // starts the export coroutine at most once.
        if (File.Exists(Application.dataPath + "\\..\\gp.lock") && !_canQuit && SequenceTest.instance.fini)
        {
            if (C_WaitForAllImages == null) C_WaitForAllImages = StartCoroutine(_WaitForAllImages());

            Application.CancelQuit();
        }
        else
        {
            Debug.Log("GP file : " + File.Exists(Application.dataPath + "\\..\\gp.lock") + " !canQuit : " + !_canQuit +
                      " Fini : " + SequenceTest.instance.fini);
            Debug.Log("GP lock searching path = " + Application.dataPath + "\\..\\gp.lock");
            // Without gp.lock, or after the export has set _canQuit, the textures are released and
            // the quit is not cancelled.
            DataManager.instance.DestroyTextures();
            return;
        }
    }

    public IEnumerator testTimeOut()
    {
        // StartCoroutine runs this up to its first yield straight away, so timeOut is already
        // false when _WaitForAllImages starts waiting, even after an earlier timeout.
        timeOut = false;
        var time = DateTime.Now;
        yield return new WaitUntil(() =>
            (DateTime.Now - time).TotalSeconds >= DataManager.instance.tempsSequence);

        timeOut = true;
    }
    private IEnumerator _WaitForAllImages()
    {
        Debug.Log("Waiting for the threads");
        StartCoroutine(testTimeOut());
        SequenceTest.instance.popUp_Sending.SetActive(true);
        // Goes on with whatever images exist once tempsSequence seconds have passed, even if
        // IsAllImagesLoaded never becomes true.
        yield return new WaitUntil(() => (IsAllImagesLoaded() || timeOut));
        Debug.Log("Threads are done");
        SendImagesToImagesExporter();
        // getNbEssai decides which trial lists are added. With a value of 2, lists 1 and 2 are
        // added, and the third is passed as null and skipped.
        AddScoresToHandler(GP_Manager.GetOuputManager(),
            DataManager.instance.getNbEssai() >= 1 ? listEssais1 : null,
            DataManager.instance.getNbEssai() >= 2 ? listEssais2 : null,
            DataManager.instance.getNbEssai() >= 3 ? listEssais3 : null);
        if (!SequenceTest.instance.pp.modeCasque)
            AddStratsToHandler(GP_Manager.GetOuputManager(),
                DataManager.instance.getNbEssai() >= 1 ? listStrats1 : null,
                DataManager.instance.getNbEssai() >= 2 ? listStrats2 : null,
                DataManager.instance.getNbEssai() >= 3 ? listStrats3 : null);


        Debug.Log("Refresh Output !");
        GP_Manager.RefreshOutput();
        Debug.Log("Output refreshed!");


        // _canQuit is set before Application.Quit, so if applicationQuit runs again it lets the
        // quit through instead of cancelling it.
        _canQuit = true;
        DataManager.instance.DestroyTextures();
        print("go application quit");
        Application.Quit();
    }

    public void AddParameterToHandler(CommunicationModule communicationModule, string nameFR, string nameEN,
        Text textComponent)
    {
        var aParameter = new CommunicationParameter(
            new DictionaryStringString(),
            ParameterStatusType.UI_COMPONENT, ParameterUIComponentType.TEXT, "none", null,
            string.Empty, string.Empty,
            new List<Object>
            {
                null,
                textComponent
            },
            null, true, AParameter.Type.RESULTPARAMETER, string.Empty, " %", false, 100, 0);

        // Both display names are set after construction, under the keys "French" and "English".
        aParameter.Name["French"] = nameFR;
        aParameter.Name["English"] = nameEN;
        // The parameter is stored under its own Id.
        communicationModule.Parameters[aParameter.Id] = aParameter;
    }

    public void AddScoresToHandler(CommunicationManagerHandler handler, List<Text> essais1, List<Text> essais2,
        List<Text> essais3)
    {
        // Only the first communication module receives entries, and a null list is skipped.
        var communicationModule = handler.CommunicationModules[0];
        if (essais1 != null)
            for (var j = 0; j < essais1.Count; j++)
                AddParameterToHandler(communicationModule, "Séquence " + (j + 1) + " - Essai 1",
                    "Sequence " + (j + 1) + " - Trial 1", essais1[j]);

        if (essais2 != null)
            for (var k = 0; k < essais2.Count; k++)
                AddParameterToHandler(communicationModule, "Séquence " + (k + 1) + " - Essai 2",
                    "Sequence " + (k + 1) + " - Trial 2", essais2[k]);

        if (essais3 != null)
            for (var l = 0; l < essais3.Count; l++)
                AddParameterToHandler(communicationModule, "Séquence " + (l + 1) + " - Essai 3",
                    "Sequence " + (l + 1) + " - Trial 3", essais3[l]);
    }

    /// <summary>
    /// The names carry the "Strat" prefix that tells them from the score names in
    /// AddScoresToHandler.
    /// </summary>
    public void AddStratsToHandler(CommunicationManagerHandler handler, List<Text> listStrats1, List<Text> listStrats2,
        List<Text> listStrats3)
    {
        // Works like AddScoresToHandler: one parameter per Text, in the first module only.
        var communicationModule = handler.CommunicationModules[0];
        if (listStrats1 != null)
            for (var j = 0; j < listStrats1.Count; j++)
                AddParameterToHandler(communicationModule, "Strat Séquence " + (j + 1) + " - Essai 1",
                    "Strat Sequence " + (j + 1) + " - Trial 1", listStrats1[j]);

        if (listStrats2 != null)
            for (var k = 0; k < listStrats2.Count; k++)
                AddParameterToHandler(communicationModule, "Strat Séquence " + (k + 1) + " - Essai 2",
                    "Strat Sequence " + (k + 1) + " - Trial 2", listStrats2[k]);

        if (listStrats3 != null)
            for (var l = 0; l < listStrats3.Count; l++)
                AddParameterToHandler(communicationModule, "Strat Séquence " + (l + 1) + " - Essai 3",
                    "Strat Sequence " + (l + 1) + " - Trial 3", listStrats3[l]);
    }

    public string getGoodPath()
    {
        var path = Application.dataPath + "/../gp.lock";
        // gp.lock must exist, or StreamReader throws; TextureToString checks for it before
        // calling. Only its first line is read as the prefix.
        var streamReader = new StreamReader(path);
        var prefix = streamReader.ReadLine();
        streamReader.Close();
        // Three cases fall back to a fixed GPData folder under the current user's AppData
        // LocalLow: an empty prefix, a missing GPData.path file, or an empty first line in that
        // file.
        if (prefix == null || prefix == string.Empty) return "C:/Users/" + Environment.UserName + "/AppData/LocalLow/Solvira/GPData";
        var gpDataPathFile = prefix + "GPData.path";
        if (!File.Exists(gpDataPathFile)) return "C:/Users/" + Environment.UserName + "/AppData/LocalLow/Solvira/GPData";
        var streamReader2 = new StreamReader(gpDataPathFile);
        var text = streamReader2.ReadLine();
        streamReader2.Close();
        if (text == null || text == string.Empty) return "C:/Users/" + Environment.UserName + "/AppData/LocalLow/Solvira/GPData";
        return text;
    }
}
