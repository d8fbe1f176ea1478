/*
 * Warnings go to Unity's log with the exception appended, and DataCounter keeps process-wide byte
 * and message totals.
 */
using System;
using System.Threading;

namespace PlayerIOClient.Internal
{
    abstract class Logable
    {
        internal void LogWarn(string message, Exception e)
        {
            UnityEngine.Debug.LogWarning(message + " " + e);
        }
    }

    /// <summary>
    /// Counts the bytes and messages sent and received by every socket.
    /// </summary>
    static class DataCounter
    {
        private static long bytesSent, messagesSent, bytesReceived, messagesReceived;

        public static void Sent(long bytes, long messages)
        {
            // Interlocked because sockets add to these totals from their own threads; TcpSocket
            // passes only bytes, with 0 messages.
            Interlocked.Add(ref bytesSent, bytes);
            Interlocked.Add(ref messagesSent, messages);
        }

        public static void Received(long bytes, long messages)
        {
            Interlocked.Add(ref bytesReceived, bytes);
            Interlocked.Add(ref messagesReceived, messages);
        }
    }
}
