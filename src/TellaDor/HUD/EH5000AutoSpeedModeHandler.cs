/*
 * Drives the auto speed mode panel from data bus change callbacks: three mode images (cruise, off,
 * retarder), a retarder icon, a target speed text and a set of km/h icons. The ignition key value
 * decides whether the panel is live. Leaving the value -1 runs a 2 second lamp test, and returning
 * to -1 blanks the panel. Mode changes are dropped while the key is -1 or the lamp test runs, and
 * the lamp test ends by replaying the current mode from the bus. _isAutoRetarderMode and
 * _isSpeedSetActive are shared so that the retarder icon lights only when both hold.
 */
using System.Collections;
using UnityEngine;
using VehiclePhysics.Specialized;
using UnityEngine.UI;

namespace TellaDor.HUD
{
    public class EH5000AutoSpeedModeHandler : TruckPanelHandler
    {
        /// <summary>
        /// Last ignition key value seen. -1 is the value treated as key off, and the field starts
        /// there so that the first non -1 value starts the lamp test.
        /// </summary>
        private int _keyState = -1;

        private HDES_EH5000_AutoSpeedMode _descAutoSpeedMode;

        private bool _isEngineRunning;

        /// <summary>
        /// True while InitialAnimation holds the lamp test on screen; SetSpeedModeInPanel drops
        /// updates while it is set.
        /// </summary>
        private bool _isInitialAnimation;

        private bool _isSpeedSetActive;

        /// <summary>
        /// Set by SetSpeedModeInPanel when the mode is Retarder, and combined with
        /// _isSpeedSetActive to drive the retarder icon.
        /// </summary>
        private bool _isAutoRetarderMode;

        /// <summary>
        /// Executed before Update Loop is Initialized on DataBusObject
        /// </summary>
        /// <param name="screen">Screen parent of this component</param>
        /// <param name="descriptor">Descriptor of component</param>
        public override void InitializeComponent(IHScreen screen, IHComponentDescriptor descriptor)
        {
            _descAutoSpeedMode = GetComponent<HDES_EH5000_AutoSpeedMode>();

            base.InitializeComponent(screen, descriptor);

            _isSpeedSetActive = GetValue(DataBusKey.IsSpeedSetActive, false);
        }

        /// <summary>
        ///Initialize DictionaryOfDictionnary of Sprites
        /// </summary>
        protected override void InitDict()
        {
            base.InitDict();
        }

        /// <summary>
        /// Databus subscribe methods
        /// Here is where we can tell the handler what to look for in the databus
        /// </summary>
        protected override void SubscribeToBus()
        {
            base.SubscribeToBus();

            databus.SubscribeOnChangeValue(DataBusKey.IgnitionKey, IndicatorsAnimation);
            databus.SubscribeOnChangeValue(DataBusKey.EngineRunning, IsEngineRunning);
            databus.SubscribeOnChangeValue(DataBusKey.AutoSpeedMode, SetSpeedModeInPanel);
            databus.SubscribeOnChangeValue(DataBusKey.IsSpeedSetActive, IsSpeedSetActive);
            databus.SubscribeOnChangeValue(DataBusKey.TargetSpeedInKmH, SetTargetSpeedInPanel);
        }

        /// <summary>
        /// Databus unsubscribe methods
        /// </summary>
        protected override void UnsubscribeToBus()
        {
            base.UnsubscribeToBus();

            databus.UnsubscribeOnChangeValue(DataBusKey.IgnitionKey, IndicatorsAnimation);
            databus.UnsubscribeOnChangeValue(DataBusKey.EngineRunning, IsEngineRunning);
            databus.UnsubscribeOnChangeValue(DataBusKey.AutoSpeedMode, SetSpeedModeInPanel);
            databus.UnsubscribeOnChangeValue(DataBusKey.IsSpeedSetActive, IsSpeedSetActive);
            databus.UnsubscribeOnChangeValue(DataBusKey.TargetSpeedInKmH, SetTargetSpeedInPanel);
        }

        /// <summary>
        /// Executes when component gets initialized
        /// </summary>
        protected override void SetInitialValues()
        {
            base.SetInitialValues();
            // The panel starts blank, because ForceDisplayIndicators(false) hides every indicator
            // it touches, including the Off image and the km/h icons.
            ForceDisplayIndicators(false);
        }

        /// <summary>
        /// Shows the live state after the lamp test and is called with false. The mode images are
        /// hidden, then SetSpeedModeInPanel relights the one matching the bus value (0 if absent).
        /// The km/h icons take the opposite of state, so they are shown for false, and the target
        /// speed follows state.
        /// </summary>
        private void DisplayIndicators(bool state)
        {
            SetActive(_descAutoSpeedMode.AutoCruise, state);
            SetActive(_descAutoSpeedMode.Off, state);
            SetActive(_descAutoSpeedMode.AutoRetard, state);
            SetActive(_descAutoSpeedMode.RetarderIcon, _isAutoRetarderMode && _isSpeedSetActive);

            // This relies on InitialAnimation clearing _isInitialAnimation before calling here;
            // otherwise SetSpeedModeInPanel would return early and leave every mode image hidden.
            SetSpeedModeInPanel(new DataBusObject(DataBusKey.AutoSpeedMode, GetValue<int>(DataBusKey.AutoSpeedMode, 0)));

            foreach (var item in _descAutoSpeedMode.KmPerHourIconsInPanel)
            {
                SetActive(item, !state);
            }

            if (_descAutoSpeedMode.TargetSpeed != null)
            {
                SetActive(_descAutoSpeedMode.TargetSpeed, state);
            }
        }

        /// <summary>
        /// Lamp test pattern: with true, the Off image, retarder icon, km/h icons and target speed
        /// light, while AutoCruise and AutoRetard stay hidden whatever state is.
        /// </summary>
        private void ForceDisplayIndicators(bool state)
        {
            SetActive(_descAutoSpeedMode.AutoCruise, false);
            SetActive(_descAutoSpeedMode.Off, state);
            SetActive(_descAutoSpeedMode.AutoRetard, false);
            SetActive(_descAutoSpeedMode.RetarderIcon, state);

            foreach (var item in _descAutoSpeedMode.KmPerHourIconsInPanel)
            {
                SetActive(item, state);
            }

            if (_descAutoSpeedMode.TargetSpeed != null)
            {
                SetActive(_descAutoSpeedMode.TargetSpeed, state);
            }
        }

        /// <summary>
        /// A move away from -1 starts the lamp test by name, so that StopCoroutine by name can
        /// cancel it. A move back to -1 blanks the panel and cancels the test. A change between two
        /// non -1 values only updates _keyState.
        /// </summary>
        private void IndicatorsAnimation(DataBusObject dataBusObject)
        {
            if (_keyState == -1)
            {
                _keyState = (int)dataBusObject.Value;

                if (_keyState != -1)
                {
                    StartCoroutine(nameof(InitialAnimation), 2f);
                }
            }
            else if (_keyState != -1)
            {
                _keyState = (int)dataBusObject.Value;

                if (_keyState == -1)
                {
                    ForceDisplayIndicators(false);
                    StopCoroutine(nameof(InitialAnimation));
                    _isInitialAnimation = false;
                }
            }
        }

        private IEnumerator InitialAnimation(float seconds)
        {
            _isInitialAnimation = true;
            ForceDisplayIndicators(true);
            yield return new WaitForSeconds(seconds);
            _isInitialAnimation = false;
            DisplayIndicators(false);
        }

        private void IsEngineRunning(DataBusObject dataBusObject)
        {
            _isEngineRunning = (bool)dataBusObject.Value;
        }

        private void SetSpeedModeInPanel(DataBusObject dataBusObject)
        {
            // The lamp test replays the current mode when it ends, so changes dropped here are not
            // lost.
            if (_keyState == -1 || _isInitialAnimation)
            {
                return;
            }

            // Only the first lit image found is turned off, which leaves the new mode image as the
            // only one lit.
            if (ActiveImage() != null)
            {
                SetActive(ActiveImage(), false);
            }

            VPDieselElectricController.AutoSpeedMode speedMode = (VPDieselElectricController.AutoSpeedMode)dataBusObject.Value;

            // Updated before the switch so that CheckAutoRetardedActive below sees the new mode.
            _isAutoRetarderMode = speedMode == VPDieselElectricController.AutoSpeedMode.Retarder;

            switch (speedMode)
            {
                case VPDieselElectricController.AutoSpeedMode.Retarder:
                    SetActive(_descAutoSpeedMode.AutoRetard, true);
                    break;
                case VPDieselElectricController.AutoSpeedMode.Off:
                    SetActive(_descAutoSpeedMode.Off, true);
                    break;
                case VPDieselElectricController.AutoSpeedMode.Cruise:
                    SetActive(_descAutoSpeedMode.AutoCruise, true);
                    break;
                // A value outside the three modes leaves no mode image lit.
                default:
                    break;
            }

            CheckAutoRetardedActive();
        }

        /// <summary>
        /// Treats an image as lit when its colour alpha is exactly 1, checking cruise, then off,
        /// then retarder, and returns null when none is lit.
        /// </summary>
        private Image ActiveImage()
        {
            if (_descAutoSpeedMode.AutoCruise.color.a == 1f)
            {
                return _descAutoSpeedMode.AutoCruise;
            }
            if (_descAutoSpeedMode.Off.color.a == 1f)
            {
                return _descAutoSpeedMode.Off;
            }
            if (_descAutoSpeedMode.AutoRetard.color.a == 1f)
            {
                return _descAutoSpeedMode.AutoRetard;
            }
            return null;
        }

        private void setDefaultSpeedModeInPanel()
        {
            SetActive(_descAutoSpeedMode.AutoRetard, false);
            SetActive(_descAutoSpeedMode.Off, true);
            SetActive(_descAutoSpeedMode.AutoCruise, false);
        }

        private void SetTargetSpeedInPanel(DataBusObject dataBusObject)
        {
            SetActive(_descAutoSpeedMode.TargetSpeed, _isSpeedSetActive);
            // The speed is floored, so 27.9 shows as "27". With no speed set the text reads "00".
            // Unlike mode changes, this runs whatever the key state is.
            _descAutoSpeedMode.TargetSpeed.text = _isSpeedSetActive ? Mathf.FloorToInt((float)dataBusObject.Value).ToString() : "00";
        }
        
        private void IsSpeedSetActive(DataBusObject dataBusObject)
        {
            _isSpeedSetActive = (bool)dataBusObject.Value;
            SetActive(_descAutoSpeedMode.TargetSpeed, _isSpeedSetActive);
            // The retarder icon also depends on the speed set flag, so it is rechecked here.
            CheckAutoRetardedActive();
        }

        private void CheckAutoRetardedActive()
        {
            SetActive(_descAutoSpeedMode.RetarderIcon, _isSpeedSetActive && _isAutoRetarderMode);
        }
    }
}
