using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A slider whose range and value can also be read and set in percent of a reference value.
/// For example, with referenceValue 80, a slider value of 40 is 50 %.
/// </summary>
public class SliderBlock : MonoBehaviour
{
    public Slider slider;
    // The value that stands for 100 %
    public float referenceValue = 100f;

    public float GetMinValue() { return slider.minValue; }
    public float GetMaxValue() { return slider.maxValue; }
    public float GetValue() { return slider.value; }

    // The range is set before the value, so the value is clamped to the new range
    public void SetMinValue(float value) { slider.minValue = value; }
    public void SetMaxValue(float value) { slider.maxValue = value; }
    public void SetValue(float value) { slider.value = value; }

    public float GetMinPercentageValue() { return ToPercentage(slider.minValue); }
    public float GetMaxPercentageValue() { return ToPercentage(slider.maxValue); }
    public float GetPercentage() { return ToPercentage(slider.value); }

    public void SetMinPercentageValue(float percentage) { slider.minValue = FromPercentage(percentage); }
    public void SetMaxPercentageValue(float percentage) { slider.maxValue = FromPercentage(percentage); }
    public void SetPercentage(float percentage) { slider.value = FromPercentage(percentage); }

    private float ToPercentage(float value) { return value * 100f / referenceValue; }
    private float FromPercentage(float percentage) { return percentage * referenceValue / 100f; }
}
