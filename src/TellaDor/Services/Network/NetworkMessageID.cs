namespace TellaDor.Services.Network
{
    /// <summary>
    /// Names one client handler registration, so that it can be removed without touching the other
    /// handlers of the same message type.
    /// </summary>
    public struct NetworkMessageID
    {
        public NetMessageType Type;
        public int Id;

        public NetworkMessageID(NetMessageType type, int id)
        {
            Type = type;
            Id = id;
        }
    }
}
