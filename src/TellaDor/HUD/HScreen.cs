using UnityEngine;

namespace TellaDor.HUD
{
    /// <summary>
    /// The start of a panel: at Start it finds the handlers under it, each with the descriptor on its
    /// game object, and initializes them with its data bus.
    /// </summary>
    public class HScreen : MonoBehaviour, IHScreen
    {
        public DataBus DataBus { get; } = new DataBus();

        private void Start()
        {
            foreach (TruckPanelHandler handler in GetComponentsInChildren<TruckPanelHandler>(true))
            {
                handler.InitializeComponent(this, handler.GetComponent<IHComponentDescriptor>());
            }
        }
    }
}
