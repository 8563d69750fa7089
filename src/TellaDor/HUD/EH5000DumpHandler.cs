/*
 * Lights two dump indicators, the hoist light and the dump-up light, from the floating mode flag
 * and the automatic gear on the data bus. Both values are cached on every change, but the lights
 * are only redrawn while the ignition key is not -1 and the 2 second lamp test is not running. The
 * lamp test shows both lights, then DisplayIndicators redraws them from the cached values. The
 * hoist light needs both not floating and a gear other than N; dump-up needs only not floating.
 */
using System.Collections;
using UnityEngine;
using VehicleDynamics;

namespace TellaDor.HUD
{
    public class EH5000DumpHandler : TruckPanelHandler
    {
        protected HDES_EH5000_Dump _descDump;

        private int _keyState = -1;

        private bool _isEngineRunning;

        private bool _isInitialAnimation;

        /// <summary>
        /// Cached even while the panel is frozen, so that the end of the lamp test uses the latest
        /// value.
        /// </summary>
        private bool _isInFloatingMode;

        private GearboxAutomaticGear _gear;

        private const int _dumpUpAction = 394;
        /// <summary>
        /// Executed before Update Loop is Initialized on DataBusObject
        /// </summary>
        /// <param name="screen">Screen parent of this component</param>
        /// <param name="descriptor">Descriptor of component</param>
        public override void InitializeComponent(IHScreen screen, IHComponentDescriptor descriptor)
        {
            _descDump = GetComponent<HDES_EH5000_Dump>();

            base.InitializeComponent(screen, descriptor);

            ForceDisplayIndicators(false);

            _isInFloatingMode = GetValue(DataBusKey.FloatingMode, false);
        }

        /// <summary>
        /// Databus subscribe methods
        /// Here is where we can tell the handler what to look for in the databus
        /// </summary>
        protected override void SubscribeToBus()
        {
            base.SubscribeToBus();

            databus.SubscribeOnChangeValue(DataBusKey.EngineRunning, IsEngineRunning);
            databus.SubscribeOnChangeValue(DataBusKey.IgnitionKey, IndicatorsAnimation);
            databus.SubscribeOnChangeValue(DataBusKey.FloatingMode, UpdateModeInPanelByMode);
            databus.SubscribeOnChangeValue(DataBusKey.AutomaticGear, UpdateModeInPanelBySpeed);
        }

        /// <summary>
        /// Databus unsubscribe methods
        /// </summary>
        protected override void UnsubscribeToBus()
        {
            base.UnsubscribeToBus();

            databus.UnsubscribeOnChangeValue(DataBusKey.EngineRunning, IsEngineRunning);
            databus.UnsubscribeOnChangeValue(DataBusKey.IgnitionKey, IndicatorsAnimation);
            databus.UnsubscribeOnChangeValue(DataBusKey.FloatingMode, UpdateModeInPanelByMode);
            databus.UnsubscribeOnChangeValue(DataBusKey.AutomaticGear, UpdateModeInPanelBySpeed);
        }

        /// <summary>
        /// The state argument has no effect; both lights come from _isInFloatingMode and _gear.
        /// Example: not floating with gear N lights dump-up but leaves the hoist light off.
        /// </summary>
        protected void DisplayIndicators(bool state)
        {
            SetActive(_descDump.HoistLightDumpNotFloating, !_isInFloatingMode && _gear != GearboxAutomaticGear.N);
            SetActive(_descDump.DumpUp, !_isInFloatingMode);
        }

        protected void ForceDisplayIndicators(bool state)
        {
            SetActive(_descDump.HoistLightDumpNotFloating, state);
            SetActive(_descDump.DumpUp, state);
        }

        /// <summary>
        /// A move away from key -1 starts the lamp test by name. A move back to -1 hides both
        /// lights and cancels the test by name, so that it cannot relight them later.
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
            DisplayIndicators(false);
            _isInitialAnimation = false;
        }

        private void IsEngineRunning(DataBusObject dataBusObject)
        {
            _isEngineRunning = (bool)dataBusObject.Value;
        }

        private void UpdateModeInPanelByMode(DataBusObject dataBusObject)
        {
            // Cached before the guard so that a change made during the lamp test or with the key
            // off still reaches DisplayIndicators.
            _isInFloatingMode = (bool)dataBusObject.Value;
            if (_keyState == -1 || _isInitialAnimation)
            {
                return;
            }

            SetActive(_descDump.HoistLightDumpNotFloating, !_isInFloatingMode && _gear != GearboxAutomaticGear.N);
            SetActive(_descDump.DumpUp, !_isInFloatingMode);
        }

        private void UpdateModeInPanelBySpeed(DataBusObject dataBusObject)
        {
            _gear = (GearboxAutomaticGear)dataBusObject.Value;

            if (_keyState == -1 || _isInitialAnimation)
            {
                return;
            }

            // Only the hoist light depends on the gear, so the dump-up light is left alone here.
            SetActive(_descDump.HoistLightDumpNotFloating, !_isInFloatingMode && _gear != GearboxAutomaticGear.N);
        }
    }
}
