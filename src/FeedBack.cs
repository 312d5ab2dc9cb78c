/*
 * Each frame, draws balance feedback for the force platform: sizes this panel to the platforms'
 * shape inside its parent, places a cursor from the raw axis input, keeps a line-rendered trail of
 * recent cursor positions, shows a popup whenever the manager is not Reading, and feeds the raw
 * axes into four sensor graphs. Start caches the panel's RectTransform, which Update needs.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using LorreNix.KFORCEPackage;

public class FeedBack : MonoBehaviour {

    RectTransform panel_CenterOfMass;
    public RectTransform cursor;
    public Canvas scalerCanvas;

    public GameObject popUp_KFORCEConnection;
    public Text Text_Connection;

    public UnityEngine.UI.Extensions.UILineRenderer lr_trace;
    public SensorGraph sensorFront;
    public SensorGraph sensorRight;
    public SensorGraph sensorFrontSmooth;
    public SensorGraph sensorRightSmooth;
    public Text lissageText;

    List<Vector2> trace = new List<Vector2>();

    // Use this for initialization
    void Start()
    {
        panel_CenterOfMass = GetComponent<RectTransform>();
    }

    // Update is called once per frame
    void Update()
    {

        #region Center of pressure

            Rect canvasSizeInPixel = RectTransformUtility.PixelAdjustRect(transform.parent.GetComponent<RectTransform>(), scalerCanvas);
            float unitsPerPixelX = (2 * KFORCE_Manager.Settings.PlatformSizeHorizontal + KFORCE_Manager.Settings.PlatformSpace) / canvasSizeInPixel.width;
            float unitsPerPixelY = KFORCE_Manager.Settings.PlatformSizeVertical / canvasSizeInPixel.height;
            // The larger ratio fits the panel in both directions: a platform area of 100x50 units
            // on a 200x200 px canvas gives 0.5 and 0.25, so 0.5 is used and the panel becomes
            // 200x100 px.
            float unitsPerPixelMax = Mathf.Max(unitsPerPixelX, unitsPerPixelY);
            
            panel_CenterOfMass.anchorMin = panel_CenterOfMass.anchorMax = new Vector2(0.5f, 0.5f);
            panel_CenterOfMass.sizeDelta = 1f / unitsPerPixelMax * new Vector2(2 * KFORCE_Manager.Settings.PlatformSizeHorizontal + KFORCE_Manager.Settings.PlatformSpace, KFORCE_Manager.Settings.PlatformSizeVertical);

            cursor.anchorMin = cursor.anchorMax = GetAnchorPosition(KFORCE_Manager.Inputs.GetAxisRaw());
            
            // The trail holds anchor coordinates, not pixels; the loop drops the oldest points so
            // at most 100 remain.
            trace.Add(cursor.anchorMax);
            while (trace.Count > 100)
                trace.RemoveAt(0);
            lr_trace.Points = trace.ToArray();

            popUp_KFORCEConnection.SetActive(KFORCE_Manager.instance.state != KFORCE_Manager.State.Reading);
            Text_Connection.text = KFORCE_Manager.instance.state.ToString();
        #endregion

        #region Sensors

            // Front graphs take the y axis and right graphs take the x axis.
            sensorFront.AddPoint(KFORCE_Manager.Inputs.GetAxisRaw().y, -1);
            sensorRight.AddPoint(KFORCE_Manager.Inputs.GetAxisRaw().x, -1);
            sensorFrontSmooth.AddPoint(KFORCE_Manager.Inputs.GetAxisRaw().y, -1);
            sensorRightSmooth.AddPoint(KFORCE_Manager.Inputs.GetAxisRaw().x, -1);

            // Mode Souple désactivé
            lissageText.text = "N/A";
        #endregion
    }

    /// <summary>
    /// Return a real anchor position, ranging from 0 to 1.
    /// Where (0, 0) corresponds to the bottom left of the panel and (1, 1) corresponds to the top right.
    /// </summary>
    /// <param name="position">position contained in KFORCE_Manager.Inputs.GetAxisRaw()</param>
    Vector2 GetAnchorPosition(Vector2 position)
    {
        // Maps each axis from -1..1 to 0..1, so (-1, 0.5) becomes (0, 0.75).
        return Vector2.one * 0.5f + position * 0.5f;
    }
}
