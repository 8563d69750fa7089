using UnityEngine;

/// <summary>
/// The project's link between a vehicle and its physics: the extra transforms that the vehicle's
/// components read (the excavator takes its joints' direction transforms from
/// miscellaneousTransforms: 0 swing, 1 boom, 2 arm, 3 rear bucket) and the colliders grouped by
/// layer (the terrain service registers those of layerChanger.otherLayers[0] with the particles).
/// </summary>
public partial class VPPIntegration : MonoBehaviour
{
    public Transform[] miscellaneousTransforms;
    public LayerChanger layerChanger;
}
