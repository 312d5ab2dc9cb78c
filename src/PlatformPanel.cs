using UnityEngine;
using UnityEngine.UI;
using LorreNix.KFORCEPackage;
using System.Collections.Generic;

public class PlatformPanel : MonoBehaviour {

    public SensorGraph sensor_FL;
    public SensorGraph sensor_FR;
    public SensorGraph sensor_RL;
    public SensorGraph sensor_RR;

    public RectTransform cursor;

    public Text status;
    public Text weightFront;
    public Text weightRear;
    public Text weightTotal;

    List<float> totalsWeights = new List<float>();

    // Use this for initialization
    void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {

        Debug.LogError("Error : Missing function", this.gameObject);
    }

    /// <summary>
    /// Return a real anchor position, ranging from 0 to 1.
    /// Where (0, 0) corresponds to the bottom left of the panel and (1, 1) corresponds to the top right.
    /// </summary>
    /// <param name="position">position contained in KFORCE_Manager.Inputs.GetAxisRaw()</param>
    Vector2 GetAnchorPosition(Vector2 position)
    {
        // Maps axis values from -1..1 to anchors 0..1; e.g. (-1, 0.5) gives (0, 0.75). Inputs
        // beyond ±1 land outside the panel.
        return Vector2.one * 0.5f + position * 0.5f;
    }
}
