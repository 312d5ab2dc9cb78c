// Stands in for the two K-Force force plates (four load cells each), a device reached over
// Bluetooth. It plays a recording instead: one row a read, looping at its end. A row holds the
// eight loads in kg, comma-separated (invariant culture): left plate front-left, front-right,
// rear-left, rear-right, then the right plate the same. Three more columns, when present, are the
// headset's position in metres, given to the main camera as the headset's tracking does.
using System;
using System.Globalization;
using System.IO;
using UnityEngine;

namespace KForce
{
    public class KForcePlates
    {
        /// <summary>The recording played as the plates (the start's --plates FILE).</summary>
        public static string RecordingPath { get; set; } =
            Path.Combine(Path.GetDirectoryName(typeof(KForcePlates).Assembly.Location), "Devices", "kforce_sample.csv");

        string[] rows;
        int next;

        /// <summary>The plates when the recording exists, null when no plates are found.</summary>
        public static KForcePlates Find()
        {
            if (!File.Exists(RecordingPath))
                return null;
            return new KForcePlates { rows = File.ReadAllLines(RecordingPath) };
        }

        /// <summary>The next row's eight loads in kg. An unreadable row throws a FormatException.</summary>
        public float[] Read()
        {
            if (rows.Length == 0)
                throw new FormatException("Empty recording " + RecordingPath);
            string row = rows[next];
            int line = next + 1;
            next = (next + 1) % rows.Length;

            string[] cells = row.Split(',');
            float[] values = new float[cells.Length];
            bool readable = cells.Length == 8 || cells.Length == 11;
            for (int i = 0; i < cells.Length && readable; i++)
                readable = float.TryParse(cells[i], NumberStyles.Float, CultureInfo.InvariantCulture, out values[i]);
            if (!readable)
                throw new FormatException("Unreadable line " + line + " of " + RecordingPath + ": " + row);

            if (values.Length == 11 && Camera.main)
                Camera.main.transform.localPosition = new Vector3(values[8], values[9], values[10]);

            float[] loads = new float[8];
            Array.Copy(values, loads, 8);
            return loads;
        }
    }
}
