using UnityEngine;
using UnityEngine.UI;

namespace TellaDor.HUD
{
    /// <summary>
    /// The speed-mode lights, the retarder icon, the km/h icons and the target-speed readout.
    /// </summary>
    public class HDES_EH5000_AutoSpeedMode : MonoBehaviour, IHComponentDescriptor
    {
        public Image AutoCruise;
        public Image Off;
        public Image AutoRetard;
        public Image RetarderIcon;
        public Image[] KmPerHourIconsInPanel;
        public Text TargetSpeed;
    }
}
