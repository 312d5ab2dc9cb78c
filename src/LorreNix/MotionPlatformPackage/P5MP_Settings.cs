/*
 * Platform settings adding the geometry and security ratio that P5MP_Controller's Start reads
 * once.
 */
using UnityEngine;

namespace LorreNix.MotionPlatformPackage
{
    public class P5MP_Settings : MotionPlatform_Settings
    {
        public float PLATEFORM_LENGTH_METERS = 1.410f;
        public float PLATEFORM_WIDTH_METERS = 0.900f;
        public float VERRIN_LENGTH_METERS = 0.100f;
        [Range(0,1)]
        public float SECURITY_PERCENTAGE = 0.95f;
    }
}
