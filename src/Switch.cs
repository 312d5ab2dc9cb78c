using UnityEngine;

/// <summary>
/// On/off switch control; isOn is its state.
/// </summary>
public class Switch : MonoBehaviour
{
    public bool isOn;
}
