using UnityEngine;
using UnityEngine.UI;

namespace TellaDor.HUD
{
    /// <summary>
    /// The grille-drying light.
    /// </summary>
    public class HDES_EH5000_GrillDry : MonoBehaviour, IHComponentDescriptor
    {
        public Image GrillDry;
    }
}
