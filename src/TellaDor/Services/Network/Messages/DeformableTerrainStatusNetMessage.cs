namespace TellaDor.Services.Network.Messages
{
    public class DeformableTerrainStatusNetMessage : BaseNetMessage
    {
        public DeformableTerrainStatusData Data;
    }

    /// <summary>
    /// Modified terrain vertices, each packed as vertex index, terrain id and height in thousandths.
    /// </summary>
    public class DeformableTerrainStatusData
    {
        public int[] VertexesCompressed;
    }
}
