using UnityEngine;

namespace LorreNix.MotionPlatformPackage
{
    /// <summary>
    /// Whole range of each axis: angles in degrees, height in metres. The defaults are the reach of
    /// a P5MP of 1.41 x 0.90 m with 0.095 m of usable stroke.
    /// </summary>
    public class MotionPlatform_Settings : MonoBehaviour
    {
        public float AMPLITUDE_FRONT_TO_BACK = 7.7f;
        public float AMPLITUDE_LEFT_TO_RIGHT = 12.1f;
        public float AMPLITUDE_TOP_TO_BOTTOM = 0.1f;
    }
}
