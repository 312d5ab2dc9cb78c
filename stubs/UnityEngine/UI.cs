// Stand-in for Unity's UI package (UnityEngine.UI) and events (UnityEngine.Events): the controls keep
// their values with Unity's rules (a Slider clamps and rounds whole numbers; setting a value raises
// onValueChanged only when it changes). Nothing is drawn; the console shows and drives them.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) { listeners.Add(call); }
        public void RemoveListener(UnityAction call) { listeners.Remove(call); }
        public void Invoke() { foreach (UnityAction call in listeners.ToArray()) call(); }
    }

    public class UnityEvent<T0>
    {
        readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) { listeners.Add(call); }
        public void RemoveListener(UnityAction<T0> call) { listeners.Remove(call); }
        public void Invoke(T0 arg0) { foreach (UnityAction<T0> call in listeners.ToArray()) call(arg0); }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager { }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    public class Graphic : MonoBehaviour
    {
        public Color color = Color.white;
    }

    public class Text : Graphic
    {
        public string text = string.Empty;
    }

    public class Image : Graphic { }

    public class RawImage : Graphic
    {
        public Texture texture;
    }

    public struct ColorBlock
    {
        public Color normalColor;
    }

    public class Selectable : MonoBehaviour
    {
        Image _image;

        public bool interactable = true;
        public ColorBlock colors = new ColorBlock { normalColor = Color.white };

        /// <summary>The control's graphic: its Image, as a default control has one.</summary>
        public Image image
        {
            // Unity's Selectable.image is the target graphic and stays null without one. This
            // getter adds an Image to the object when none is found and keeps it.
            get { return _image ? _image : (_image = GetComponent<Image>() ?? gameObject.AddComponent<Image>()); }
        }
    }

    public class Button : Selectable
    {
        public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick = new ButtonClickedEvent();
    }

    public class Toggle : Selectable
    {
        public class ToggleEvent : UnityEvent<bool> { }

        bool _isOn;
        public ToggleEvent onValueChanged = new ToggleEvent();

        public bool isOn
        {
            get { return _isOn; }
            set { if (value == _isOn) return; _isOn = value; onValueChanged.Invoke(value); }
        }
    }

    public class Slider : Selectable
    {
        public class SliderEvent : UnityEvent<float> { }

        float _value, _minValue, _maxValue = 1f;
        bool _wholeNumbers;
        public SliderEvent onValueChanged = new SliderEvent();

        public float minValue { get { return _minValue; } set { _minValue = value; this.value = _value; } }
        public float maxValue { get { return _maxValue; } set { _maxValue = value; this.value = _value; } }
        public bool wholeNumbers { get { return _wholeNumbers; } set { _wholeNumbers = value; this.value = _value; } }

        public float value
        {
            get { return _value; }
            set
            {
                float v = Mathf.Clamp(value, _minValue, _maxValue);
                if (_wholeNumbers) v = Mathf.Round(v);
                if (v == _value) return;
                _value = v;
                onValueChanged.Invoke(v);
            }
        }

        public float normalizedValue
        {
            get { return Mathf.Approximately(_minValue, _maxValue) ? 0f : Mathf.InverseLerp(_minValue, _maxValue, value); }
            set { this.value = Mathf.Lerp(_minValue, _maxValue, value); }
        }
    }

    public class Scrollbar : Selectable
    {
        float _value;

        /// <summary>
        /// The value is only clamped to 0..1 here. Unity's Scrollbar also raises onValueChanged
        /// when the value changes.
        /// </summary>
        public float value { get { return _value; } set { _value = Mathf.Clamp01(value); } }
    }

    public class Dropdown : Selectable
    {
        public class OptionData
        {
            public string text;

            public OptionData(string text) { this.text = text; }
        }

        public class DropdownEvent : UnityEvent<int> { }

        int _value;
        public List<OptionData> options = new List<OptionData>();
        public DropdownEvent onValueChanged = new DropdownEvent();

        /// <summary>Kept within the options; ignored while there are none.</summary>
        public int value
        {
            get { return _value; }
            set
            {
                if (options.Count == 0) return;
                value = Mathf.Clamp(value, 0, options.Count - 1);
                if (value == _value) return;
                _value = value;
                onValueChanged.Invoke(value);
            }
        }

        public void ClearOptions() { options.Clear(); _value = 0; }

        public void AddOptions(List<string> names)
        {
            foreach (string name in names) options.Add(new OptionData(name));
        }
    }

    public class InputField : Selectable
    {
        string _text = string.Empty;
        public bool readOnly;

        /// <summary>
        /// Setting text raises no event and applies no character limit here, unlike Unity's
        /// InputField, which notifies onValueChanged.
        /// </summary>
        public string text { get { return _text; } set { _text = value ?? string.Empty; } }
    }

    public class RectOffset
    {
        public int left, right, top, bottom;
    }

    public class HorizontalLayoutGroup : MonoBehaviour
    {
        public RectOffset padding = new RectOffset();
    }

    /// <summary>Layout is the renderer's part; there is nothing to lay out here.</summary>
    public static class LayoutRebuilder
    {
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) { }
    }
}

namespace UnityEngine
{
    public static class RectTransformUtility
    {
        /// <summary>The rect in pixels: one canvas unit is one pixel here.</summary>
        public static Rect PixelAdjustRect(RectTransform rectTransform, Canvas canvas) { return rectTransform.rect; }
    }
}
