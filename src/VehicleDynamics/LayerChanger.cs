using UnityEngine;

/// <summary>
/// The vehicle's colliders grouped by the layer they are put on.
/// </summary>
[Serializable]
public class LayerChanger
{
    public ColliderLayer[] otherLayers;
}

[Serializable]
public class ColliderLayer
{
    public Collider[] colliders;
}
