using UnityEngine;

/// <summary>
/// Shows on the centre of gravity panel where the centre of pressure stood at the start of each trial
/// </summary>
public class COGalignment : MonoBehaviour
{
    public static COGalignment instance = null;

    /// <summary>
    /// Centre of pressure (0..1 anchors) at the start of each trial, sequence by sequence:
    /// sequence s, trial e is at (s-1)*nbEssai + (e-1). Filled by SequenceTest.
    /// </summary>
    public Vector2[] startPostion;

    /// <summary>
    /// Markers on the centre of gravity panel, one per trial slot
    /// </summary>
    public RectTransform[] markers;

    void Awake()
    {
        if (instance == null || instance == this)
        {
            instance = this;
        }
        else
            Destroy(this);
    }

    /// <summary>
    /// Places one marker per trial run at its start position and hides the other markers
    /// </summary>
    public void displayCOGAlignment()
    {
        for (int i = 0; i < markers.Length; i++)
        {
            if (i < startPostion.Length)
            {
                markers[i].anchorMin = markers[i].anchorMax = startPostion[i];
                markers[i].gameObject.SetActive(true);
            }
            else
            {
                markers[i].gameObject.SetActive(false);
            }
        }
    }
}
