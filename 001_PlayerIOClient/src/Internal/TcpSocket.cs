/*
 * Receives from a connected socket one read at a time into a fixed 8192-byte buffer. Each read
 * goes to ReceivedBytes, and the next receive starts only after that returns, so bytes are handled
 * in order. Sends block and are serialized under a lock. A failed send, a zero-byte or failed
 * read, or an exception while handling input ends in Disconnect, which shuts down and fires
 * Disconnected once.
 */
using System;
using System.Net.Sockets;

namespace PlayerIOClient.Internal
{
    /// <summary>
    /// A socket over TCP: what arrives goes through SocketBase, and each whole message and the
    /// disconnect are handed on from the socket's own thread.
    /// </summary>
    class TcpSocket : SocketBase
    {
        private Socket socket;
        private string id;
        private byte[] buffer = new byte[8192];
        private bool disconnected;

        public Action<TcpSocket, Message> MessageReceived;
        public Action<TcpSocket> Disconnected;

        public TcpSocket(Socket socket)
        {
            this.socket = socket;
            id = socket.RemoteEndPoint.ToString();
            // Turns off Nagle's delay so small messages go out at once.
            socket.NoDelay = true;
        }

        public override string ID
        {
            get { return id; }
        }

        /// <summary>
        /// Starts receiving; set the handlers first.
        /// </summary>
        public void Start()
        {
            try
            {
                socket.BeginReceive(buffer, 0, buffer.Length, SocketFlags.None, received, null);
            }
            catch (Exception)
            {
                Disconnect();
            }
        }

        private void received(IAsyncResult result)
        {
            int count;
            try
            {
                count = socket.EndReceive(result);
            }
            catch (Exception)
            {
                // A failed receive is treated like a closed connection.
                count = 0;
            }
            if (count <= 0)
            {
                Disconnect();
                return;
            }
            DataCounter.Received(count, 0);
            try
            {
                ReceivedBytes(buffer, 0, count);
            }
            catch (Exception e)
            {
                LogWarn("Unhandled exception while reading from client@" + ID + ", disconnecting.", e);
                Disconnect();
                return;
            }
            // No new receive after Disconnect, including one called from a message handler.
            if (!disconnected)
                Start();
        }

        public override void SendBytes(byte[] bytes)
        {
            SendBytes(bytes, 0, bytes.Length);
        }

        public override void SendBytes(byte[] bytes, int start, int count)
        {
            try
            {
                // The receive buffer serves only as the monitor here; holding it keeps concurrent
                // sends from interleaving their bytes.
                lock (buffer)
                    socket.Send(bytes, start, count, SocketFlags.None);
                DataCounter.Sent(count, 0);
            }
            catch (Exception)
            {
                Disconnect();
            }
        }

        public override void Disconnect()
        {
            lock (buffer)
            {
                // Only the first call gets past this check, and the check shares the send lock.
                if (disconnected)
                    return;
                disconnected = true;
            }
            try
            {
                // Shutdown can throw when the peer is already gone; that is ignored so Close still
                // runs.
                socket.Shutdown(SocketShutdown.Both);
            }
            catch (Exception)
            {
            }
            socket.Close();
            if (Disconnected != null)
                Disconnected(this);
        }

        public override void GotMessage(Message message)
        {
            if (MessageReceived != null)
                MessageReceived(this, message);
        }
    }
}
