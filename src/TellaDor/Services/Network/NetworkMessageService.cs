/*
 * Carries typed messages between stations over the engine's networking layer. Awake opens the
 * server, the client or both, as the station's mode asks, and reports whether the service is
 * ready. The other methods register handlers on the server or the single client, or send through
 * them. On the client, several handlers can share one message type: the engine gets one dispatcher
 * per type, which calls every entry in _clientHandlers for that type. Each registration returns an
 * id that removes just that entry.
 */
using System;
using System.Collections.Generic;
using TellaDor.Core;
using TellaDor.Services.Network.Messages;
using TellaDor.SimulatorModes;
using UnityEngine;
using UnityEngine.Networking;
using Zenject;

namespace TellaDor.Services.Network
{
    /// <summary>
    /// Connects the station on Awake, as its mode says: the simulation station listens and connects
    /// its own client to itself, the instructor station connects to the simulation station.
    /// </summary>
    public class NetworkMessageService : MonoService, INetworkMessageService
    {
        [Inject] private ISimulatorModes _simulatorModes = null;

        public string serverAddress = "localhost";
        public int serverPort = 7777;

        private NetworkClient _client;
        private int _lastHandlerId;
        /// <summary>
        /// Handlers per message type, as (id, delegate) pairs. A type is a key here only while it
        /// has at least one handler and its dispatcher is registered on the client.
        /// </summary>
        private readonly Dictionary<NetMessageType, List<KeyValuePair<int, NetworkMessageDelegate>>> _clientHandlers =
            new Dictionary<NetMessageType, List<KeyValuePair<int, NetworkMessageDelegate>>>();

        public override event ServiceReady OnServiceReady;
        public override event ServiceInitializationFailed OnServiceFailed;

        public override string ServiceName => "NetworkMessageService";

        private void Awake()
        {
            // The simulation station listens and then falls through to connect its own client. A
            // station in neither mode returns before any client exists and raises neither event.
            if (_simulatorModes.IsSimulationMode())
            {
                NetworkServer.Listen(serverPort);
            }
            else if (!_simulatorModes.IsInstructorMode())
            {
                return;
            }

            _client = new NetworkClient();
            _client.Connect(serverAddress, serverPort);
            // Readiness is judged right after Connect: if the client does not report itself
            // connected at this point, failure is raised and IsServiceReady stays false.
            if (!_client.isConnected)
            {
                OnServiceFailed?.Invoke(this);
                return;
            }

            IsServiceReady = true;
            OnServiceReady?.Invoke(this);
        }

        public void RegisterServerMessageHandler(NetMessageType type, NetworkMessageDelegate handler)
        {
            NetworkServer.RegisterHandler((short)type, handler);
        }

        public void UnRegisterServerMessageHandler(NetMessageType type)
        {
            NetworkServer.UnregisterHandler((short)type);
        }

        public void RegisterServerBroadcastOthers<T>(NetMessageType type) where T : BaseNetMessage, new()
        {
            NetworkServer.RegisterHandler((short)type, netMsg =>
            {
                T message = netMsg.ReadMessage<T>();
                foreach (NetworkConnection connection in NetworkServer.connections)
                {
                    // The sender gets nothing back; every other connection is sent the message as
                    // read here.
                    if (connection != netMsg.conn)
                    {
                        connection.Send((short)type, message);
                    }
                }
            });
        }

        public void ServerSendMessageToClient(NetworkConnection connection, NetMessageType type, BaseNetMessage message)
        {
            connection.Send((short)type, message);
        }

        public NetworkMessageID RegisterClientMessageHandler<T>(NetMessageType type, Action<BaseNetMessage> handler) where T : BaseNetMessage, new()
        {
            if (!_clientHandlers.TryGetValue(type, out List<KeyValuePair<int, NetworkMessageDelegate>> handlers))
            {
                handlers = new List<KeyValuePair<int, NetworkMessageDelegate>>();
                _clientHandlers[type] = handlers;
                _client.RegisterHandler((short)type, netMsg =>
                {
                    // Dispatch runs over a copy, so a handler that adds or removes handlers during
                    // the call does not change this loop.
                    foreach (KeyValuePair<int, NetworkMessageDelegate> h in handlers.ToArray())
                    {
                        h.Value(netMsg);
                    }
                });
            }

            // Ids come from a counter that is incremented before use, so the first id is 1. Each
            // wrapper reads the message as its own T before handing it on.
            handlers.Add(new KeyValuePair<int, NetworkMessageDelegate>(++_lastHandlerId, netMsg => handler(netMsg.ReadMessage<T>())));
            return new NetworkMessageID(type, _lastHandlerId);
        }

        public void UnRegisterClientMessageHandler(NetworkMessageID id)
        {
            if (!_clientHandlers.TryGetValue(id.Type, out List<KeyValuePair<int, NetworkMessageDelegate>> handlers))
            {
                return;
            }

            // Removing an unknown id does nothing. When the last handler of a type goes, its
            // dispatcher goes too, so a later registration installs a fresh one.
            handlers.RemoveAll(h => h.Key == id.Id);
            if (handlers.Count == 0)
            {
                _clientHandlers.Remove(id.Type);
                _client.UnregisterHandler((short)id.Type);
            }
        }

        public void ClientSendMessageToServer(NetMessageType type, BaseNetMessage message)
        {
            _client.Send((short)type, message);
        }
    }
}
