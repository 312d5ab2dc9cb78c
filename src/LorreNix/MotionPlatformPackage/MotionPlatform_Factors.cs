using UnityEngine;

namespace LorreNix.MotionPlatformPackage
{
    /// <summary>
    /// Share, from 0 to 1, of the amplitude the platform may use: overall and for each side it
    /// leans to.
    /// </summary>
    public class MotionPlatform_Factors : MonoBehaviour
    {
        [Range(0, 1)]
        public float factor_Global = 1;
        [Range(0, 1)]
        public float factor_Left = 1;
        [Range(0, 1)]
        public float factor_Right = 1;
        [Range(0, 1)]
        public float factor_Front = 1;
        [Range(0, 1)]
        public float factor_Back = 1;
    }
}
