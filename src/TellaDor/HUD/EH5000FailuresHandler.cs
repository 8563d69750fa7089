/*
 * Tracks breakdowns written to the data bus and shows each one as a lamp: red when active, or
 * amber for a missing coolant signal, and white when clear. A failure flag is updated on every
 * Breakdown value, but the lamps are only redrawn while the ignition key is not -1. The 2 second
 * lamp test on key on lights every red lamp, then DisplayIndicators redraws the lamps from the
 * flags. While IsAnyFailure holds, the Caution coroutine flashes the caution lamp, and the shared
 * _Caution flag both marks a running flasher and tells it to stop. ApplyOnPanel also forwards dump
 * position updates to the base panel logic.
 */
using System.Collections;
using UnityEngine;
using VehicleDynamics;
using VehicleDynamics.Breakdown;

namespace TellaDor.HUD
{
    public class EH5000FailuresHandler : TruckPanelHandler
    {
        /// <summary>
        /// Last ignition key value seen. -1 is treated as key off, and the field starts there so
        /// that the first non -1 value starts the lamp test.
        /// </summary>
        private int _keyState = -1;

        private HDES_EH5000_Failures _descFailures;

        private bool _isEngineRunning;

        private bool _isCoolingLiquidFailure;
        private bool _isCoolingLiquidMissingSignal;
        private bool _LowMotorOilPreassure;
        private bool _isOilTemperatureFailure;
        private bool _isNoFuelFailure;
        
        /// <summary>
        /// Set by the HighMotorOilTemperature breakdown alongside _isOilTemperatureFailure, and
        /// drives the engineOverHeat lamp.
        /// </summary>
        private bool _isEngineFailure;

        private bool _isLowTransmissionOilTemperatureFailure;

        /// <summary>
        /// Only updated when the descriptor has a hydraulicOilTempHigh lamp. On panels without that
        /// lamp this stays false and never counts towards IsAnyFailure.
        /// </summary>
        private bool _isHighHydraulicOilTemperatureFailure;

        /// <summary>
        /// Set while a Caution coroutine is flashing. Setting it false makes the loop exit after
        /// its current 0.3 s wait, unless a new flasher stops it first.
        /// </summary>
        private bool _Caution;

        private bool _isInitialAnimation;

        private bool _cautionCoroutineRunning;

        /// <summary>
        /// Executed before Update Loop is Initialized on DataBusObject
        /// </summary>
        /// <param name="screen">Screen parent of this component</param>
        /// <param name="descriptor">Descriptor of component</param>
        public override void InitializeComponent(IHScreen screen, IHComponentDescriptor descriptor)
        {
            _descFailures = GetComponent<HDES_EH5000_Failures>();

            base.InitializeComponent(screen, descriptor);
        }

        /// <summary>
        /// Databus subscribe methods
        /// Here is where we can tell the handler what to look for in the databus
        /// </summary>
        protected override void SubscribeToBus()
        {
            base.SubscribeToBus();

            databus.SubscribeOnWriteValue(DataBusKey.Breakdown, OnVehicleBreakdown);
            databus.SubscribeOnChangeValue(DataBusKey.EngineRunning, IsEngineRunning);
            databus.SubscribeOnChangeValue(DataBusKey.IgnitionKey, IndicatorsAnimation);
        }

        /// <summary>
        /// Databus unsubscribe methods
        /// </summary>
        protected override void UnsubscribeToBus()
        {
            base.UnsubscribeToBus();

            databus.UnsubscribeOnWriteValue(DataBusKey.Breakdown, OnVehicleBreakdown);
            databus.UnsubscribeOnChangeValue(DataBusKey.EngineRunning, IsEngineRunning);
            databus.UnsubscribeOnChangeValue(DataBusKey.IgnitionKey, IndicatorsAnimation);
        }

        /// <summary>
        /// Executes when component gets initialized
        /// </summary>
        protected override void SetInitialValues()
        {
            base.SetInitialValues();
            // The engine is taken as off until the bus reports otherwise.
            IsEngineRunning(new DataBusObject(DataBusKey.EngineRunning, false));
            ForceDisplayIndicators(false);
        }

        protected override void ApplyOnPanel(DataBusObject dataBusObject)
        {
            // The panel is live when the engine runs, or when the key value is 0 with the engine
            // off. Any other key value with the engine off hides every sprite registered for the
            // id.
            if (_isEngineRunning || (_keyState == 0 && !_isEngineRunning))
            {
                // Of the incoming values, only DumpPosition is passed to the base logic, and only
                // when a sprite set exists for it.
                if (dataBusObject.Id == DataBusKey.DumpPosition && sprites.ContainsKey(dataBusObject.Id))
                {
                    base.ApplyOnPanel(dataBusObject);
                }

                if (IsAnyFailure() && !_Caution)
                {
                    // Stopping by name before starting means at most one Caution coroutine runs.
                    StopCoroutine(nameof(Caution));
                    StartCoroutine(nameof(Caution));
                }
                else
                {
                    _Caution = false;
                }
            }
            else
            {
                foreach (var item in sprites[dataBusObject.Id])
                {
                    SetActive(item, false);
                }
            }

        }
        /// <summary>
        /// True when the value is at least 0.05, so 0.04 gives false and 0.05 gives true.
        /// </summary>
        private bool DumpPosition(DataBusObject dataBusObject)
        {
            return (float)dataBusObject.Value >= 0.05f;
        }

        /// <summary>
        /// A move away from -1 starts the lamp test by name. A move back to -1 blanks the lamps,
        /// cancels the test and clears its flag.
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

        /// <summary>
        /// Redraws every lamp from the cached flags after the lamp test. The coolant group is
        /// three-way: red for the temperature failure, amber for the missing signal, and white only
        /// when neither is set. So both failures together light red and amber.
        /// </summary>
        private void DisplayIndicators(bool state)
        {
            SetActive(_descFailures.coolingLiquidOverheatingRed, _isCoolingLiquidFailure);
            SetActive(_descFailures.coolingLiquidOverheatingAmbar, _isCoolingLiquidMissingSignal);
            SetActive(_descFailures.coolingLiquidOverheatingWhite, !_isCoolingLiquidMissingSignal && !_isCoolingLiquidFailure);

            SetActive(_descFailures.oilPressureRed, _LowMotorOilPreassure);
            SetActive(_descFailures.oilPressureWhite, !_LowMotorOilPreassure);

            SetActive(_descFailures.oilTemperatureRed, _isOilTemperatureFailure);
            SetActive(_descFailures.oilTemperatureWhite, !_isOilTemperatureFailure);

            SetActive(_descFailures.fuelLevelRed, _isNoFuelFailure);
            SetActive(_descFailures.fuelLevelWhite, !_isNoFuelFailure);

            SetActive(_descFailures.engineOverHeat, _isEngineFailure);
            SetActive(_descFailures.transmissionOilPressureLow, _isLowTransmissionOilTemperatureFailure);
            if (_descFailures.hydraulicOilTempHigh != null) { SetActive(_descFailures.hydraulicOilTempHigh, _isHighHydraulicOilTemperatureFailure); }

            // The crawler tension lamp has no failure flag and simply follows state, so it is off
            // after the lamp test.
            if (_descFailures.crawlerTension != null) { SetActive(_descFailures.crawlerTension, state); }

            // The white hydraulic lamp is only set when the red one exists.
            if (_descFailures.hydraulicTempRed != null) { SetActive(_descFailures.hydraulicTempRed, _isHighHydraulicOilTemperatureFailure ); SetActive(_descFailures.hydraulicTempWhite, !_isHighHydraulicOilTemperatureFailure); }

            // With a failure and no flasher running, flashing starts. With no failure the flasher
            // stops and the caution light is set to state, which is false after the lamp test.
            if (IsAnyFailure() && !_Caution)
            {
                StopCoroutine(nameof(Caution));
                StartCoroutine(nameof(Caution));
            }
            else if (!IsAnyFailure())
            {
                _Caution = false;
                if (_descFailures.caution != null)
                {
                    SetActive(_descFailures.caution, state);
                }
            }
        }

        /// <summary>
        /// Used for the lamp test and for blanking. Each red lamp, plus the warning, caution,
        /// crawler and hydraulic lamps, follows state, while the white and amber lamps are always
        /// turned off. Groups whose lamp is missing from the descriptor are skipped.
        /// </summary>
        private void ForceDisplayIndicators(bool state)
        {
            if (_descFailures.coolingLiquidOverheatingRed != null)
            {
                SetActive(_descFailures.coolingLiquidOverheatingRed, state);
                SetActive(_descFailures.coolingLiquidOverheatingAmbar, false);
                SetActive(_descFailures.coolingLiquidOverheatingWhite, false);
            }

            if (_descFailures.oilPressureRed != null)
            {
                SetActive(_descFailures.oilPressureRed, state);
                SetActive(_descFailures.oilPressureWhite, false);
            }

            if (_descFailures.oilTemperatureRed != null)
            {
                SetActive(_descFailures.oilTemperatureRed, state);
                SetActive(_descFailures.oilTemperatureWhite, false);
            }

            if (_descFailures.fuelLevelRed != null)
            {
                SetActive(_descFailures.fuelLevelRed, state);
                SetActive(_descFailures.fuelLevelWhite, false);
            }

            if (_descFailures.warning != null) { SetActive(_descFailures.warning, state); }

            SetActive(_descFailures.engineOverHeat, state);
            SetActive(_descFailures.transmissionOilPressureLow, state);

            if (_descFailures.caution != null)
            {
                SetActive(_descFailures.caution, state);
            }

            _Caution = false;

            if (_descFailures.caution != null)
            {
                SetActive(_descFailures.caution, state);
            }

            if (_descFailures.hydraulicTempRed != null) { SetActive(_descFailures.hydraulicTempRed, state); SetActive(_descFailures.hydraulicTempWhite, false); }

            if (_descFailures.crawlerTension != null) { SetActive(_descFailures.crawlerTension, state); }

            if (_descFailures.hydraulicOilTempHigh != null) { SetActive(_descFailures.hydraulicOilTempHigh, state); }
        }

        private void IsEngineRunning(DataBusObject dataBusObject)
        {
            _isEngineRunning = (bool)dataBusObject.Value;
        }

        /// <summary>
        /// Values that are not a Breakdown are ignored. Each known id stores IsBrokenDown in its
        /// flag even with the key off, so the end of the lamp test shows failures that arrived in
        /// the meantime. Lamps are only changed directly while the key is not -1.
        /// </summary>
        private void OnVehicleBreakdown(DataBusObject dataBusObject)
        {
            if (dataBusObject.Value is Breakdown)
            {

                bool state = (dataBusObject.Value as Breakdown).IsBrokenDown;

                if ((dataBusObject.Value as Breakdown).Id == Id.HighCoolingLiquidTemperature)
                {
                    _isCoolingLiquidFailure = state;

                    if(_keyState != -1) { SetActive(_descFailures.coolingLiquidOverheatingRed, _isCoolingLiquidFailure); SetActive(_descFailures.coolingLiquidOverheatingWhite, !_isCoolingLiquidMissingSignal && !_isCoolingLiquidFailure); }

                }

                if ((dataBusObject.Value as Breakdown).Id == Id.MissingCoolingLiquidTemperatureFeedback)
                {
                    _isCoolingLiquidMissingSignal = state;

                    if (_keyState != -1)
                    {
                        SetActive(_descFailures.coolingLiquidOverheatingAmbar, _isCoolingLiquidMissingSignal);
                        SetActive(_descFailures.coolingLiquidOverheatingWhite, !_isCoolingLiquidMissingSignal && !_isCoolingLiquidFailure);
                    }
                }

                if ((dataBusObject.Value as Breakdown).Id == Id.LowMotorOilPreassure)
                {
                    _LowMotorOilPreassure = state;

                    if (_keyState != -1)
                    {
                        SetActive(_descFailures.oilPressureRed, _LowMotorOilPreassure);
                        SetActive(_descFailures.oilPressureWhite, !_LowMotorOilPreassure);
                    }
                }

                if ((dataBusObject.Value as Breakdown).Id == Id.HighMotorOilTemperature)
                {
                    _isOilTemperatureFailure = state;

                    if (_keyState != -1)
                    {
                        SetActive(_descFailures.oilTemperatureRed, _isOilTemperatureFailure);
                        SetActive(_descFailures.oilTemperatureWhite, !_isOilTemperatureFailure);
                    }
                }

                if ((dataBusObject.Value as Breakdown).Id == Id.NoFuel)
                {
                    _isNoFuelFailure = state;

                    if (_keyState != -1)
                    {                     
                        SetActive(_descFailures.fuelLevelRed, _isNoFuelFailure);
                        SetActive(_descFailures.fuelLevelWhite, !_isNoFuelFailure);
                    }
                }

                // The same HighMotorOilTemperature id also sets the engine failure flag, so one
                // breakdown lights both the oil temperature lamp and the engineOverHeat lamp.
                if ((dataBusObject.Value as Breakdown).Id == Id.HighMotorOilTemperature)
                {
                    _isEngineFailure = state;

                    if (_keyState != -1) 
                    {
                        SetActive(_descFailures.engineOverHeat, _isEngineFailure); 
                    }
                }

                if ((dataBusObject.Value as Breakdown).Id == Id.LowTransmissionOilTemperature)
                {
                    _isLowTransmissionOilTemperatureFailure = state;

                    if (_keyState != -1)
                    {
                        SetActive(_descFailures.transmissionOilPressureLow, _isLowTransmissionOilTemperatureFailure);
                    }
                }

                if ((dataBusObject.Value as Breakdown).Id == Id.HighHydraulicOilTemperature)
                {
                    if(_descFailures.hydraulicOilTempHigh != null)
                    {
                        _isHighHydraulicOilTemperatureFailure = state;

                        if (_keyState != -1)
                        {
                            SetActive(_descFailures.hydraulicOilTempHigh, _isHighHydraulicOilTemperatureFailure);
                        }
                    }
                }

                // Flashing starts only with the key on, after stopping a flasher still waiting out
                // its last 0.3 s. When failures clear, flashing stops, but the on-and-no-failure
                // case is left unchanged.
                if (IsAnyFailure() && !_Caution && _keyState != -1)
                {
                    StopCoroutine(nameof(Caution));
                    StartCoroutine(nameof(Caution));
                }
                else if (!IsAnyFailure())
                {
                    _Caution = false;
                }
            }
        }

        /// <summary>
        /// Returns false when the key is absent from the bus, and otherwise the stored value cast
        /// to bool.
        /// </summary>
        private bool ReadFlag(DataBusKey id)
        {
            return (databus.TryRead(id, out DataBusObject obj) && (bool)obj.Value);
        }

        /// <summary>
        /// Unlike the other inputs, the motor oil pressure flag is read from the bus on each call
        /// rather than cached in a field.
        /// </summary>
        private bool IsAnyFailure()
        {
            return _isEngineFailure
                || ReadFlag(DataBusKey.MotorOilPressure)
                || _isCoolingLiquidFailure
                || _LowMotorOilPreassure
                || _isOilTemperatureFailure
                || _isNoFuelFailure
                || _isLowTransmissionOilTemperatureFailure
                || _isHighHydraulicOilTemperatureFailure;
        }

        /// <summary>
        /// Turns the caution lamp off, marks itself running, then toggles the lamp every 0.3 s
        /// starting with on: on at 0 s, off at 0.3 s, on at 0.6 s. The flag is only checked after
        /// each wait. When the loop ends, the lamp is set to _Caution, which is false by then, so
        /// it ends off.
        /// </summary>
        private IEnumerator Caution()
        {
            bool lastStatus = false;

            if (_descFailures.caution != null){ SetActive(_descFailures.caution, false);}
            _Caution = true;

            while (_Caution)
            {
                lastStatus = !lastStatus;

                if (_descFailures.caution != null) { SetActive(_descFailures.caution, lastStatus); }
                yield return new WaitForSeconds(0.3f);
            }

            SetActive(_descFailures.caution, _Caution);
        }

        private void OnDestroy()
        {
            // Stops the flasher by name when the component is destroyed.
            StopCoroutine(nameof(Caution));
        }
    }
}
