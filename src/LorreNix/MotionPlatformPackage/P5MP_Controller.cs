/*
 * Drives a motion platform over a serial port from Unity, holding it level during startup and
 * shutdown. Start builds a communication manager from the settings' geometry, opens the device
 * path and runs a startup coroutine that sets a power cap of 30 and holds the platform level for
 * three real seconds. Each frame Update forwards a changed PowerCap, then, if this is the
 * manager's active controller and the link is loaded, sends one modifier source through
 * SendDataToPlatform, which scales it and passes it to the device. Quitting is cancelled once so a
 * shutdown coroutine can send a level pose twice before the real quit. _controlledBySystem is the
 * flag shared by all these steps.
 */
using System.Collections;
using LorreNix;
using LorreNix.KFORCEPackage;
using LorreNix.MotionPlatformPackage.Prosimu_P5MP;
using UnityEngine;

namespace LorreNix.MotionPlatformPackage
{
    public class P5MP_Controller : MotionVR_BaseController
    {
        /// <summary>
        /// Read once in Start for the platform geometry, and again by HeightDiffToModifier for
        /// AMPLITUDE_TOP_TO_BOTTOM.
        /// </summary>
        public P5MP_Settings specialPlateformSettings;
        public MotionPlatform_FlexibleMode specialPlateformFlexibleMode;

        /// <summary>
        /// Appended to "\\.\COM" to form the device path, so 3 opens \\.\COM3; also passed to every
        /// SetPowerCap call.
        /// </summary>
        public int COMPort = 0;

        Prosimu_P5MP_CommunicationManager P5MPManager;
        /// <summary>
        /// Target cap from 1 to 100; Update sends it to the device whenever it differs from
        /// currentPowerCap.
        /// </summary>
        [Range(1, 100)]
        public int PowerCap;
        /// <summary>
        /// Last cap sent to the device. Startup sets it to 30, so with PowerCap 80 the first Update
        /// after more than one second sees 30 != 80 and sends 80, even while the startup hold is
        /// still on.
        /// </summary>
        int currentPowerCap = 0;
        /// <summary>
        /// Accumulated from Time.deltaTime and reset to 0 after each cap send.
        /// </summary>
        float timeSinceLastPowerCap = 0; //In seconds
        /// <summary>
        /// True while startup or shutdown owns the platform: Update then only sends a level pose,
        /// and OnApplicationQuit starts shutdown only while it is false.
        /// </summary>
        bool _controlledBySystem;

        /// <summary>
        /// StartCoroutine runs _OnStartPlatform up to its first yield at once, so the cap of 30 and
        /// the hold are set before Start returns.
        /// </summary>
        protected override void Start()
        {
            P5MPManager = new Prosimu_P5MP_CommunicationManager(specialPlateformSettings.PLATEFORM_LENGTH_METERS, specialPlateformSettings.PLATEFORM_WIDTH_METERS, specialPlateformSettings.VERRIN_LENGTH_METERS, specialPlateformSettings.SECURITY_PERCENTAGE);
            P5MPManager.BeginMotionControl(@"\\.\COM" + COMPort);

            base.Start();

            currentPowerCap = PowerCap;
            StartCoroutine(_OnStartPlatform());
        }

        // Update is called once per frame
        void Update()
        {
            // A cap is sent only when it changed and more than one second has passed, so a slider
            // drag gives at most one send per second.
            if (currentPowerCap != PowerCap && timeSinceLastPowerCap > 1f)
            {
                Debug.Log("Updating power cap to " + PowerCap + " on COM port " + COMPort);
                P5MPManager.SetPowerCap(COMPort, PowerCap);
                currentPowerCap = PowerCap;
                timeSinceLastPowerCap = 0f;
            }
            // The timer runs every frame, even when another controller is active.
            timeSinceLastPowerCap += Time.deltaTime;

            // Controllers that aren't active still forward cap changes above, but send no pose.
            if (MotionPlatform_Manager.GetActiveController() != this)
                return;



            // No pose is sent until the communication manager reports it is loaded.
            if (!P5MPManager.IsLoaded())
            {
                return;
            }
            if (specialPlateformSettings == null)
            {
                return;
            }

            if (_isActive)
            {
                // An emergency stop cancels every running movement and clears all movement state
                // flags before the emergency data is sent, every frame while it lasts. During
                // startup and shutdown it waits, as the platform is held level there already:
                // cancelling their coroutines would keep the hold on for good or lose the quit.
                if (_emergencyStop && !_controlledBySystem)
                {
                    StopAllCoroutines();
                    _isMovedByCoroutine = false;
                    _isParked = false;
                    _isCentered = false;
                    _isControlledByScript = false;
                    SendEmergecyDataToPlateform();
                }
                else
                {
                    // A zero pitch, roll and height pose is sent, and the return skips the user,
                    // custom, flexible and tracked sources.
                    if (_controlledBySystem)//system control over the controller
                    {
                        SendDataToPlatform(new Modifier(0, 0, 0));
                        return;
                    }

                    // While a script has control, Update sends nothing this frame.
                    if (!_isControlledByScript)
                    {
                        //velocity control is prioritary over other commands
                        if (_controlledByUser)
                        {
                            SendDataToPlatform(GetInputModifers());
                        }
                        else if (_useCustomModifiers)
                        {
                            SendDataToPlatform(_customModifiers);
                        }
                        else if (specialPlateformFlexibleMode.IsFlexibleModeActive())
                        {

                            // KFORCE axis input is turned into rotations, with the height part 0.
                            SendDataToPlatform(new Modifier(specialPlateformFlexibleMode.KFORCERotationsToMotionVR(KFORCE_Manager.Inputs.GetAxis()), 0));

                        }
                        else
                        {
                            SendDataToPlatform(MotionPlatform_Manager.instance.trackedObject);
                        }

                    }
                }
            }
            else
            {
                // An inactive platform gets a default pose and a warning on every frame.
                SendDataToPlatform(new Modifier());
                Debug.LogWarning("Inactive Platform");
            }



        }
        private void OnDestroy()
        {
            // Releases the communication manager when the component is destroyed.
            P5MPManager.Dispose();
        }

        #region étude du deplacement
        protected override void SendDataToPlatform(Modifier customModifiers)
        {
            base.SendDataToPlatform(customModifiers);

            // Factors are applied after the base call, so the stored and sent values are the
            // scaled ones.
            customModifiers = ApplyFactorsToModifiers(customModifiers);
            //Store to verify outside the class
            _currentModifiers = customModifiers;

            // Roll is sent negated, so a modifier roll of 0.5 reaches the device as -0.5.
            P5MPManager.SendPosition(customModifiers.pitch, -customModifiers.roll, customModifiers.up);

        }
        #endregion


        protected override Vector2 PitchRollToVectorModifiers(Vector2 pitchRoll)
        {
            float x = pitchRoll.x;
            float y = pitchRoll.y;
            
            // Angles are divided by the manager's real maximum amplitudes and clamped: with a
            // maximum of 10, x = 5 gives 0.5 and x = 30 gives 1.
            float pitchModifier = Mathf.Clamp(x / P5MPManager.GetRealMaxAmplitudes().x, -1, 1);
            float rollModifier = Mathf.Clamp(y / P5MPManager.GetRealMaxAmplitudes().y, -1, 1);

            return new Vector2(pitchModifier, rollModifier);
        }
        protected override float HeightDiffToModifier(float heightDiff)
        {
            // A height difference of twice the amplitude, or more, clamps to 1.
            return Mathf.Clamp(heightDiff / specialPlateformSettings.AMPLITUDE_TOP_TO_BOTTOM, -1, 1);
        }


        private void OnApplicationQuit()
        {
            // The quit is cancelled only the first time. The flag is then true, so the
            // Application.Quit in _OnStopPlatform goes through.
            if (!_controlledBySystem)
            {
                _controlledBySystem = true;
                Application.CancelQuit();
                StartCoroutine(_OnStopPlatform());
            }
        }

        IEnumerator _OnStartPlatform()
        {
            int localPowerCap = 30;
            Debug.Log("Updating power cap to " + localPowerCap + " on COM port " + COMPort);
            P5MPManager.SetPowerCap(COMPort, localPowerCap);
            currentPowerCap = localPowerCap;
            timeSinceLastPowerCap = 0f;
            _controlledBySystem = true;

            // Realtime wait, so the three seconds don't depend on Time.timeScale.
            yield return new WaitForSecondsRealtime(3);
            _controlledBySystem = false;
        }
        IEnumerator _OnStopPlatform()
        {
            // C# allows no yield return inside a try block that has a catch, so each send is
            // wrapped on its own between the yields, and a failure quits at once.
            try
            {
                int changePowerCapForQuitting = 30;
                Debug.Log("Updating power cap to " + changePowerCapForQuitting + " on COM port " + COMPort);
                P5MPManager.SetPowerCap(COMPort, changePowerCapForQuitting);
                currentPowerCap = changePowerCapForQuitting;
                timeSinceLastPowerCap = 0f;
                _controlledBySystem = true;

                SendDataToPlatform(new Modifier(0, 0, 0));
                Debug.Log("SendDataToPlatform(0, 0, 0)");
            }
            catch (System.Exception)
            {
                Application.Quit();
            }

            // The level pose is sent again one frame later, and the quit follows after one more
            // frame.
            yield return new WaitForEndOfFrame();
            try
            {
                SendDataToPlatform(new Modifier(0, 0, 0));
               
            }
            catch (System.Exception)
            {
                Application.Quit();
            }

            yield return new WaitForEndOfFrame();
            Application.Quit();

        }
    }
}
