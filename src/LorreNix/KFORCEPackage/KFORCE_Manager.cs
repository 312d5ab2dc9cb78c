using KForce;
using UnityEngine;

namespace LorreNix.KFORCEPackage
{
    /// <summary>
    /// Reads the two K-Force plates each frame: the eight load cells in kg (left plate front-left,
    /// front-right, rear-left, rear-right, then the right plate the same), the weights taken from
    /// them and the centre of pressure over both plates.
    /// </summary>
    public class KFORCE_Manager : MonoBehaviour
    {
        public static KFORCE_Manager instance;

        public enum State { Searching, Connecting, Reading, Error }
        public State state = State.Searching;

        // Time constant of GetAxis' smoothing, in seconds.
        const float SmoothTime = 0.2f;

        KForcePlates plates;
        float[] loads = new float[8];
        Vector2 axisSmooth;

        /// <summary>
        /// The plates' dimensions in cm. The load cells stand at each plate's corners.
        /// </summary>
        public static class Settings
        {
            public static float PlatformSizeHorizontal = 30f;
            public static float PlatformSizeVertical = 24f;
            public static float PlatformSpace = 5f;
        }

        /// <summary>
        /// Centre of pressure over the footprint of both plates (2 × width + gap by depth), each axis
        /// from -1 to 1: x from the left edge of the left plate to the right edge of the right plate,
        /// y from rear to front.
        /// </summary>
        public static class Inputs
        {
            /// <summary>The middle (0, 0) when nothing weighs on the plates.</summary>
            public static Vector2 GetAxisRaw()
            {
                float[] l = instance.loads;
                float total = instance.GetWeight_TotalRaw();
                if (total <= 0)
                    return Vector2.zero;

                // Outer cells stand at -1 and 1, inner ones at the edges of the gap. E.g. 35 kg on
                // each outer edge gives 0; 70 kg on the right plate's inner edge gives 5 / 65.
                float inner = Settings.PlatformSpace / (2 * Settings.PlatformSizeHorizontal + Settings.PlatformSpace);
                float x = -(l[0] + l[2]) - inner * (l[1] + l[3]) + inner * (l[4] + l[6]) + (l[5] + l[7]);
                float y = instance.GetWeight_FrontRaw() - instance.GetWeight_RearRaw();
                return new Vector2(x, y) / total;
            }

            /// <summary>GetAxisRaw through a first-order low-pass, updated each frame.</summary>
            public static Vector2 GetAxis()
            {
                return instance.axisSmooth;
            }
        }

        void Awake()
        {
            instance = this;
        }

        // Update is called once per frame
        void Update()
        {
            switch (state)
            {
                case State.Searching:
                    // No plates found: keep searching next frame.
                    plates = KForcePlates.Find();
                    if (plates != null)
                        state = State.Connecting;
                    break;

                case State.Connecting:
                case State.Reading:
                    try
                    {
                        loads = plates.Read();
                        state = State.Reading;
                    }
                    catch (System.FormatException e)
                    {
                        Debug.LogError("K-Force : " + e.Message);
                        loads = new float[8];
                        state = State.Error;
                    }
                    break;
            }

            // Low-pass: the smooth axis covers 1 - e^(-dt / SmoothTime) of the gap each frame.
            axisSmooth += (Inputs.GetAxisRaw() - axisSmooth) * (1 - Mathf.Exp(-Time.deltaTime / SmoothTime));
        }

        public bool IsReading() { return state == State.Reading; }

        /// <summary>Searching (or connecting) without an error.</summary>
        public bool IsSearchingValid() { return state != State.Error; }

        public float GetLeftWeight_FrontLeftRaw() { return loads[0]; }
        public float GetLeftWeight_FrontRightRaw() { return loads[1]; }
        public float GetLeftWeight_RearLeftRaw() { return loads[2]; }
        public float GetLeftWeight_RearRightRaw() { return loads[3]; }
        public float GetRightWeight_FrontLeftRaw() { return loads[4]; }
        public float GetRightWeight_FrontRightRaw() { return loads[5]; }
        public float GetRightWeight_RearLeftRaw() { return loads[6]; }
        public float GetRightWeight_RearRightRaw() { return loads[7]; }

        public float GetLeftWeight_TotalRaw() { return loads[0] + loads[1] + loads[2] + loads[3]; }
        public float GetRightWeight_TotalRaw() { return loads[4] + loads[5] + loads[6] + loads[7]; }
        public float GetWeight_TotalRaw() { return GetLeftWeight_TotalRaw() + GetRightWeight_TotalRaw(); }
        public float GetWeight_FrontRaw() { return loads[0] + loads[1] + loads[4] + loads[5]; }
        public float GetWeight_RearRaw() { return loads[2] + loads[3] + loads[6] + loads[7]; }
    }
}
