/*
 * Shows a single grill drying icon from the GrillsDrying flag on the data bus. The flag is cached
 * on every change, but the icon is only updated while the engine runs, or while the key value is 0
 * with the engine off. It is never updated during the 2 second lamp test that starts when the key
 * leaves -1. The lamp test lights the icon and ends by showing the cached drying state.
 */
using System.Collections;
using UnityEngine;

namespace TellaDor.HUD
{
    public class EH5000GrillDryHandler : TruckPanelHandler
    {
        protected HDES_EH5000_GrillDry _descGrillDry;
        /// <summary>
        /// Last ignition key value seen. -1 is treated as key off, and the field starts there so
        /// that the first non -1 value starts the lamp test.
        /// </summary>
        private int _keyState = -1;

        private bool _isEngineRunning;

        private bool _isInitialAnimation;

        private bool _isGrillDrying;
        /// <summary>
        /// Executed before Update Loop is Initialized on DataBusObject
        /// </summary>
        /// <param name="screen">Screen parent of this component</param>
        /// <param name="descriptor">Descriptor of component</param>
        public override void InitializeComponent(IHScreen screen, IHComponentDescriptor descriptor)
        {
            _descGrillDry = GetComponent<HDES_EH5000_GrillDry>();
            base.InitializeComponent(screen, descriptor);

            _isGrillDrying = GetValue(DataBusKey.GrillsDrying, false);
            ForceDisplayIndicators(false);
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
            databus.SubscribeOnChangeValue(DataBusKey.GrillsDrying, UpdateIconInPanel);
        }

        /// <summary>
        /// Databus unsubscribe methods
        /// </summary>
        protected override void UnsubscribeToBus()
        {
            base.UnsubscribeToBus();

            databus.UnsubscribeOnChangeValue(DataBusKey.EngineRunning, IsEngineRunning);
            databus.UnsubscribeOnChangeValue(DataBusKey.IgnitionKey, IndicatorsAnimation);
            databus.UnsubscribeOnChangeValue(DataBusKey.GrillsDrying, UpdateIconInPanel);
        }

        protected void DisplayIndicators(bool state)
        {
            SetActive(_descGrillDry.GrillDry, state);      
        }

        protected void ForceDisplayIndicators(bool state)
        {
            SetActive(_descGrillDry.GrillDry, state);
            
        }

        /// <summary>
        /// A move away from -1 starts the lamp test by name. A move back to -1 hides the icon and
        /// cancels the test by name.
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
            // DisplayIndicators(false) hides the icon first, and the final line then shows the
            // cached drying state, so a change made during the lamp test is applied here.
            DisplayIndicators(false);
            _isInitialAnimation = false;
            SetActive(_descGrillDry.GrillDry, _isGrillDrying);
        }

        private void IsEngineRunning(DataBusObject dataBusObject)
        {
            _isEngineRunning = (bool)dataBusObject.Value;
        }

        private void UpdateIconInPanel(DataBusObject obj)
        {
            // Cached before the checks so that InitialAnimation can show it later.
            _isGrillDrying = (bool)obj.Value;

            // Example: key value 2 with the engine off fails this test, so the icon keeps its
            // current state until the engine runs.
            if (_isEngineRunning || (_keyState == 0 && !_isEngineRunning))
            {
                if (!_isInitialAnimation) 
                {
                    SetActive(_descGrillDry.GrillDry, _isGrillDrying);
                }
            }
        }

    }
}
