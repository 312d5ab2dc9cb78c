using System.IO;
using UnityEngine;
using UI = UnityEngine.UI.Extensions;
using System.Collections;

/// <summary>
/// This script provides all methods to create and save all the graphs
/// </summary>
public class SaveImage : MonoBehaviour
{
    /// <summary>
    /// This is the stock value (empty UILineRenderer) used to reset the value each time we need to switch sequences
    /// </summary>
    public UI.UILineRenderer origin;
    /// <summary>
    /// Line renderer for the stabilogram
    /// </summary>
    public UI.UILineRenderer lr;
    /// <summary>
    /// Camera to cature the stabilogram
    /// </summary>
    public Camera cam_Stato;
    /// <summary>
    /// Camera to cature the stabilogram speed
    /// </summary>
    public Camera cam_Sot;
    /// <summary>
    /// Camera to cature the distance interval
    /// </summary>
    public Camera cam_Essais;
    /// <summary>
    /// Camera to cature the average speed
    /// </summary>
    public Camera cam_Strat;
    /// <summary>
    /// Camera to cature the center of gravity
    /// </summary>
    public Camera cam_COG;
    /// <summary>
    /// These are set to true by the calc coroutines once each texture is held in memory.
    /// </summary>
    public bool Sot;
    public bool Essais;
    public bool Strat;
    public bool COG;
    public GP_ImageExporter GP1;
    public GP_ImageExporter GP2;
    public QuitManager QM;

    void Start()
    {
        Sot = false;
        Essais = false;
        Strat = false;
    }

    #region Save
    /// <summary>
    /// This method is called when pressed the save all button
    /// It Saves the stabilograms for every sequences, and the 4 other colored maps, and the polar graphs
    /// This is used for data analysis
    /// </summary>
    public void saveAll()
    {
        // The start folder is two levels above the data folder. An empty array means the panel was
        // cancelled.
        string[] paths = SFB.StandaloneFileBrowser.OpenFolderPanel("Choisir Dossier", Application.dataPath + "/../..", false);
        if (paths.Length != 0)
        {
            // Polar images are only written to files outside headset mode.
            if (!SequenceTest.instance.pp.modeCasque)
            {
                // This coroutine runs over later frames, while the chart captures below run right
                // away.
                StartCoroutine(DataManager.instance.SaveAllTextureToFile(paths[0]));
            }
            // All five captures write into the same chosen folder.
            screenAllStato(paths[0]);
            screenSot(paths[0], true);
            screenEssais(paths[0], true);
            screenStrat(paths[0], true);
            screenCOG(paths[0], true);
        }
    }

    /// <summary>
    ///  This is the only method that is called when pressing to save the stabilogram
    ///  It saves the base stato 6 times for every sequence of capture in an image file
    /// It could use the save one method but the save one method implies that a window will be opened everytime
    /// </summary>
    /// <param name="path">The path to the folder where we want to save the graphs</param>
    public void screenAllStato(string path)
    {
        // Six sequences, whose line renderers are numbered 1 to 6. They are saved as Stato_1 to
        // Stato_6.
        for (int i = 0; i < 6; i++)
        {
            if (SequenceTest.instance.modeCasque)
            {
                // Picks the headset or platform source for this sequence. The source's points are
                // copied into lr before capture.
                origin = DataManager.instance.getCasqueLineRenderer(i + 1);
            }
            else
            {
                origin = DataManager.instance.getPlateformsLineRenderer(i + 1);
            }
            screenStato(path, i, true);
        }
    }

    /// <summary>
    /// This method saves one stabilogram graph to a picture
    /// </summary>
    /// <param name="path">The path to the folder where we want to save the graphs</param>
    /// <param name="id">The index of sequence</param>
    /// <param name="export">Flag to save to a file, or to save in the DataManager instance as a texture in memory(for use in canvas)</param>
    public void screenStato(string path, int id, bool export)
    {

        // lr is what cam_Stato sees, so its points must be replaced before rendering.
        lr.Points = origin.Points;

        // The render target and the texture are both 1024 × 1024, so ReadPixels covers the whole
        // target.
        RenderTexture RT = new RenderTexture(1024, 1024, 24);


        cam_Stato.targetTexture = RT;
        Texture2D image = new Texture2D(1024, 1024, TextureFormat.RGB24, false);
        cam_Stato.Render();


        // ReadPixels reads from RenderTexture.active, so it must be set after rendering and before
        // reading.
        RenderTexture.active = RT;

        image.ReadPixels(new Rect(0, 0, 1024, 1024), 0, 0);
        // Detach and reset so later rendering goes back to the screen; then free the temporary
        // target.
        cam_Stato.targetTexture = null;
        RenderTexture.active = null;
        Destroy(RT);

        if (export)
        {
            byte[] bytes = image.EncodeToPNG();
            // The file number is id + 1, matching the 1-based sequence number.
            System.IO.File.WriteAllBytes(path + "/Stato_" + (id + 1) + ".png", bytes);
            Destroy(image);
        }
        else
            DataManager.instance.setStato((id + 1), image);
    }


    /// <summary>
    /// This method saves one sot intensity graph to a picture
    /// </summary>
    /// <param name="path">The path to the folder where we want to save the graphs</param>
    /// <param name="export">Flag to save to a file, or to save in the DataManager instance as a texture in memory(for use in canvas)</param>
    public void screenSot(string path,bool export)
    {
        RenderTexture RT = new RenderTexture(1024, 1024, 24);


        cam_Sot.targetTexture = RT;
        Texture2D image = new Texture2D(1024, 1024, TextureFormat.RGB24, false);
        cam_Sot.Render();


        RenderTexture.active = RT;

        image.ReadPixels(new Rect(0, 0, 1024, 1024), 0, 0);
        cam_Sot.targetTexture = null;
        RenderTexture.active = null;
        Destroy(RT);

        if (export)
        {
            // On export the capture is also stored, and the stored texture is what gets encoded.
            DataManager.instance.setSOT(image);
            byte[] bytes = DataManager.instance.SOT.EncodeToPNG();
            System.IO.File.WriteAllBytes(path + "/SOT.png", bytes);
        }
        else
        {
            DataManager.instance.setSOT(image);
            // Both exporters get the same string form of the stored texture.
            GP1.Sot = QM.TextureToString(DataManager.instance.SOT, "Sot");
            GP2.Sot = QM.TextureToString(DataManager.instance.SOT, "Sot");
            Debug.Log("SOT converted");
        }
    }

    /// <summary>
    /// This method saves one distance interval graph to a picture
    /// </summary>
    /// <param name="path">The path to the folder where we want to save the graphs</param>
    /// <param name="export">Flag to save to a file, or to save in the DataManager instance as a texture in memory(for use in canvas)</param>
    public void screenEssais(string path, bool export)
    {

        lr.Points = origin.Points;

        RenderTexture RT = new RenderTexture(1024, 1024, 24);


        cam_Essais.targetTexture = RT;
        Texture2D image = new Texture2D(1024, 1024, TextureFormat.RGB24, false);
        cam_Essais.Render();


        RenderTexture.active = RT;

        image.ReadPixels(new Rect(0, 0, 1024, 1024), 0, 0);
        cam_Essais.targetTexture = null;
        RenderTexture.active = null;
        Destroy(RT);

        if (export)
        {
            // On export the capture is also stored, and the stored texture is what gets encoded.
            DataManager.instance.setEssais(image);
            byte[] bytes = DataManager.instance.Essais.EncodeToPNG();
            System.IO.File.WriteAllBytes(path + "/Essais.png", bytes);
        }
        else
        {
            DataManager.instance.setEssais(image);
            // Both exporters get the same string form of the stored texture.
            GP1.Essais = QM.TextureToString(DataManager.instance.Essais, "Essais");
            GP2.Essais = QM.TextureToString(DataManager.instance.Essais, "Essais");
            Debug.Log("Essais converted");
        }
    }
    /// <summary>
    /// This method saves one average speed graph to a picture
    /// </summary>
    /// <param name="path">The path to the folder where we want to save the graphs</param>
    /// <param name="export">Flag to save to a file, or to save in the DataManager instance as a texture in memory(for use in canvas)</param>

    public void screenStrat(string path, bool export)
    {

        lr.Points = origin.Points;

        RenderTexture RT = new RenderTexture(1024, 1024, 24);


        cam_Strat.targetTexture = RT;
        Texture2D image = new Texture2D(1024, 1024, TextureFormat.RGB24, false);
        cam_Strat.Render();


        RenderTexture.active = RT;

        image.ReadPixels(new Rect(0, 0, 1024, 1024), 0, 0);
        cam_Strat.targetTexture = null;
        RenderTexture.active = null;
        Destroy(RT);

        if (export)
        {
            // On export this image is only written to file; DataManager.Strat is not updated.
            byte[] bytes = image.EncodeToPNG();
            System.IO.File.WriteAllBytes(path + "/Strat.png", bytes);
            Destroy(image);
        }
        else
        {
            // Stored first, because the string conversion reads DataManager.Strat.
            DataManager.instance.setStrat(image);
            GP1.Strat = QM.TextureToString(DataManager.instance.Strat, "Strat");
            GP2.Strat = QM.TextureToString(DataManager.instance.Strat, "Strat");
            Debug.Log("Strat converted");
        }
    }
    /// <summary>
    /// This method saves one Center of Gravity Graph to a picture
    /// </summary>
    /// <param name="path">The path to the folder where we want to save the graphs</param>
    /// <param name="export">Flag to save to a file, or to save in the DataManager instance as a texture in memory(for use in canvas)</param>

    public void screenCOG(string path, bool export)
    {

        lr.Points = origin.Points;

        RenderTexture RT = new RenderTexture(1024, 1024, 24);


        cam_COG.targetTexture = RT;
        Texture2D image = new Texture2D(1024, 1024, TextureFormat.RGB24, false);
        cam_COG.Render();


        RenderTexture.active = RT;

        image.ReadPixels(new Rect(0, 0, 1024, 1024), 0, 0);
        cam_COG.targetTexture = null;
        RenderTexture.active = null;
        Destroy(RT);

        if (export)
        {
            // On export this image is only written to file; DataManager.COG is not updated.
            byte[] bytes = image.EncodeToPNG();
            System.IO.File.WriteAllBytes(path + "/COG.png", bytes);
            Destroy(image);
        }
        else
        {
            // Stored first, because the string conversion reads DataManager.COG.
            DataManager.instance.setCOG(image);
            GP1.COG = QM.TextureToString(DataManager.instance.COG, "COG");
            GP2.COG = QM.TextureToString(DataManager.instance.COG, "COG");
            Debug.Log("COG converted");
        }
    }

    #endregion

    #region Calculation
    /// <summary>
    /// This create all the stabilograms for every sequence in memory
    /// </summary>
    public void calcAllStato()
    {
        // Captures with the current origin into slot 1; the loop's first pass then replaces that
        // slot.
        screenStato(null, 0, false);
        for (int i = 0; i < 6; i++)
        {
            if (SequenceTest.instance.modeCasque)
            {
                origin = DataManager.instance.getCasqueLineRenderer(i+1);
            }
            else
            {
                origin = DataManager.instance.getPlateformsLineRenderer(i+1);
            }
            screenStato(null, i, false);
        }
    }
    /// <summary>
    /// This coroutine calls create the sot texture in memory and sets the flag to true, it waits before calling in case the canvas needs to be hidden
    /// </summary>
    /// <returns></returns>
    public IEnumerator calcSot()
    {
        // Waits until the frame has finished rendering before capturing.
        yield return new WaitForEndOfFrame();
        screenSot(null, false);
        // The second capture replaces the first in DataManager and in both exporters.
        screenSot(null, false);
        // Set only after the stored texture and the exporter strings are filled.
        Sot = true;
    }

    /// <summary>
    /// This coroutine calls create the Essais texture in memory and sets the flag to true, it waits before calling in case the canvas needs to be hidden
    /// </summary>
    /// <returns></returns>
    public IEnumerator calcEssais()
    {
        yield return new WaitForEndOfFrame();
        screenEssais(null, false);
        // The second capture replaces the first in DataManager and in both exporters.
        screenEssais(null, false);
        Essais = true;
    }

    /// <summary>
    /// This coroutine calls create the Strat texture in memory and sets the flag to true, it waits before calling in case the canvas needs to be hidden
    /// </summary>
    /// <returns></returns>
    public IEnumerator calcStrat()
    {
        yield return new WaitForEndOfFrame();
        screenStrat(null, false);
        // The second capture replaces the first in DataManager and in both exporters.
        screenStrat(null, false);
        Strat = true;
    }

    /// <summary>
    /// This coroutine calls create the COG texture in memory and sets the flag to true, it waits before calling in case the canvas needs to be hidden
    /// </summary>
    /// <returns></returns>
    public IEnumerator calcCOG()
    {
        yield return new WaitForEndOfFrame();
        screenCOG(null, false);
        // The second capture replaces the first in DataManager and in both exporters.
        screenCOG(null, false);
        COG = true;
    }

    #endregion
}
