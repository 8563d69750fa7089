using UnityEngine;
using UnityEngine.UI;

namespace TellaDor.HUD
{
    /// <summary>
    /// The failure lights and the caution light. Warning, caution, crawler tension and the hydraulic
    /// lights are optional and may stay empty.
    /// </summary>
    public class HDES_EH5000_Failures : MonoBehaviour, IHComponentDescriptor
    {
        public Image coolingLiquidOverheatingRed;
        public Image coolingLiquidOverheatingAmbar;
        public Image coolingLiquidOverheatingWhite;
        public Image oilPressureRed;
        public Image oilPressureWhite;
        public Image oilTemperatureRed;
        public Image oilTemperatureWhite;
        public Image fuelLevelRed;
        public Image fuelLevelWhite;
        public Image warning;
        public Image engineOverHeat;
        public Image transmissionOilPressureLow;
        public Image caution;
        public Image hydraulicTempRed;
        public Image hydraulicTempWhite;
        public Image crawlerTension;
        public Image hydraulicOilTempHigh;
    }
}
