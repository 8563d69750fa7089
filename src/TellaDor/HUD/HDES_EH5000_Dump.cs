using UnityEngine;
using UnityEngine.UI;

namespace TellaDor.HUD
{
    /// <summary>
    /// The hoist and dump-up lights.
    /// </summary>
    public class HDES_EH5000_Dump : MonoBehaviour, IHComponentDescriptor
    {
        public Image HoistLightDumpNotFloating;
        public Image DumpUp;
    }
}
