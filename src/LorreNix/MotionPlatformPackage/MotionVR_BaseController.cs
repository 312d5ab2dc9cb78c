using System.Collections;
using UnityEngine;

namespace LorreNix.MotionPlatformPackage
{
    /// <summary>
    /// Shared state and motion of a platform controller. A subclass sends the modifiers to its
    /// device, from its own Update, and converts angles and height into modifiers.
    /// </summary>
    public abstract class MotionVR_BaseController : MonoBehaviour
    {
        /// <summary>
        /// Set by the scene; the manager finds a controller by this type.
        /// </summary>
        public MotionPlatform_Manager.PlatformType platformType = MotionPlatform_Manager.PlatformType.P5MP;

        public MotionPlatform_Settings plateformSettings;
        public MotionPlatform_Factors plateformFactors;
        public MotionPlatform_FlexibleMode plateformFlexibleMode;

        /// <summary>
        /// Ticked in the inspector to stop the platform: it is then held level.
        /// </summary>
        public bool _emergencyStop;

        protected bool _isActive;
        protected bool _isMovedByCoroutine;
        protected bool _isParked;
        protected bool _isCentered;
        protected bool _isControlledByScript;
        protected bool _controlledByUser;
        protected bool _useCustomModifiers;
        protected Modifier _customModifiers = new Modifier();
        /// <summary>
        /// What the platform was last sent, factors applied.
        /// </summary>
        protected Modifier _currentModifiers = new Modifier();

        // Last modifiers asked for, before the factors, and those kept while centred.
        Modifier _requestedModifiers = new Modifier();
        Modifier _modifiersBeforeCentering;

        // Seconds taken by a centring or a restore.
        const float MOVE_DURATION = 2f;

        /// <summary>
        /// The controller becomes active once its device is started.
        /// </summary>
        protected virtual void Start()
        {
            _isActive = true;
        }

        /// <summary>
        /// Keeps the modifiers asked for, so that a centring starts from them and a restore goes
        /// back to them. A subclass sends them to its device.
        /// </summary>
        protected virtual void SendDataToPlatform(Modifier customModifiers)
        {
            _requestedModifiers = customModifiers;
        }

        /// <summary>
        /// Follows the object's pitch (x) and roll (z), read from -180 to 180 degrees, and its
        /// height.
        /// </summary>
        protected void SendDataToPlatform(Transform followed)
        {
            Vector3 angles = followed.localEulerAngles;
            Vector2 pitchRoll = new Vector2(angles.x > 180 ? angles.x - 360 : angles.x,
                                            angles.z > 180 ? angles.z - 360 : angles.z);

            SendDataToPlatform(new Modifier(PitchRollToVectorModifiers(pitchRoll), HeightDiffToModifier(followed.localPosition.y)));
        }

        /// <summary>
        /// Pitch and roll in degrees to modifiers in -1..1.
        /// </summary>
        protected abstract Vector2 PitchRollToVectorModifiers(Vector2 pitchRoll);

        /// <summary>
        /// Height in metres to a modifier in -1..1.
        /// </summary>
        protected abstract float HeightDiffToModifier(float heightDiff);

        /// <summary>
        /// Each axis is scaled by the global factor and by the factor of the side it leans to:
        /// pitch >= 0 front, below back; roll >= 0 left, below right. Height takes the global
        /// factor only. For example, pitch -0.8 with global 0.5 and back 0.5 gives -0.2.
        /// </summary>
        protected Modifier ApplyFactorsToModifiers(Modifier modifiers)
        {
            float pitchFactor = modifiers.pitch >= 0 ? plateformFactors.factor_Front : plateformFactors.factor_Back;
            float rollFactor = modifiers.roll >= 0 ? plateformFactors.factor_Left : plateformFactors.factor_Right;

            return new Modifier(modifiers.pitch * plateformFactors.factor_Global * pitchFactor,
                                modifiers.roll * plateformFactors.factor_Global * rollFactor,
                                modifiers.up * plateformFactors.factor_Global);
        }

        /// <summary>
        /// Manual mode: the up and down arrows lean the platform to the front and back, the left
        /// and right arrows to the left and right.
        /// </summary>
        protected Modifier GetInputModifers()
        {
            float pitch = (Input.GetKey("up") ? 1 : 0) - (Input.GetKey("down") ? 1 : 0);
            float roll = (Input.GetKey("left") ? 1 : 0) - (Input.GetKey("right") ? 1 : 0);
            return new Modifier(pitch, roll, 0);
        }

        /// <summary>
        /// The emergency data is the level position.
        /// </summary>
        protected void SendEmergecyDataToPlateform()
        {
            SendDataToPlatform(new Modifier(0, 0, 0));
        }

        public Modifier GetCurrentModifiers()
        {
            return _currentModifiers;
        }

        public bool IsMovedByCoroutine()
        {
            return _isMovedByCoroutine;
        }

        public bool IsControllerByUser()
        {
            return _controlledByUser;
        }

        public void SetControllerByUser(bool controlledByUser)
        {
            _controlledByUser = controlledByUser;
        }

        /// <summary>
        /// Brings the platform level and holds it there until RestoreIt. Centring again keeps the
        /// position from before the first centring.
        /// </summary>
        public void CenterIt()
        {
            if (!_isCentered)
                _modifiersBeforeCentering = _requestedModifiers;

            StartCoroutine(_MoveSmoothly(new Modifier(0, 0, 0), true));
        }

        /// <summary>
        /// Brings a centred platform back to where it was, then hands it back to its usual input.
        /// </summary>
        public void RestoreIt()
        {
            if (!_isCentered)
                return;

            StartCoroutine(_MoveSmoothly(_modifiersBeforeCentering, false));
        }

        /// <summary>
        /// Sends, each frame, the modifiers going from the last ones asked for to the target. The
        /// subclass sends nothing of its own meanwhile, nor while the platform stays centred.
        /// </summary>
        IEnumerator _MoveSmoothly(Modifier target, bool centered)
        {
            _isMovedByCoroutine = true;
            _isControlledByScript = true;

            Modifier from = _requestedModifiers;
            for (float t = 0; t < 1; t += Time.deltaTime / MOVE_DURATION)
            {
                SendDataToPlatform(Modifier.Lerp(from, target, t));
                yield return null;
            }
            SendDataToPlatform(target);

            _isCentered = centered;
            _isControlledByScript = centered;
            _isMovedByCoroutine = false;
        }
    }
}
