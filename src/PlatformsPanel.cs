/*
 * Drives a UI panel that shows a center-of-mass cursor over a pair of force platforms, records the
 * cursor's path for the current trial and displays weight and pressure distribution. Each frame
 * Update resizes the panel to the platforms' proportions and moves the cursor from the smoothed
 * platform axis. While a test sequence runs with acquisition on, Update appends clamped points to
 * the lists and pushes copies of them to DataManager under index and essai. In headset mode the
 * recorded point comes from the camera transform instead of the cursor. Recording needs index
 * between 1 and 6, which ChangePP or ClearData set, and a small second component stretches a
 * scroll view's anchors to fill its parent.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using System.IO;
using LorreNix.KFORCEPackage;
using System.IO.Ports;

/// <summary>
/// Permit to manage the center of mass gradiator
/// </summary>
public class PlatformsPanel : MonoBehaviour
{
    /// <summary>
    /// Selects which stored slot, line renderers and cursor this panel uses; every recording path
    /// runs only for values 1 to 6, and 0 (set by Start and ClearReset) disables recording.
    /// </summary>
    public int index = 0;
    [SerializeField]
    [Tooltip("Enabled and disabled smooth mode on stabilogrammes")]
    public bool smoothStabilogramme = true;
    /// <summary>
    /// Trial number passed alongside index to setRawData; only Start and ChangePP change it.
    /// </summary>
    public int essai = 0;
    /// <summary>
    /// Cursor positions clamped to 0..1 anchor space, filled only outside headset mode and copied
    /// to lr_traceSmooth and DataManager every recording frame.
    /// </summary>
    public List<Vector2> traceSmooth = new List<Vector2>();

    /// <summary>
    /// Points for the current trial from either source: the cursor path in standard mode, the
    /// headset point in headset mode.
    /// </summary>
    public List<Vector2> tableRawData= new List<Vector2>();
    /// <summary>
    /// Headset-derived points only, drawn by lr_casque and stored with setCasqueData.
    /// </summary>
    public List<Vector2> tableCasqueData = new List<Vector2>();
    RectTransform panel_CenterOfMass;

    UILineRenderer lr_traceSmooth;
    public UILineRenderer lr_casque;


    public RectTransform cursorSmooth;

    public SensorGraph X_Axis, Y_Axis,X_AxisSmooth,Y_AxisSmooth;

    public Canvas scalerCanvas;

    public Text Text_Weight_Global, Text_Pressure_Left_Global, Text_Pressure_Right_Global, Text_Weight_Left, Text_Weight_Right,
        Text_Pressure_Front_Global, Text_Pressure_Rear_Global, Text_Pressure_Left_Front, Text_Pressure_Left_Rear,
        Text_Pressure_Right_Front, Text_Pressure_Right_Rear;
    public string Weight_Global, Pressure_Left_Global, Pressure_Right_Global, Weight_Left, Weight_Right,
        Pressure_Front_Global, Pressure_Rear_Global, Pressure_Left_Front, Pressure_Left_Rear,
        Pressure_Right_Front, Pressure_Right_Rear;

    public bool modeCasque;
    /// <summary>
    /// Gate for every recording step in Update; Start clears it and CursorAndTracing or
    /// stopAcquisition toggle it.
    /// </summary>
    public bool statoAcquisitionON = true;
    public Transform cam;
    public float coef_forward;
    public float coef_up;
    /// <summary>
    /// Cursor anchor captured on the first recording frame and added as an origin to headset
    /// points; only Start resets it to zero.
    /// </summary>
    private float centerX = 0;
    private float centerY = 0;
    /// <summary>
    /// Start resets counters, labels and lists before reading the build's headset flag; because
    /// acquisition is left off, nothing is recorded until CursorAndTracing turns it back on.
    /// </summary>
    void Start()
    {
        Debug.Log("Start");
        if (!scalerCanvas)
        {
            scalerCanvas = FindObjectOfType<Canvas>();
        }
        panel_CenterOfMass = GetComponent<RectTransform>();
        index=0;
        essai=0;

        // Until ChangePP or ClearData picks a slot, the cursor of slot 1 is moved, while index
        // stays 0 so nothing is recorded.
        cursorSmooth = DataManager.instance.getCursorSmooth(1);

        Weight_Global = GlobalFunctions.Localize("Poids Total : ", "Total weight : ");
        Pressure_Left_Global = GlobalFunctions.Localize("Gauche : ", "Left : ");
        Pressure_Right_Global = GlobalFunctions.Localize("Droite : ", "Right : ");
        Weight_Left = GlobalFunctions.Localize("Poids à Gauche : ", "Left Weight : ");
        Weight_Right = GlobalFunctions.Localize("Poids à Droite : ", "Right Weight : ");
        Pressure_Front_Global = GlobalFunctions.Localize("Haut : ", "Front : ");
        Pressure_Rear_Global = GlobalFunctions.Localize("Bas : ", "Rear : ");
        Pressure_Left_Front = GlobalFunctions.Localize("Haut à Gauche : ", "Front Left : ");
        Pressure_Left_Rear = GlobalFunctions.Localize("Bas à Gauche : ", "Rear Left : ");
        Pressure_Right_Front = GlobalFunctions.Localize("Haut à Droite : ", "Front Right : ");
        Pressure_Right_Rear = GlobalFunctions.Localize("Bas à Droite : ", "Rear Right : ");
        ClearReset();
        modeCasque = false;
        statoAcquisitionON = false;
        centerX=0f;
        centerY=0f;

        // Allow to check if the center of mass is activate or not 
        modeCasque = BuildSelector.instance.modeCasque;

        // In headset mode the platform management objects are turned off; each is null-checked
        // separately so a missing one is simply skipped.
        if (modeCasque)
        {
            // Allow to desactive the stabilogramme because in mode Casque
            if (SequenceTest.instance.gestionPlateforme != null)
            {
                SequenceTest.instance.gestionPlateforme.SetActive(false);
            }
            if (SequenceTest.instance.gestionPlateforme2 != null)
            {
                SequenceTest.instance.gestionPlateforme2.SetActive(false);
            }
            if (SequenceTest.instance.gestionPlateforme3 != null)
            {
                SequenceTest.instance.gestionPlateforme3.SetActive(false);
            }
        }
    }
    /// <summary>
    /// Clamps each component independently to [a, b]; callers pass -1 and 1 after mapping 0..1
    /// anchors to -1..1, so a point outside the panel is pinned to its nearest edge.
    /// </summary>
    private Vector2 ClampVector2(Vector2 v, float a, float b)
    {
        return new Vector2(Mathf.Clamp(v.x, a, b), Mathf.Clamp(v.y, a, b));
    }

    /// <summary>
    /// Runs in a fixed order each frame: layout, cursor, recording, storing to DataManager, debug
    /// graphs, then the weight texts. The layout reads transform.parent as a RectTransform.
    /// </summary>
    void Update()
    {
        //Adjust the position of the person
     
                    RectTransform CanvasRect = (transform.parent as RectTransform);
                    Rect pixelRect = RectTransformUtility.PixelAdjustRect(CanvasRect, scalerCanvas);
                    // Ratios are platform units per pixel, the width covering two platforms plus
                    // the gap. With horizontal size 40, vertical 60, gap 10 and a 900x400 pixel
                    // rect, ratioX is 90/900 = 0.1 and ratioY is 60/400 = 0.15.
                    float ratioX = (KFORCE_Manager.Settings.PlatformSizeHorizontal * 2 + KFORCE_Manager.Settings.PlatformSpace) / pixelRect.width;
                    float ratioY = KFORCE_Manager.Settings.PlatformSizeVertical / pixelRect.height;
                    // Taking the larger ratio makes the panel fit both ways: in the example the
                    // size becomes (90, 60) / 0.15 = (600, 400), keeping the platforms'
                    // proportions inside 900x400.
                    float ratioMax = Mathf.Max(ratioX, ratioY);
                    panel_CenterOfMass.anchorMin = panel_CenterOfMass.anchorMax = new Vector2(.5f, .5f);
                    panel_CenterOfMass.sizeDelta = (1 / ratioMax) * new Vector2(KFORCE_Manager.Settings.PlatformSizeHorizontal * 2 + KFORCE_Manager.Settings.PlatformSpace, KFORCE_Manager.Settings.PlatformSizeVertical);
                

        // The smoothed axis is mapped into 0..1 anchor space; with equal min and max anchors the
        // cursor is placed purely by its anchor point.
        if (cursorSmooth)
            cursorSmooth.anchorMin = cursorSmooth.anchorMax = GetAnchorPosition(KFORCE_Manager.Inputs.GetAxis());

        //Instantiate the points in the line renderer
        if (  SequenceTest.instance.start && statoAcquisitionON)
        {

               
            if (centerX == 0 && centerY == 0)
            {
                centerX = this.cursorSmooth.anchorMax.x;
                centerY = this.cursorSmooth.anchorMax.y;
            }
     
            if (lr_traceSmooth)
            {
                      
                if (index != 0 && index < 7 && !modeCasque)
                {
                    // Maps the anchor to -1..1, clamps and maps back, so the net effect is
                    // clamping to 0..1: an anchor of (1.2, 0.4) becomes (1, 0.4).
                    traceSmooth.Add((ClampVector2(cursorSmooth.anchorMax*2 - Vector2.one, -1f, 1f) + Vector2.one) / 2);
                }
                // The whole list is copied to the renderer every recording frame, even when no
                // point was added, so the drawing follows any clear or renderer switch.
                lr_traceSmooth.Points =    traceSmooth.ToArray();
            }

         
            if (index != 0 && index < 7 && !modeCasque)
            {
    
                tableRawData.Add((ClampVector2(cursorSmooth.anchorMax * 2 - Vector2.one, -1f, 1f) + Vector2.one) / 2);
            }


            if (lr_casque && modeCasque)
            {
               
                    if (index != 0 && index < 7 && cam)
                    {
                        Vector3 forwardOffset = cam.forward;
                        forwardOffset = forwardOffset * coef_forward;

                        Vector3 upOffset = cam.up;
                        upOffset = upOffset * coef_up;

                        Vector2 headsetPoint;
                        // The camera position is scaled by 3 and shifted back along the camera's
                        // forward and up directions by coef_forward and coef_up.
                        Vector3 CAM_VOLUME = cam.position * 3f - forwardOffset - upOffset;


                        Vector3 centre = new Vector3(0f, 0f, 0f);
                        Vector3 step1 = new Vector3(CAM_VOLUME.x - centre.x, CAM_VOLUME.y - centre.y, CAM_VOLUME.z - centre.z);

                        // Scales the camera-derived vector by 55.27 / 100 * 2.5 = 1.38175; centre
                        // is zero, so step1 equals CAM_VOLUME.
                        Vector3 step2 = centre + 55.27f * step1 / 100 * 2.5f;


                        // The scaled x and z become the panel's x and y, offset by the captured
                        // cursor origin and the offsets' components; step2 (0.1, _, 0.2) with
                        // origin (0.5, 0.5) and zero offsets gives (0.6, 0.7).
                        Vector2 point = new Vector2(step2.x + centerX + forwardOffset.x, step2.z + centerY + upOffset.y);
                        headsetPoint = (ClampVector2(point * 2 - Vector2.one, -1f, 1f) + Vector2.one) / 2;

                        tableCasqueData.Add(headsetPoint);
                        tableRawData.Add(headsetPoint);
                    }

                    // The casque renderer is refreshed whenever this branch runs, but the data
                    // goes to DataManager only for a valid index.
                    lr_casque.Points = tableCasqueData.ToArray();

                    if ((DataManager.instance) && index != 0 && index < 7)
                        DataManager.instance.setCasqueData(this.index, new List<Vector2>(tableCasqueData));
                    
            }
        }
            // Store every path of center of mass
            if ((DataManager.instance) && index != 0 && index < 7 && statoAcquisitionON)
            {

                // This runs every frame while acquisition is on, and overwrites the stored trial
                // with copies of the current lists.
                DataManager.instance.setRawData(this.index, this.essai, new List<Vector2>(tableRawData));
            DataManager.instance.setSmoothData(this.index, new List<Vector2>(traceSmooth));

        }
            // Update debugs data

            if (X_Axis)
            X_Axis.AddPoint((Mathf.Clamp(KFORCE_Manager.Inputs.GetAxisRaw().x * 2 - 1, -1f, 1f) + 1) / 2, -1);
            // Each debug graph receives its axis mapped to -1..1, clamped and mapped back, i.e.
            // clamped to 0..1; the X and Y graphs take the raw axis, the Smooth ones the smoothed
            // axis.
            if (Y_Axis)
                Y_Axis.AddPoint((Mathf.Clamp(KFORCE_Manager.Inputs.GetAxisRaw().y * 2 - 1, -1f, 1f) + 1) / 2, -1);
            if (X_AxisSmooth)
                X_AxisSmooth.AddPoint((Mathf.Clamp(KFORCE_Manager.Inputs.GetAxis().x * 2 - 1, -1f, 1f) + 1) / 2, -1);
            if (Y_AxisSmooth)
                Y_AxisSmooth.AddPoint((Mathf.Clamp(KFORCE_Manager.Inputs.GetAxis().y * 2 - 1, -1f, 1f) + 1) / 2, -1);
       
        

        // Below 2 in GetWeight_TotalRaw the texts show placeholders and the LF/LR/RF/RR values in
        // DataManager are left unchanged, which also keeps the shares of total weight from
        // dividing by a near-zero value.
        if (KFORCE_Manager.instance.GetWeight_TotalRaw() > 2)
        {
            //Update Infos on center of mass
            if (Text_Weight_Global)
            {
                 Text_Weight_Global.text = Weight_Global + (KFORCE_Manager.instance.GetWeight_TotalRaw()).ToString("F1") + "kg";
            }
          
            if (Text_Pressure_Left_Global)
            {
                // Share of total weight on the left platform as a whole percent: 35 of 70 gives
                // 50%.
                Text_Pressure_Left_Global.text = Pressure_Left_Global + (Mathf.RoundToInt((100 * KFORCE_Manager.instance.GetLeftWeight_TotalRaw() / (KFORCE_Manager.instance.GetWeight_TotalRaw())))).ToString("F0") + "%";
            }
            if (Text_Pressure_Right_Global)
            {
                Text_Pressure_Right_Global.text = Pressure_Right_Global + (Mathf.RoundToInt((100 * KFORCE_Manager.instance.GetRightWeight_TotalRaw() / (KFORCE_Manager.instance.GetWeight_TotalRaw())))).ToString("F0") + "%";
            }
            if (Text_Weight_Left)
            {
                // The side weight is rounded to a whole number before F1 formatting, so 35.4 shows
                // as 35.0kg.
                Text_Weight_Left.text = Weight_Left + (Mathf.RoundToInt(KFORCE_Manager.instance.GetLeftWeight_TotalRaw())).ToString("F1") + "kg";
            }
            if (Text_Weight_Right)
            {
                Text_Weight_Right.text = Weight_Right + (Mathf.RoundToInt(KFORCE_Manager.instance.GetRightWeight_TotalRaw())).ToString("F1") + "kg";
            }
            //Pressure
            if (Text_Pressure_Front_Global)
            {
                Text_Pressure_Front_Global.text = Pressure_Front_Global + (Mathf.RoundToInt((100 * KFORCE_Manager.instance.GetWeight_FrontRaw() / (KFORCE_Manager.instance.GetWeight_TotalRaw())))).ToString("F0") + "%";
            }
            if (Text_Pressure_Rear_Global)
            {
                Text_Pressure_Rear_Global.text = Pressure_Rear_Global + (Mathf.RoundToInt((100 * KFORCE_Manager.instance.GetWeight_RearRaw() / (KFORCE_Manager.instance.GetWeight_TotalRaw())))).ToString("F0") + "%";
            }
            if (Text_Pressure_Left_Front)
            {
                // Front share within the left platform: its two front readings over the left
                // total, e.g. (10 + 8) / 36 gives 50%.
                Text_Pressure_Left_Front.text = Pressure_Left_Front + (Mathf.RoundToInt((100 * (KFORCE_Manager.instance.GetLeftWeight_FrontLeftRaw() + KFORCE_Manager.instance.GetLeftWeight_FrontRightRaw()) / (KFORCE_Manager.instance.GetLeftWeight_TotalRaw())))).ToString("F0") + "%";
            }
            if (Text_Pressure_Left_Rear)
            {
                Text_Pressure_Left_Rear.text = Pressure_Left_Rear + (Mathf.RoundToInt((100 * (KFORCE_Manager.instance.GetLeftWeight_RearLeftRaw() + KFORCE_Manager.instance.GetLeftWeight_RearRightRaw()) / (KFORCE_Manager.instance.GetLeftWeight_TotalRaw())))).ToString("F0") + "%";
            }
            if (Text_Pressure_Right_Front)
            {
                Text_Pressure_Right_Front.text = Pressure_Right_Front + Mathf.RoundToInt((100 * (KFORCE_Manager.instance.GetRightWeight_FrontRightRaw() + KFORCE_Manager.instance.GetRightWeight_FrontLeftRaw()) / KFORCE_Manager.instance.GetRightWeight_TotalRaw())).ToString("F0") + "%";
            }
            if (Text_Pressure_Right_Rear)
            {
                Text_Pressure_Right_Rear.text = Pressure_Right_Rear + (Mathf.RoundToInt((100 * (KFORCE_Manager.instance.GetRightWeight_RearRightRaw() + KFORCE_Manager.instance.GetRightWeight_RearLeftRaw()) / (KFORCE_Manager.instance.GetRightWeight_TotalRaw())))).ToString("F0") + "%";
            }

            // Store data for exploitation data
            DataManager.instance.setLF(Mathf.RoundToInt((100 * (KFORCE_Manager.instance.GetLeftWeight_FrontLeftRaw() + KFORCE_Manager.instance.GetLeftWeight_FrontRightRaw()) / (KFORCE_Manager.instance.GetLeftWeight_TotalRaw()))));
            // Same formulas as the four per-side texts, stored whether or not those Text fields
            // are assigned.
            DataManager.instance.setLR(Mathf.RoundToInt((100 * (KFORCE_Manager.instance.GetLeftWeight_RearLeftRaw() + KFORCE_Manager.instance.GetLeftWeight_RearRightRaw()) / (KFORCE_Manager.instance.GetLeftWeight_TotalRaw()))));
            DataManager.instance.setRF(Mathf.RoundToInt((100 * (KFORCE_Manager.instance.GetRightWeight_FrontRightRaw() + KFORCE_Manager.instance.GetRightWeight_FrontLeftRaw()) / (KFORCE_Manager.instance.GetRightWeight_TotalRaw()))));
            DataManager.instance.setRR(Mathf.RoundToInt((100 * (KFORCE_Manager.instance.GetRightWeight_RearRightRaw() + KFORCE_Manager.instance.GetRightWeight_RearLeftRaw()) / (KFORCE_Manager.instance.GetRightWeight_TotalRaw()))));
        }

        else
        {
            // With too little weight every label shows a zero weight or a ---% placeholder.
            if (Text_Weight_Global)
            {
                Text_Weight_Global.text = Weight_Global + "0.0kg";
            }

            if (Text_Pressure_Left_Global)
            {
                Text_Pressure_Left_Global.text = Pressure_Left_Global + "---%";
            }
            if (Text_Pressure_Right_Global)
            {
                Text_Pressure_Right_Global.text = Pressure_Right_Global + "---%";
            }
            if (Text_Weight_Left)
            {
                Text_Weight_Left.text = Weight_Left + "0.0kg";
            }
            if (Text_Weight_Right)
            {
                Text_Weight_Right.text = Weight_Right + "0.0kg";
            }
            //Pressure
            if (Text_Pressure_Front_Global)
            {
                Text_Pressure_Front_Global.text = Pressure_Front_Global + "---%";
            }
            if (Text_Pressure_Rear_Global)
            {
                Text_Pressure_Rear_Global.text = Pressure_Rear_Global + "---%";
            }
            if (Text_Pressure_Left_Front)
            {
                Text_Pressure_Left_Front.text = Pressure_Left_Front + "---%";
            }
            if (Text_Pressure_Left_Rear)
            {
                Text_Pressure_Left_Rear.text = Pressure_Left_Rear + "---%";
            }
            if (Text_Pressure_Right_Front)
            {
                Text_Pressure_Right_Front.text = Pressure_Right_Front + "---%";
            }
            if (Text_Pressure_Right_Rear)
            {
                Text_Pressure_Right_Rear.text = Pressure_Right_Rear + "---%";
            }
        }
    }

    /// <summary>
    /// Adjust the position of the person
    /// </summary>
    /// <param name="position"></param>
    /// <returns></returns>
    public Vector2 GetAnchorPosition(Vector2 position)
    {
        // Maps an axis in -1..1 to anchor space 0..1: (-1, 0.5) becomes (0, 0.75); inputs beyond
        // -1..1 land outside the panel.
        return Vector2.one * 0.5f + position * 0.5f;
    }

    /// <summary>
    /// Check if there is no redondancy in the table of the positions
    /// </summary>
    /// <param name="table"></param>
    /// <param name="data"></param>
    private void CheckTableRedundancy(List<Vector2> table, Vector2 data)
    {
        if (table != null)
        {
            //If there is the data, let's delete it to add it to the end of the table
            for (int i = 0; i < table.Count; i++)
            {
                // Entries equal to data are removed here and data is appended after the loop,
                // moving a repeated value to the end.
                if (data == table[i])
                {
                    table.RemoveAt(i);
                }
            }
            //add the data
            table.Add(data);
        }
    }

    /// <summary>
    /// No more redondancy only if we stop the aquisition
    /// </summary>
    /// <param name="table"></param>
    /// <param name="limite"></param>
    private void NoMoreData(List<Vector2> table, int limite)
    {
        // Drops the oldest points from the front until at most limite remain: 10 points with
        // limite 6 loses the first 4.
        if (table != null)
        {
            //If there is the data, let's delete it
            while (table.Count > limite)
            {
                table.RemoveAt(0);
            }
        }
    }

    //Return the table of data of the center of mass
    public List<Vector2> getTraceSmooth()
    {
        // Returns DataManager's stored copy for the current index rather than the local
        // traceSmooth list; null when no slot is selected or DataManager is absent.
        if (index != 0 && DataManager.instance)
            return DataManager.instance.getSmoothData(this.index);
        else
            return null;
    }

    //Stop the aquisition
    public void stopAcquisition()
    {
        statoAcquisitionON = false;
    }

    // No more visible cursor and tracing
    public void NoCursorAndTracing()
    {
        // Hides the cursor's game object and stops recording; lists and stored data stay as they
        // are.
        cursorSmooth.transform.gameObject.SetActive(false);
        stopAcquisition();
    }


    // Visible cursor and tracing
    public void CursorAndTracing()
    {
        cursorSmooth.transform.gameObject.SetActive(true);
        // Resumes recording without clearing the lists, so new points append to the current trial.
        statoAcquisitionON = true;
    }

    //Function to limit bug
    public void ClearReset()
    {
        //Clear line renderer if this not empty
        this.tableRawData = new List<Vector2>();
        // New list objects replace the old ones rather than clearing them, so any reference to the
        // old lists held elsewhere keeps its contents.
        traceSmooth = new List<Vector2>();
        tableCasqueData = new List<Vector2>();


        if (lr_traceSmooth)
        {
            lr_traceSmooth.Clear();
        }

        if (lr_casque)
            lr_casque.Clear();

        // Index 0 stops every recording path until ChangePP or ClearData selects a slot.
        index = 0;
    }

    // If Smoothing is enabled or not on stabilogrammes
    public void changeSmoothing()
    {
        smoothStabilogramme = !smoothStabilogramme;
    }

    //Change the tracing
    public void ChangePP(int index, int essai)
    {
        this.index = index;
        this.essai = essai;
        // Activates the chosen slot's cursor before this panel takes that slot's renderers and
        // cursor.
        DataManager.instance.activationCursor(index, true);
        
        // Lists are cleared in place before switching renderers, so the new slot is redrawn from
        // empty data on the next recording frame.
        tableRawData.Clear();
        traceSmooth.Clear();
        tableCasqueData.Clear();

        lr_traceSmooth = DataManager.instance.getPlateformsLineRenderer(index);
        lr_casque = DataManager.instance.getCasqueLineRenderer(index);
        cursorSmooth = DataManager.instance.getCursorSmooth(index);
        
    }

    //clear the current data
    public void ClearData(int index)
    {
        // Like ChangePP, but keeps essai and does not activate the cursor.
        this.index = index;
        // File
        tableRawData.Clear();
        traceSmooth.Clear();
        tableCasqueData.Clear();
        // line Renderer
        lr_traceSmooth = DataManager.instance.getPlateformsLineRenderer(index);
        lr_casque = DataManager.instance.getCasqueLineRenderer(index);
        // Only the casque renderer is blanked at once; lr_traceSmooth keeps its old points until
        // Update next assigns them.
        lr_casque.Points = null;
        cursorSmooth = DataManager.instance.getCursorSmooth(index);
        
    }

    // change the view between Mode casque and standard mode
    public void changeModeCasque(bool choix)
    {
        // Only this field changes; currentposition decides by BuildSelector's flag instead.
        modeCasque = choix;
    }

    // get the current position of the center of the body
    public Vector2 currentposition()
    {
        // Repeats Update's headset calculation with the centerX and centerY captured there, so
        // before the first recording frame the origin is (0, 0).
        if (BuildSelector.instance.modeCasque)
        {
            Vector3 forwardOffset = cam.forward;
            forwardOffset = forwardOffset * coef_forward;

            Vector3 upOffset = cam.up;
            upOffset = upOffset * coef_up;

            Vector2 result;



                Vector3 CAM_VOLUME = cam.position * 3f - forwardOffset - upOffset;

                Vector3 centre = new Vector3(0f, 0f, 0f);
                Vector3 step1 = new Vector3(CAM_VOLUME.x - centre.x, CAM_VOLUME.y - centre.y, CAM_VOLUME.z - centre.z);

                Vector3 step2 = centre + 55.27f * step1 / 100 * 2.5f;


                Vector2 point = new Vector2(step2.x + centerX + forwardOffset.x, step2.z + centerY + upOffset.y);
                result = (ClampVector2(point * 2 - Vector2.one, -1f, 1f) + Vector2.one) / 2;            

            return result;

        }
        else
        {
            // In standard mode, the cursor anchor clamped to 0..1.
            return (ClampVector2(cursorSmooth.anchorMax * 2 - Vector2.one, -1f, 1f) + Vector2.one) / 2;
        }
    }
}


/// <summary>
/// Rest the scroollview object so the object is centered
/// </summary>
[ExecuteInEditMode]
public class ResetScrollView : MonoBehaviour {
    /// <summary>
    /// Stretches the anchors to cover the whole parent; with ExecuteInEditMode this also runs in
    /// the editor.
    /// </summary>
    void Start()
    {
        GetComponent<RectTransform>().anchorMin = Vector2.zero;
        GetComponent<RectTransform>().anchorMax = Vector2.one;
    }

  
}
