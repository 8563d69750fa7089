using UnityEngine;

namespace TellaDor.Services.DeformableTerrains
{
    public partial class ParticleMerger
    {
        /// <summary>
        /// World position of the terrain, taken when the merger is made.
        /// </summary>
        private Vector3 _terrainPosition;
    }
}
