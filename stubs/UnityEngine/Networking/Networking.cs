// Stand-in for the engine's networking (UnityEngine.Networking): the server and its clients are
// connected inside one process, with no sockets. A client's Connect joins the server listening in
// this process on that port (whatever the address). A message sent is copied through its public
// fields, as the engine's serializer writes and reads them, and handed at once to the handler
// registered for its type at the other end.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine.Networking
{
    public delegate void NetworkMessageDelegate(NetworkMessage netMsg);

    public abstract class MessageBase
    {
    }

    public class NetworkMessage
    {
        public NetworkConnection conn;
        internal MessageBase Content;

        public TMsg ReadMessage<TMsg>() where TMsg : MessageBase, new() => (TMsg)Wire.Copy(Content);
    }

    /// <summary>One end of a connection: what is sent on it reaches the handlers of the other end.</summary>
    public class NetworkConnection
    {
        public int connectionId;
        internal NetworkConnection RemoteEnd;
        internal Dictionary<short, NetworkMessageDelegate> RemoteHandlers;

        public bool Send(short msgType, MessageBase msg)
        {
            if (!RemoteHandlers.TryGetValue(msgType, out NetworkMessageDelegate handler))
            {
                Debug.LogError("Unknown message ID " + msgType + " connId:" + RemoteEnd.connectionId);
                return false;
            }
            handler(new NetworkMessage { conn = RemoteEnd, Content = (MessageBase)Wire.Copy(msg) });
            return true;
        }
    }

    public static class NetworkServer
    {
        private static readonly Dictionary<short, NetworkMessageDelegate> Handlers = new Dictionary<short, NetworkMessageDelegate>();
        private static readonly List<NetworkConnection> Connections = new List<NetworkConnection>();
        private static int _port = -1;

        public static List<NetworkConnection> connections => Connections;

        /// <summary>Starts the server anew on the port: earlier connections and handlers are dropped.</summary>
        public static bool Listen(int serverPort)
        {
            Handlers.Clear();
            Connections.Clear();
            _port = serverPort;
            return true;
        }

        public static void RegisterHandler(short msgType, NetworkMessageDelegate handler) => Handlers[msgType] = handler;

        public static void UnregisterHandler(short msgType) => Handlers.Remove(msgType);

        internal static NetworkConnection Accept(NetworkClient client, int serverPort)
        {
            if (serverPort != _port)
            {
                return null;
            }
            var serverEnd = new NetworkConnection { connectionId = Connections.Count + 1, RemoteHandlers = client.Handlers };
            var clientEnd = new NetworkConnection { connectionId = serverEnd.connectionId, RemoteHandlers = Handlers, RemoteEnd = serverEnd };
            serverEnd.RemoteEnd = clientEnd;
            Connections.Add(serverEnd);
            return clientEnd;
        }
    }

    public class NetworkClient
    {
        internal readonly Dictionary<short, NetworkMessageDelegate> Handlers = new Dictionary<short, NetworkMessageDelegate>();

        public NetworkConnection connection { get; private set; }
        public bool isConnected => connection != null;

        public void Connect(string serverIp, int serverPort)
        {
            connection = NetworkServer.Accept(this, serverPort);
            if (connection == null)
            {
                Debug.LogError("Failed to connect to " + serverIp + ":" + serverPort);
            }
        }

        public void RegisterHandler(short msgType, NetworkMessageDelegate handler) => Handlers[msgType] = handler;

        public void UnregisterHandler(short msgType) => Handlers.Remove(msgType);

        public bool Send(short msgType, MessageBase msg)
        {
            if (connection == null)
            {
                Debug.LogError("NetworkClient Send when not connected to a server");
                return false;
            }
            return connection.Send(msgType, msg);
        }
    }

    /// <summary>The copy a message goes through on its way: public fields, arrays and nested objects.</summary>
    internal static class Wire
    {
        internal static object Copy(object value)
        {
            if (value == null)
            {
                return null;
            }
            Type type = value.GetType();
            if (type.IsPrimitive || type.IsEnum || value is string)
            {
                return value;
            }
            if (value is Array array)
            {
                Array copy = Array.CreateInstance(type.GetElementType(), array.Length);
                if (type.GetElementType().IsPrimitive)
                {
                    Array.Copy(array, copy, array.Length);
                }
                else
                {
                    for (int i = 0; i < array.Length; i++) copy.SetValue(Copy(array.GetValue(i)), i);
                }
                return copy;
            }
            object result = Activator.CreateInstance(type, true);
            foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public))
            {
                f.SetValue(result, Copy(f.GetValue(value)));
            }
            return result;
        }
    }
}
