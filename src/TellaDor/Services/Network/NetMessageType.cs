namespace TellaDor.Services.Network
{
    /// <summary>
    /// Message types carried between stations. Values start above the engine's own message types.
    /// </summary>
    public enum NetMessageType : short
    {
        DEFORMABLEMESH_INITIALSTATUS = 100,
        DEFORMABLEMESH_TILEMODIFIED,
        PARTICLES_DATA_RESPONSE
    }
}
