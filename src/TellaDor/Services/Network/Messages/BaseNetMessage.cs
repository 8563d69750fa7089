/*
 * Base class for every message sent between stations, plus a message that carries no fields.
 */
using UnityEngine.Networking;

namespace TellaDor.Services.Network.Messages
{
    public abstract class BaseNetMessage : MessageBase
    {
    }

    public class EmptyNetMessage : BaseNetMessage
    {
    }
}
