using PlayerIOClient.Internal;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using UnityEngine;

namespace PlayerIOClient
{
    public delegate void MessageReceivedEventHandler(object sender, Message e);

    public delegate void DisconnectEventHandler(object sender, string message);

    /// <summary>
    /// A connection to a room on a game server.
    /// </summary>
    public class Connection
    {
        private TcpSocket socket;
        private UWebSocket webSocket;
        private WebSocketReceiver receiver;
        private Callback<Connection> successCallback;
        private Callback<SocketError> socketErrorCallback;
        private Callback<PlayerIOError> errorCallback;
        private bool answered;
        private bool joined;

        /// <summary>
        /// Invoked for each message that the room sends.
        /// </summary>
        public event MessageReceivedEventHandler OnMessage;

        /// <summary>
        /// Invoked when the connection is gone.
        /// </summary>
        public event DisconnectEventHandler OnDisconnect;

        /// <summary>
        /// Connects at once and joins the room with the join key. A socket failure goes to
        /// socketErrorCallback, the server's refusal to errorCallback, and the joined connection to
        /// successCallback on the main thread.
        /// </summary>
        internal Connection(ApiChannel.ServerEndpoint endpoint, Converter<ApiChannel.ServerEndpoint, IPEndPoint> getIPEndpoint, string joinKey, Dictionary<string, string> joinData, Callback<Connection> successCallback, Callback<SocketError> socketErrorCallback, Callback<PlayerIOError> errorCallback, bool useSecureConnection)
        {
            this.successCallback = successCallback;
            this.socketErrorCallback = socketErrorCallback;
            this.errorCallback = errorCallback;
            var join = Message.Create("join", joinKey);
            if (joinData != null)
            {
                foreach (var entry in joinData)
                    join.Add(entry.Key, entry.Value);
            }

            if (Application.platform == RuntimePlatform.WebGLPlayer)
            {
                receiver = new WebSocketReceiver { Connection = this };
                webSocket = new UWebSocket(__PlayerIO_Util__.Get().gameObject, (useSecureConnection ? "wss://" : "ws://") + endpoint.Address + ":" + endpoint.Port);
                webSocket.OnOpen = delegate { Send(join); };
                webSocket.OnMessage = delegate(string message)
                {
                    var bytes = Convert.FromBase64String(message);
                    receiver.ReceivedBytes(bytes, 0, bytes.Length);
                };
                webSocket.OnError = delegate { };
                webSocket.OnClose = disconnected;
                webSocket.Connect();
                return;
            }

            var ip = getIPEndpoint(endpoint);
            if (ip == null)
            {
                socketErrorCallback(SocketError.HostNotFound);
                return;
            }
            var tcp = new Socket(ip.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
            tcp.BeginConnect(ip, delegate(IAsyncResult result)
            {
                try
                {
                    tcp.EndConnect(result);
                }
                catch (SocketException e)
                {
                    tcp.Close();
                    socketErrorCallback(e.SocketErrorCode);
                    return;
                }
                socket = new TcpSocket(tcp);
                socket.MessageReceived = delegate(TcpSocket s, Internal.Message message) { gotMessage(message); };
                socket.Disconnected = delegate(TcpSocket s) { disconnected(); };
                socket.SendProtocolSelection(Protocol.Binary);
                socket.Start();
                socket.Send((Internal.Message)join);
            }, null);
        }

        /// <summary>
        /// Sends a message to the room.
        /// </summary>
        public void Send(Message message)
        {
            if (webSocket == null)
            {
                socket.Send((Internal.Message)message);
                return;
            }
            using (var sender = new BinarySender())
            {
                receiver.Serializer.Serialize((Internal.Message)message, sender);
                webSocket.Send(Convert.ToBase64String(sender.GetBytes()));
            }
        }

        /// <summary>
        /// Leaves the room; OnDisconnect follows.
        /// </summary>
        public void Disconnect()
        {
            if (webSocket == null)
                socket.Disconnect();
            else
                webSocket.Close();
        }

        /// <summary>
        /// The first message is the server's answer to the join: true, or false with an error
        /// code and a message.
        /// </summary>
        private void gotMessage(Message message)
        {
            if (answered)
            {
                fire<Message>(delegate(Message m) { if (OnMessage != null) OnMessage(this, m); }, message);
                return;
            }
            answered = true;
            joined = message.GetBoolean(0);
            if (joined)
            {
                fire(successCallback, this);
            }
            else
            {
                errorCallback(new PlayerIOError((ErrorCode)message.GetInt(1), message.GetString(2)));
                Disconnect();
            }
        }

        /// <summary>
        /// A connection that closes before the server answered the join failed to connect.
        /// </summary>
        private void disconnected()
        {
            if (joined)
                fire<string>(delegate(string reason) { if (OnDisconnect != null) OnDisconnect(this, reason); }, "Disconnected");
            else if (!answered)
                socketErrorCallback(SocketError.ConnectionReset);
        }

        private void fire<T>(Callback<T> callback, T value)
        {
            __PlayerIO_WWW_UnityMessageQueue__.Enqueue(new __PlayerIO_WWW_UnityMessageQueue__.__PlayerIO_Util___UnityEvent__<T> { Callback = callback, Value = value });
        }

        /// <summary>
        /// Reads the message bytes that arrive over the page's WebSocket.
        /// </summary>
        private class WebSocketReceiver : MessageHandler
        {
            public BinaryMessageSerializer Serializer = new BinaryMessageSerializer();
            public Connection Connection;

            public override void GotMessage(Internal.Message message)
            {
                Connection.gotMessage(message);
            }

            public override void ReceivedBytes(byte[] buffer, int start, int count)
            {
                Serializer.Deserialize(buffer, start, count, this);
            }
        }
    }
}
