using Obi;
using UnityEngine;

namespace TellaDor.Services.DeformableTerrains
{
    /// <summary>
    /// Stand-in: draws the deformable terrain and, with visual merge, blends touching particles into
    /// it. Drawing is the engine's part, so this keeps the settings that the terrain reads and draws
    /// nothing.
    /// </summary>
    public class TerrainRenderer : MonoBehaviour
    {
        public bool enableVisualMerge = false;
        public float visualMergeDistance = 0.05f;

        public void NotifyParticlesImpact(ObiSolver obiSolver, Manager.ContactData[] contactData, int[] contactIndices, int start, int end)
        {
        }
    }
}
