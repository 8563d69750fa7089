using UnityEngine;

namespace TellaDor.Services.DeformableTerrains
{
    public partial class TerrainModifier
    {
        /// <summary>
        /// Unit vector of the cut direction in the modifier's local space.
        /// </summary>
        private Vector3 _cutDirectionVector;
        private Vector3 _velocity;
        private Vector3 _previousPosition;
    }
}
