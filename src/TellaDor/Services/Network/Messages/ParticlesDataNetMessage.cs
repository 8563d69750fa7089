using DeformableTerrainSystem;

namespace TellaDor.Services.Network.Messages
{
    public class ParticlesDataNetMessage : BaseNetMessage
    {
        public ParticlesData Data;
    }

    /// <summary>
    /// The loose-material particles of one moment, packed by TransformDataCompressor.
    /// </summary>
    public class ParticlesData
    {
        public TransformDataCompressor.CompressedTransformsData[] transformsData;
        public TransformDataCompressor.PositionTransformDataCorrector[] positionCorrector;
        public float timeStamp;
    }
}
