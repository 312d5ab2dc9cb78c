/*
 * Holds four 16-bit actuator set-points, with per-actuator arithmetic, conversions from -1..1 or
 * 0..1 values, and a hand-off to the communication manager that builds the serial frame.
 * Interpolating between two sets uses the * and + operators, which round at each step. A UI
 * component reads the active controller's pitch, roll and up every frame to place a 2D cursor and
 * a slider. Modifier keeps those three values within -1..1 through its property setters.
 */
using System;
using UnityEngine;
using LorreNix.MotionPlatformPackage.Prosimu_P5MP;

/// <summary>
/// Every operator and constructor assumes exactly four entries, one per actuator; operators and
/// conversions return new instances and leave their inputs unchanged.
/// </summary>
[Serializable]
public class Prosimu_P5MP_LogicalValues
{
    /// <summary>
    /// This variable is kept to ensure that there is no desynchronization between the 4 verrins (their value being stored in an only commutated array)
    /// This is a correction to make the 4 verrins more safe, after a few attempts, it apears that this error would occure very ofter without this verification (using hard coded formulea instead of real one)
    /// To be understand :
    /// When using calculation of DOF values, I had to make some correction factor in their transformation in int that had to be sended via COM
    /// Due to binary transmission a bad caclculation of coordonate... sometime lead to segmentation fault when sending to port, due to the fact that baud wasn't properly set or they weren't in good sequence
    /// The reason after several debug are that in only one instant, it was possible that values wasn't commutaded perfectly
    /// </summary>
    public int[] logicalValue;
    /// <summary>
    /// Starts all four set-points at 0, the bottom of the 0..65535 range.
    /// </summary>
    public Prosimu_P5MP_LogicalValues()
    {
        logicalValue = new int[4];
    }

    /// <summary>
    /// Reads v as 0..1 fractions of the full stroke, as GetVerrinValues produces.
    /// </summary>
    public Prosimu_P5MP_LogicalValues(float[] v)
    {
        logicalValue = From01Values(v).logicalValue;
    }

    /// <summary>
    /// Copies the entries into a new array so the two instances do not share storage.
    /// </summary>
    public Prosimu_P5MP_LogicalValues(Prosimu_P5MP_LogicalValues other)
    {
        logicalValue = new int[4];
        for (int i = 0; i < 4; i++)
        {
            logicalValue[i] = other.logicalValue[i];
        }
    }
    /// <summary>
    /// Sums and differences are not clamped, so results can leave 0..65535.
    /// </summary>
    public static Prosimu_P5MP_LogicalValues operator +(Prosimu_P5MP_LogicalValues a, Prosimu_P5MP_LogicalValues b)
    {
        Prosimu_P5MP_LogicalValues result = new Prosimu_P5MP_LogicalValues();
        for (int i = 0; i < 4; i++)
        {
            result.logicalValue[i] = a.logicalValue[i] + b.logicalValue[i];
        }
        return result;
    }
    public static Prosimu_P5MP_LogicalValues operator -(Prosimu_P5MP_LogicalValues a, Prosimu_P5MP_LogicalValues b)
    {
        Prosimu_P5MP_LogicalValues result = new Prosimu_P5MP_LogicalValues();
        for (int i = 0; i < 4; i++)
        {
            result.logicalValue[i] = a.logicalValue[i] - b.logicalValue[i];
        }
        return result;
    }
    public static Prosimu_P5MP_LogicalValues operator /(Prosimu_P5MP_LogicalValues a, float b)
    {
        Prosimu_P5MP_LogicalValues result = new Prosimu_P5MP_LogicalValues();
        for (int i = 0; i < 4; i++)
        {
            // Each quotient is rounded to the nearest integer.
            result.logicalValue[i] = Mathf.RoundToInt(a.logicalValue[i] / b);
        }
        return result;
    }
    public static Prosimu_P5MP_LogicalValues operator *(Prosimu_P5MP_LogicalValues a, float b)
    {
        Prosimu_P5MP_LogicalValues result = new Prosimu_P5MP_LogicalValues();
        for (int i = 0; i < 4; i++)
        {
            result.logicalValue[i] = Mathf.RoundToInt(a.logicalValue[i] * b);
        }
        return result;
    }
    /// <summary>
    /// Gives the per-actuator absolute difference; 1000 and 1300 give 300.
    /// </summary>
    public static Prosimu_P5MP_LogicalValues Distance(Prosimu_P5MP_LogicalValues a, Prosimu_P5MP_LogicalValues b)
    {
        if(a == null)
            Debug.Log("a null");
        if(b == null)
            Debug.Log("b null");
        Prosimu_P5MP_LogicalValues result = new Prosimu_P5MP_LogicalValues();
        for (int i = 0; i < 4; i++)
        {
            result.logicalValue[i] = Mathf.Abs(a.logicalValue[i] - b.logicalValue[i]);
        }
        return result;
    }
    public static Prosimu_P5MP_LogicalValues Distance(Prosimu_P5MP_LogicalValues a)
    {
        Prosimu_P5MP_LogicalValues result = new Prosimu_P5MP_LogicalValues();
        for (int i = 0; i < 4; i++)
        {
            result.logicalValue[i] = Mathf.Abs(a.logicalValue[i]);
        }
        return result;
    }

    /// <summary>
    /// True as soon as any actuator of a is below b's, so a &lt; b and a &gt; b can both hold when
    /// entries differ in both directions.
    /// </summary>
    public static bool operator <(Prosimu_P5MP_LogicalValues a, Prosimu_P5MP_LogicalValues b)
    {
        for (int i = 0; i < 4; i++)
        {
            if (a.logicalValue[i] < b.logicalValue[i])
                return true;
        }
        return false;
    }
    public static bool operator >(Prosimu_P5MP_LogicalValues a, Prosimu_P5MP_LogicalValues b)
    {
        return b < a;
    }

    public static Prosimu_P5MP_LogicalValues FromValues(float[] values)
    {
        Prosimu_P5MP_LogicalValues result = new Prosimu_P5MP_LogicalValues();
        for (int i = 0; i < values.Length; i++)
        {
            // Maps -1..1 onto 0..65535 with no safety clamp: -1 gives 0, 1 gives 65535, and values
            // outside that range land on the ends.
            float realTimeValues = (1 + values[i]) * 0xFFFF / 2;
            result.logicalValue[i] = Mathf.RoundToInt(Mathf.Clamp(realTimeValues, 0, 0xFFFF));
        }
        return result;
    }
    public static Prosimu_P5MP_LogicalValues From01Values(float[] values)
    {
        Prosimu_P5MP_LogicalValues result = new Prosimu_P5MP_LogicalValues();
        for (int i = 0; i < values.Length; i++)
        {
            // Maps 0..1 straight onto 0..65535; 0.5 gives 32767.5, which rounds to 32768.
            float realTimeValues = (values[i]) * 0xFFFF;
            result.logicalValue[i] = Mathf.RoundToInt(Mathf.Clamp(realTimeValues, 0, 0xFFFF));
        }
        return result;
    }
    public string[] ToHexArray()
    {
        string[] result = new string[logicalValue.Length];
        for (int i = 0; i < logicalValue.Length; i++)
        {
            // Produces four uppercase hex digits per actuator for values within 0..65535.
            result[i] = logicalValue[i].ToString("X4");
        }
        return result;
    }

    internal static Prosimu_P5MP_LogicalValues Lerp(Prosimu_P5MP_LogicalValues a, Prosimu_P5MP_LogicalValues b, float t)
    {
        // Each weighted term is rounded before the sum, so the result can differ slightly from a
        // single rounded blend; t = 0 reproduces a's values.
        return a * (1 - t) + b * t;
    }

    public string ToHexString()
    {
        string[] hexArray = ToHexArray();
        // Joins the header, the four values and the trailer with spaces; the CRC bytes are only
        // present in ToByteArray.
        return "AA 02 " + string.Join(" ", hexArray) + " 55 00";
    }
    public byte[] ToByteArray()
    {
        string[] hexArray = ToHexArray();
        // Framing, including the CRC, is handled by the communication manager.
        return Prosimu_P5MP_CommunicationManager.GetBytesFromPistonHex(hexArray);
    }
}
namespace LorreNix.MotionPlatformPackage
{
    /// <summary>
    /// Shows the active controller's current pitch, roll and up on a 2D cursor and a 1D slider;
    /// either reference may be left unset.
    /// </summary>
    public class MotionPlatform_AxisFeedBack : MonoBehaviour
    {
        public RectTransform cursor2D;
        public UnityEngine.UI.Slider cursor1D;

        private void Update()
        {
            // Nothing is updated while no manager exists.
            if(MotionPlatform_Manager.IsNull())
            {
                return;
            }
            Modifier modifier = MotionPlatform_Manager.GetActiveController().GetCurrentModifiers();
            // Angle of the (roll, pitch) point in degrees, shifted into 0..360; pitch 1 with roll
            // 0 gives 90.
            float angle = (360 + Mathf.Atan2(modifier.pitch, modifier.roll) * Mathf.Rad2Deg) % 360;
            float norm = Mathf.Clamp01(new Vector2(modifier.roll, modifier.pitch).magnitude);
            if (cursor2D)
            {
                // Both anchors are set to one point, so the cursor sits at the centre plus half
                // the clamped norm in that direction; pitch 1 with roll 0 puts it at (0.5, 1).
                cursor2D.anchorMax = cursor2D.anchorMin = new Vector2(0.5f + 0.5f * norm * Mathf.Cos(angle * Mathf.Deg2Rad), 0.5f + 0.5f * norm * Mathf.Sin(angle * Mathf.Deg2Rad));
            }
            if (cursor1D)
            {
                // Maps up from -1..1 onto the slider's 0..1.
                cursor1D.normalizedValue = modifier.up / 2 + .5f;
            }
            // The outline is only built while the controller is not being moved by a coroutine.
            if (!MotionPlatform_Manager.GetActiveController().IsMovedByCoroutine())
            {
                Vector2[] range = new Vector2[51];
                for (int i = 0; i < 51; i++)
                {
                    // Fifty evenly spaced angles; i % 50 makes the 51st point repeat the first,
                    // closing the outline.
                    float a = 2 * Mathf.PI * (i % 50) / 50;
                    float x = Mathf.Cos(a);
                    float y = Mathf.Sin(a);
                    // Each half-axis has its own factor: right or left for x, front or back for y.
                    if (x > 0)
                        x *= MotionPlatform_Manager.GetActiveController().plateformFactors.factor_Right;
                    else
                        x *= MotionPlatform_Manager.GetActiveController().plateformFactors.factor_Left;
                    if (y > 0)
                        y *= MotionPlatform_Manager.GetActiveController().plateformFactors.factor_Front;
                    else
                        y *= MotionPlatform_Manager.GetActiveController().plateformFactors.factor_Back;


                    // Shifts the point from -1..1 into 0..1 anchor space.
                    range[i] = (new Vector2(x, y) + Vector2.one) / 2;
                }
            }
        }
    }
    /// <summary>
    /// Every setter clamps to -1..1, so out-of-range writes saturate.
    /// </summary>
    [Serializable]
    public class Modifier
    {
        float _pitch, _roll, _up;

        /// <summary>
        /// Construct a default modifier
        /// </summary>
        public Modifier()
        {
            pitch = 0;
            roll = 0;
            up = 0;
        }

        /// <summary>
        /// Construct with parameters
        /// </summary>
        /// <param name="pitch"></param>
        /// <param name="roll"></param>
        /// <param name="up"></param>
        public Modifier(float pitch, float roll, float up)
        {
            this.pitch = Mathf.Clamp(pitch, -1, 1);
            this.roll = Mathf.Clamp(roll, -1, 1);
            this.up = Mathf.Clamp(up, -1, 1);
        }
        public Modifier(Vector2 angles, float up)
        {
            this.pitch = Mathf.Clamp(angles.x, -1, 1);
            this.roll = Mathf.Clamp(angles.y, -1, 1);
            this.up = Mathf.Clamp(up, -1, 1);
        }

        public float pitch
        {
            get
            {
                return _pitch;
            }

            set
            {
                _pitch = Mathf.Clamp(value, -1, 1);
            }
        }

        public float roll
        {
            get
            {
                return _roll;
            }

            set
            {
                _roll = Mathf.Clamp(value, -1, 1);
            }
        }

        public float up
        {
            get
            {
                return _up;
            }

            set
            {
                _up = Mathf.Clamp(value, -1, 1);
            }
        }

        public static Modifier Lerp(Modifier from, Modifier to, float t)
        {
            // Built through the setters, so each blended value is clamped again; Mathf.Lerp also
            // clamps t to 0..1.
            return new Modifier()
            {
                pitch = Mathf.Lerp(from.pitch, to.pitch, t),
                roll = Mathf.Lerp(from.roll, to.roll, t),
                up = Mathf.Lerp(from.up, to.up, t),
            };
        }
    }
}
