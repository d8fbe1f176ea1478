/*
 * Accumulates written bytes in an in-memory stream so a message can be serialized once and taken
 * out as one array. Send creates one inside a using block and disposes it right after caching the
 * bytes.
 */
using System;

namespace PlayerIOClient.Internal
{
    class BinarySender : ByteWriter, IDisposable
    {
        private System.IO.MemoryStream stream;

        public BinarySender()
        {
            // Starts with 128 bytes of capacity; the stream grows past that as bytes are written.
            stream = new System.IO.MemoryStream(128);
        }

        public byte[] GetBytes()
        {
            stream.Flush();
            return stream.ToArray();
        }

        public override void Write(byte value)
        {
            stream.WriteByte(value);
        }

        public override void Write(byte[] bytes, int offset, int count)
        {
            stream.Write(bytes, offset, count);
        }

        public void Dispose()
        {
            stream.Dispose();
        }
    }
}
