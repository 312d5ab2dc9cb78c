using UnityEngine;

namespace LorreNix.MotionPlatformPackage
{
    /// <summary>
    /// Flexible mode: the platform follows the patient's sway, its pitch and roll taken from the
    /// plates' centre of pressure.
    /// </summary>
    public class MotionPlatform_FlexibleMode : MonoBehaviour
    {
        /// <summary>
        /// Gain applied to the centre of pressure while the sensibility is used.
        /// </summary>
        public float sensibility = 0.5f;

        bool _isFlexibleModeActive;
        bool _isUsingSensibility;

        public void SetFlexibleMode(bool active)
        {
            _isFlexibleModeActive = active;
        }

        public bool IsFlexibleModeActive()
        {
            return _isFlexibleModeActive;
        }

        public void SetUsingSensibility(bool use)
        {
            _isUsingSensibility = use;
        }

        public bool IsUsingSensibility()
        {
            return _isUsingSensibility;
        }

        /// <summary>
        /// The centre of pressure (-1..1) becomes (pitch, roll): front/back from y, sideways from x.
        /// For example, (0.2, -0.4) gives (-0.4, 0.2), or (-0.2, 0.1) with a sensibility of 0.5.
        /// </summary>
        public Vector2 KFORCERotationsToMotionVR(Vector2 axis)
        {
            Vector2 pitchRoll = new Vector2(axis.y, axis.x);
            return _isUsingSensibility ? pitchRoll * sensibility : pitchRoll;
        }
    }
}
