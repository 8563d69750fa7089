using System;
using TellaDor.Services.Network.Messages;
using UnityEngine.Networking;

namespace TellaDor.Services.Network
{
    /// <summary>
    /// Carries messages between stations: the simulation station hosts the server and its own client,
    /// the other stations are clients.
    /// </summary>
    public interface INetworkMessageService
    {
        void RegisterServerMessageHandler(NetMessageType type, NetworkMessageDelegate handler);
        void UnRegisterServerMessageHandler(NetMessageType type);

        /// <summary>
        /// The server relays each message of this type to every client but the one that sent it.
        /// </summary>
        void RegisterServerBroadcastOthers<T>(NetMessageType type) where T : BaseNetMessage, new();

        void ServerSendMessageToClient(NetworkConnection connection, NetMessageType type, BaseNetMessage message);

        NetworkMessageID RegisterClientMessageHandler<T>(NetMessageType type, Action<BaseNetMessage> handler) where T : BaseNetMessage, new();
        void UnRegisterClientMessageHandler(NetworkMessageID id);

        void ClientSendMessageToServer(NetMessageType type, BaseNetMessage message);
    }
}
