using System;

/// <summary>
/// Slider state as exported to JSON: its range, its value and whether it moves by whole numbers.
/// </summary>
[Serializable]
public class SliderInfo
{
    public float BeginValue;
    public float EndValue;
    public float DefaultValue;
    public bool MovePlain;

    // A new Unity slider's state
    public SliderInfo()
    {
        BeginValue = 0f;
        EndValue = 1f;
        DefaultValue = 0f;
        MovePlain = false;
    }

    public SliderInfo(float beginValue, float endValue, float defaultValue, bool movePlain)
    {
        BeginValue = beginValue;
        EndValue = endValue;
        DefaultValue = defaultValue;
        MovePlain = movePlain;
    }
}
