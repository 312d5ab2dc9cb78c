using UnityEngine;

/// <summary>
/// Holds the build mode of the application: headset or platforms
/// </summary>
public class BuildSelector : MonoBehaviour
{
    public static BuildSelector instance = null;

    /// <summary>
    /// true for the headset build (trace from the headset pose), false for the platforms build
    /// </summary>
    public bool modeCasque;

    void Awake()
    {
        // Only the first instance is kept, as for the other singletons of the scene.
        if (instance == null || instance == this)
        {
            instance = this;
        }
        else
            Destroy(this);
    }
}
