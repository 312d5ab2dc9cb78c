using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI.Extensions;
using UnityEngine.UI;

public class SensorGraph : MonoBehaviour
{
    public float min;
    public float max = 1f;
    public int maxPoints = 200;
    public List<float> _values = new List<float>();
    GameObject go_graph;
    UILineRenderer lr_graphLines;
    Text text_value;

    void Start()
    {
        go_graph = transform.GetChild(1).gameObject;
        lr_graphLines = go_graph.transform.GetChild(1).GetComponent<UILineRenderer>();
        text_value = transform.GetChild(1).GetComponent<Text>();
        // Prefilling with zeros makes the graph span its full width from the start.
        for (int i = 0; i < maxPoints; i++)
        {
            _values.Add(0);
        }
        Refresh();
    }

    /// <summary>
    /// Refresh the graph view
    /// </summary>
    public void Refresh()
    {
        if (text_value)
            text_value.text = Mathf.Clamp(_values[_values.Count - 1], min, max).ToString("F2") + " kg";

        // Convert list of _value to UILineRenderer points
        List<Vector2> points = new List<Vector2>();

        Vector2 prevPoint = Vector2.zero;
        for (int i = 0; i < _values.Count; i++)
        {
            // Normalizes to 0..1 within min..max; with min 0 and max 50, a reading of 20 gives
            // 0.4.
            float y = (Mathf.Clamp(_values[i], min, max) - min) / (max - min);

            // Add the first and last points, and those whose value is different from the previous one (so we have less points, but we keeo the same rendering)
            if (i == 0 || i == _values.Count - 1 || y != prevPoint.y)
            {
                // Don't display more points than maxPoints
                if ((float)i / (maxPoints - 1) <= 1)
                {
                    // A change after a flat run also gets the run's last point, so the change is
                    // drawn as a step and not as a slope from the run's first point.
                    if (i > 0 && y != prevPoint.y && prevPoint.x != (float)(i - 1) / (maxPoints - 1))
                        points.Add(new Vector2((float)(i - 1) / (maxPoints - 1), prevPoint.y));
                    // X spreads indices over 0..1; with 200 points, index 199 lands at 1.
                    Vector2 pt = new Vector2((float)i / (maxPoints - 1), y);
                    points.Add(pt);
                    prevPoint = pt;
                }
            }
        }

        if (lr_graphLines)
        {
            lr_graphLines.Points = points.ToArray();
        }
    }

    /// <summary>
    /// Add point to graph and update view
    /// </summary>
    public void AddPoint(float value, int nbDecimals = -1)
    {
        // A negative nbDecimals skips rounding; Math.Round rounds midpoints to even, so 2.5
        // becomes 2.
        if (nbDecimals >= 0)
            _values.Add((float)System.Math.Round(value, nbDecimals));
        else
            _values.Add(value);

        // A maxPoints of zero or less disables trimming.
        if (maxPoints > 0)
        {
            // Remove oldest points so the graph keeps at most maxPoints values
            while (_values.Count > maxPoints)
                _values.RemoveAt(0);
        }

        Refresh();
    }
}
