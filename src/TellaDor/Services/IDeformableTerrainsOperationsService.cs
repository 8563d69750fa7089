using TellaDor.Services.DeformableTerrains;

namespace TellaDor.Services
{
    /// <summary>
    /// The deformable terrain service as the scene sees it: started and ended by the orchestrator,
    /// and given the scene's terrains and terrain modifiers by their wrappers.
    /// </summary>
    public interface IDeformableTerrainsOperationsService
    {
        void InitializeInScene(IExerciseConfiguration exerciseConfiguration);
        void FinalizeInScene();

        void RegisterTerrain(DeformableTerrain terrain);
        void RegisterTerrainModifier(TerrainModifier modifier);
        void UnregisterTerrain(DeformableTerrain terrain);
        void UnregisterTerrainModifier(TerrainModifier modifier);
    }
}
