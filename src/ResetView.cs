using System.Collections;
using UnityEngine;
using LorreNix.KFORCEPackage;

/// <summary>
/// On the camera rig: recentres the headset view over the centre of pressure on the plates.
/// The plates are centred on the world origin, their width along x and their depth along z.
/// </summary>
public class ResetView : MonoBehaviour
{
    /// <summary>
    /// The headset camera, a child of this rig
    /// </summary>
    public Camera cam;

    /// <summary>
    /// Moves the rig horizontally so that the camera stands over the centre of pressure
    /// </summary>
    /// <param name="x">Anchor of the centre of pressure along the plates' width (0..1, 0.5 = middle)</param>
    /// <param name="y">Anchor of the centre of pressure along the plates' depth (0..1, 0.5 = middle)</param>
    public IEnumerator SpecialRecenter(float x, float y)
    {
        Recenter(x, y);
        yield break;
    }

    /// <summary>
    /// Full recentre at the start of a trial or of a rerun sequence: once the frame's headset pose is
    /// known, the rig is turned so that the view faces straight ahead along the plates, then moved
    /// over the centre of pressure as SpecialRecenter does
    /// </summary>
    public IEnumerator FirstSpecialRecenter(float x, float y)
    {
        yield return new WaitForEndOfFrame();
        // The camera's heading in the rig is cancelled by the opposite heading of the rig.
        transform.rotation = Quaternion.Euler(0f, -cam.transform.localEulerAngles.y, 0f);
        Recenter(x, y);
    }

    private void Recenter(float x, float y)
    {
        // Plate sizes are in cm, the world in metres.
        float width = (KFORCE_Manager.Settings.PlatformSizeHorizontal * 2 + KFORCE_Manager.Settings.PlatformSpace) / 100f;
        float depth = KFORCE_Manager.Settings.PlatformSizeVertical / 100f;
        Vector3 offset = new Vector3((x - 0.5f) * width, 0f, (y - 0.5f) * depth) - cam.transform.position;
        // Only the horizontal position changes; the height stays the headset's.
        transform.position += new Vector3(offset.x, 0f, offset.z);
    }
}
