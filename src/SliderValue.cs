using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class SliderValue : MonoBehaviour
{
    public Slider slider;
    public Text text;

    // Update is called once per frame
    void Update()
    {
        // F0 rounds to a whole number, so 42.6 shows as 43%.
        text.text = slider.value.ToString("F0") + "%";
    }
}
