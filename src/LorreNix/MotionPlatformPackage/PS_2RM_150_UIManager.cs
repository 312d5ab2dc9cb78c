/*
 * Binds a UI panel to the controller of one platform type. Start copies that controller's factors
 * into the sliders and its flexible and manual state into the toggles. Each Update writes slider
 * values back into the factors unless a coroutine moves the platform, shows them as percentages,
 * sizes an amplitude box and turns the manager's current modifiers into angles per side. It also
 * mirrors KFORCE read state into status objects, re-syncs the toggles and locks the position
 * toggles. The public methods forward single values to the controller or manager, looking the
 * controller up again on each call.
 */
using UnityEngine;
using UnityEngine.UI;
using LorreNix;
using LorreNix.KFORCEPackage;

namespace LorreNix.MotionPlatformPackage
{
    public class PS_2RM_150_UIManager : MonoBehaviour
    {
        /// <summary>
        /// Selects the controller that every GetController lookup returns.
        /// </summary>
        public MotionPlatform_Manager.PlatformType targetPlatformType;

        /// <summary>
        /// Each side slider's normalizedValue, from 0 to 1, is copied straight into the matching
        /// factor and back.
        /// </summary>
        public Slider Slider_Global;

        public Slider Slider_Left;

        public Slider Slider_Right;

        public Slider Slider_Front;

        public Slider Slider_Back;

        /// <summary>
        /// Each shows its slider as a rounded percentage, so 0.456 displays "46%".
        /// </summary>
        public Text Value_Global;

        public Text Value_Left;

        public Text Value_Right;

        public Text Value_Front;

        public Text Value_Back;

        /// <summary>
        /// These show the same slider percentages as the Value texts.
        /// </summary>
        public Text FeedBackValue_Left;

        public Text FeedBackValue_Right;

        public Text FeedBackValue_Front;

        public Text FeedBackValue_Back;

        /// <summary>
        /// Its anchors are set each frame from the left, right, front and back sliders.
        /// </summary>
        public RectTransform Transform_AxisMaximalAmplitude;

        public RectTransform Transform_AxisCursor;

        /// <summary>
        /// A side shows "---" while the current modifier points to the opposite side.
        /// </summary>
        public Text Text_CurrentAngleFront;

        public Text Text_CurrentAngleBack;

        public Text Text_CurrentAngleLeft;

        public Text Text_CurrentAngleRight;

        public Text Text_MaxAngleFront;

        public Text Text_MaxAngleBack;

        public Text Text_MaxAngleLeft;

        public Text Text_MaxAngleRight;

        public GameObject OBJ_FlexibleModeSearching;

        public GameObject OBJ_FlexibleSensibilityModeSearching;

        public GameObject OBJ_FlexibleModeError;

        public GameObject OBJ_FlexibleModeFound;

        public Toggle Toggle_FlexibleMode;

        public Toggle Toggle_FlexibleModeSensibility;

        public Toggle Toggle_ManualMode;

        /// <summary>
        /// Made non-interactable during coroutine moves; on emergency stop element 1 is switched
        /// on, so the array then needs at least two entries.
        /// </summary>
        public Toggle[] Toggles_PlatformPositionControl;

        /// <summary>
        /// Every widget is null-checked, so a panel can leave any of them unassigned; nothing runs
        /// if the manager is missing.
        /// </summary>
        void Start()
        {
            if (MotionPlatform_Manager.IsNull())
                return;

            if (Slider_Global)
                Slider_Global.normalizedValue = MotionPlatform_Manager.GetController(targetPlatformType).plateformFactors.factor_Global;

            if (Slider_Left)
                Slider_Left.normalizedValue = MotionPlatform_Manager.GetController(targetPlatformType).plateformFactors.factor_Left;

            if (Slider_Right)
                Slider_Right.normalizedValue = MotionPlatform_Manager.GetController(targetPlatformType).plateformFactors.factor_Right;

            if (Slider_Front)
                Slider_Front.normalizedValue = MotionPlatform_Manager.GetController(targetPlatformType).plateformFactors.factor_Front;

            if (Slider_Back)
                Slider_Back.normalizedValue = MotionPlatform_Manager.GetController(targetPlatformType).plateformFactors.factor_Back;

            if (Toggle_FlexibleModeSensibility)
                Toggle_FlexibleModeSensibility.isOn = MotionPlatform_Manager.GetController(targetPlatformType).plateformFlexibleMode.IsUsingSensibility();

            if (Toggle_FlexibleMode)
                Toggle_FlexibleMode.isOn = MotionPlatform_Manager.GetController(targetPlatformType).plateformFlexibleMode.IsFlexibleModeActive();

            if (Toggle_ManualMode)
                Toggle_ManualMode.isOn = MotionPlatform_Manager.GetController(targetPlatformType).IsControllerByUser();
        }

        void Update()
        {
            if (MotionPlatform_Manager.IsNull())
                return;


            // While a coroutine moves the platform the sliders are not written back, so the
            // factors it sets are not overwritten this frame.
            if (!MotionPlatform_Manager.GetController(targetPlatformType).IsMovedByCoroutine())
            {
                if (Slider_Global)
                    MotionPlatform_Manager.GetController(targetPlatformType).plateformFactors.factor_Global = Slider_Global.normalizedValue;

                if (Slider_Left)
                    MotionPlatform_Manager.GetController(targetPlatformType).plateformFactors.factor_Left = Slider_Left.normalizedValue;

                if (Slider_Right)
                    MotionPlatform_Manager.GetController(targetPlatformType).plateformFactors.factor_Right = Slider_Right.normalizedValue;

                if (Slider_Front)
                    MotionPlatform_Manager.GetController(targetPlatformType).plateformFactors.factor_Front = Slider_Front.normalizedValue;

                if (Slider_Back)
                    MotionPlatform_Manager.GetController(targetPlatformType).plateformFactors.factor_Back = Slider_Back.normalizedValue;
            }

            // Each text reads its slider without a check, so an assigned text needs its slider
            // assigned too.
            if (Value_Global)
                Value_Global.text = (Slider_Global.normalizedValue * 100).ToString("F0") + "%";

            if (Value_Left)
                Value_Left.text = (Slider_Left.normalizedValue * 100).ToString("F0") + "%";

            if (Value_Right)
                Value_Right.text = (Slider_Right.normalizedValue * 100).ToString("F0") + "%";

            if (Value_Front)
                Value_Front.text = (Slider_Front.normalizedValue * 100).ToString("F0") + "%";

            if (Value_Back)
                Value_Back.text = (Slider_Back.normalizedValue * 100).ToString("F0") + "%";




            if (FeedBackValue_Left)
                FeedBackValue_Left.text = (Slider_Left.normalizedValue * 100).ToString("F0") + "%";

            if (FeedBackValue_Right)
                FeedBackValue_Right.text = (Slider_Right.normalizedValue * 100).ToString("F0") + "%";

            if (FeedBackValue_Front)
                FeedBackValue_Front.text = (Slider_Front.normalizedValue * 100).ToString("F0") + "%";

            if (FeedBackValue_Back)
                FeedBackValue_Back.text = (Slider_Back.normalizedValue * 100).ToString("F0") + "%";




            // A slider at 0 puts that edge at the centre 0.5, and at 1 at the panel edge: Left 0.4
            // gives anchorMin.x = 0.3 and Right 1 gives anchorMax.x = 1. Back drives the lower
            // edge and Front the upper one.
            if (Transform_AxisMaximalAmplitude)
                Transform_AxisMaximalAmplitude.anchorMin = new Vector2(

                    Mathf.Lerp(0.5f, 0f, Slider_Left.normalizedValue),
                    Mathf.Lerp(0.5f, 0f, Slider_Back.normalizedValue));

            if (Transform_AxisMaximalAmplitude)
                Transform_AxisMaximalAmplitude.anchorMax = new Vector2(

                    Mathf.Lerp(0.5f, 1f, Slider_Right.normalizedValue),
                    Mathf.Lerp(0.5f, 1f, Slider_Front.normalizedValue));


            // Reads the manager's current modifiers, not those of the targeted controller.
            Modifier _modifier = MotionPlatform_Manager.instance.GetCurrentModifiers();




            // The front limit is half the front-to-back amplitude times the front factor: factor
            // 0.8 with amplitude 30 gives 12.0, and pitch 0.5 shows 6.0. Negative pitch is shown
            // on the back side instead.
            float _frontAngle = MotionPlatform_Manager.GetController(targetPlatformType).plateformFactors.factor_Front * MotionPlatform_Manager.GetController(targetPlatformType).plateformSettings.AMPLITUDE_FRONT_TO_BACK / 2;
            if (Text_CurrentAngleFront)
                Text_CurrentAngleFront.text = _modifier.pitch >= 0 ? (_modifier.pitch * _frontAngle).ToString("F1") : "---";

            if (Text_MaxAngleFront)
                Text_MaxAngleFront.text = "/ " + _frontAngle.ToString("F1") + "°";




            // Uses the negated pitch, so pitch -0.5 shows as a positive back angle; at pitch 0
            // both sides show 0.0.
            float _backAngle = MotionPlatform_Manager.GetController(targetPlatformType).plateformFactors.factor_Back * MotionPlatform_Manager.GetController(targetPlatformType).plateformSettings.AMPLITUDE_FRONT_TO_BACK / 2;
            if (Text_CurrentAngleBack)
                Text_CurrentAngleBack.text = _modifier.pitch <= 0 ? (-_modifier.pitch * _backAngle).ToString("F1") : "---";

            if (Text_MaxAngleBack)
                Text_MaxAngleBack.text = "/ " + _backAngle.ToString("F1") + "°";




            // Positive roll is shown on the left side and negative roll on the right side, with
            // the same half-amplitude scaling.
            float _leftAngle = MotionPlatform_Manager.GetController(targetPlatformType).plateformFactors.factor_Left * MotionPlatform_Manager.GetController(targetPlatformType).plateformSettings.AMPLITUDE_LEFT_TO_RIGHT / 2;
            if (Text_CurrentAngleLeft)
                Text_CurrentAngleLeft.text = _modifier.roll >= 0 ? (_modifier.roll * _leftAngle).ToString("F1") : "---";

            if (Text_MaxAngleLeft)
                Text_MaxAngleLeft.text = "/ " + _leftAngle.ToString("F1") + "°";




            float _rightAngle = MotionPlatform_Manager.GetController(targetPlatformType).plateformFactors.factor_Right * MotionPlatform_Manager.GetController(targetPlatformType).plateformSettings.AMPLITUDE_LEFT_TO_RIGHT / 2;
            if (Text_CurrentAngleRight)
                Text_CurrentAngleRight.text = _modifier.roll <= 0 ? (-_modifier.roll * _rightAngle).ToString("F1") : "---";

            if (Text_MaxAngleRight)
                Text_MaxAngleRight.text = "/ " + _rightAngle.ToString("F1") + "°";



            // When not reading, exactly one of searching or error is shown, depending on
            // IsSearchingValid. While reading, both the sensibility-searching and found objects
            // are shown.
            if (OBJ_FlexibleModeSearching)
                OBJ_FlexibleModeSearching.SetActive(!KFORCE_Manager.instance.IsReading() && KFORCE_Manager.instance.IsSearchingValid());

            if (OBJ_FlexibleSensibilityModeSearching)
                OBJ_FlexibleSensibilityModeSearching.SetActive(KFORCE_Manager.instance.IsReading());

            if (OBJ_FlexibleModeError)
                OBJ_FlexibleModeError.SetActive(!KFORCE_Manager.instance.IsReading() && !KFORCE_Manager.instance.IsSearchingValid());

            if (OBJ_FlexibleModeFound)
                OBJ_FlexibleModeFound.SetActive(KFORCE_Manager.instance.IsReading());

            // Re-synced every frame, so the toggles always show the controller state. Setting isOn
            // notifies the toggle's listeners only when the value changes.
            if (Toggle_FlexibleModeSensibility)
                Toggle_FlexibleModeSensibility.isOn = MotionPlatform_Manager.GetController(targetPlatformType).plateformFlexibleMode.IsUsingSensibility();

            if (Toggle_FlexibleMode)
                Toggle_FlexibleMode.isOn = MotionPlatform_Manager.GetController(targetPlatformType).plateformFlexibleMode.IsFlexibleModeActive();

            if (Toggle_ManualMode)
                Toggle_ManualMode.isOn = MotionPlatform_Manager.GetController(targetPlatformType).IsControllerByUser();




            // Null entries are skipped; every assigned toggle is locked while a coroutine moves
            // the platform.
            foreach (var _toggle in Toggles_PlatformPositionControl)
                if (_toggle)
                    _toggle.interactable = !(MotionPlatform_Manager.GetController(targetPlatformType).IsMovedByCoroutine());

            // Switched on each frame while the emergency stop lasts.
            if (MotionPlatform_Manager.isEmergencyStop())
            {
                Toggles_PlatformPositionControl[1].isOn = true;
            }

        }

        /// <summary>
        /// Setting normalizedValue to its current value fires no onValueChanged, so listeners are
        /// invoked by hand with the slider's raw value and still run once.
        /// </summary>
        public void SetGlobalAmplitude(float value)
        {
            if (Slider_Global.normalizedValue == value)
                Slider_Global.onValueChanged.Invoke(Slider_Global.value);

            Slider_Global.normalizedValue = value;
        }

        public void SetFlexibleMode(bool flexibleMode)
        {
            MotionPlatform_Manager.GetController(targetPlatformType).plateformFlexibleMode.SetFlexibleMode(flexibleMode);
        }

        public void SetManualMode(bool manualMode)
        {
            MotionPlatform_Manager.GetController(targetPlatformType).SetControllerByUser(manualMode);
        }

        /// <summary>
        /// This method, CenterIt and RestoreIt act only when passed true, so switching a toggle off
        /// calls nothing.
        /// </summary>
        public void ParkIt(bool park)
        {
            if (park)
                MotionPlatform_Manager.GetController(targetPlatformType).CenterIt();
        }

        public void CenterIt(bool center)
        {
            if (center)
                MotionPlatform_Manager.GetController(targetPlatformType).CenterIt();
        }

        public void RestoreIt(bool restore)
        {
            if (restore)
                MotionPlatform_Manager.GetController(targetPlatformType).RestoreIt();
        }

        public void SetUsingSensibility(bool b)
        {
            MotionPlatform_Manager.GetController(targetPlatformType).plateformFlexibleMode.SetUsingSensibility(b);
        }

        /// <summary>
        /// Only true makes the targeted type the current controller; false does nothing.
        /// </summary>
        public void SetAsCurrentPlatformSystem(bool b)
        {
            if (b)
                MotionPlatform_Manager.SetCurrentController(targetPlatformType);
        }
    }
}
