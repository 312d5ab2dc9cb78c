using UnityEngine;

namespace LorreNix.MotionPlatformPackage
{
    /// <summary>
    /// Gives access to the scene's platform controllers and to the one currently driving the
    /// platform.
    /// </summary>
    public class MotionPlatform_Manager : MonoBehaviour
    {
        public enum PlatformType { P5MP, PS_2RM_150 }

        public static MotionPlatform_Manager instance;

        public PlatformType currentPlatformType = PlatformType.P5MP;

        /// <summary>
        /// Followed by the platform when neither flexible nor manual mode is on.
        /// </summary>
        public Transform trackedObject;

        // The scene's controllers, found when the scene wakes up, so that one whose device could
        // not be reached is still known.
        MotionVR_BaseController[] controllers;

        void Awake()
        {
            instance = this;
            controllers = FindObjectsOfType<MotionVR_BaseController>();
        }

        /// <summary>
        /// Returns null when the scene has no controller of that type.
        /// </summary>
        public static MotionVR_BaseController GetController(PlatformType type)
        {
            foreach (MotionVR_BaseController controller in instance.controllers)
            {
                if (controller.platformType == type)
                    return controller;
            }
            return null;
        }

        public static MotionVR_BaseController GetActiveController()
        {
            return GetController(instance.currentPlatformType);
        }

        public static void SetCurrentController(PlatformType type)
        {
            instance.currentPlatformType = type;
        }

        public static bool IsNull()
        {
            return instance == null;
        }

        public static bool isEmergencyStop()
        {
            return GetActiveController()._emergencyStop;
        }

        public Modifier GetCurrentModifiers()
        {
            return GetActiveController().GetCurrentModifiers();
        }
    }
}
