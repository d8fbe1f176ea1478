/*
 * Base class for receivers of raw bytes and decoded messages. SafeFireGotMessage counts each
 * delivered message and logs, rather than rethrows, any exception from GotMessage.
 */
using System;

namespace PlayerIOClient.Internal
{
    abstract class MessageHandler : Logable
    {
        public abstract void GotMessage(Message message);

        public abstract void ReceivedBytes(byte[] buffer, int start, int count);

        internal void SafeFireGotMessage(Message message)
        {
            DataCounter.Received(0, 1);
            try
            {
                GotMessage(message);
            }
            catch (Exception e)
            {
                LogWarn("Unhandled exception in GotMessage()", e);
            }
        }
    }
}
