/*
 * Buffers bytes from a WebSocket connection and strips the framing. Each payload goes to a
 * BinaryMessageSerializer, which keeps its own buffer, so a message may span frames. Deserialize
 * calls the reader for the configured frame style until it returns 0, removing each consumed frame
 * from the front. Frame builds outgoing frames, which are never masked. Both readers cast the
 * handler to SocketBase to disconnect, so the handler must be one.
 */
using System;
using System.Text;

namespace PlayerIOClient.Internal
{
    /// <summary>
    /// Reads the messages that a WebSocket client sends: RFC 6455 frames (masked, any length)
    /// holding message bytes, or the older 0x00 ... 0xFF text frames holding them in base64. A
    /// close frame disconnects.
    /// </summary>
    class WebSocketDeserializer : Deserializer
    {
        private BinaryMessageSerializer messages;
        private bool base64Frames;
        private byte[] buffer = new byte[0];
        private int buffered;

        public WebSocketDeserializer(BinaryMessageSerializer messages, bool base64Frames)
        {
            this.messages = messages;
            this.base64Frames = base64Frames;
        }

        /// <summary>
        /// Wraps message bytes in the frame that the protocol sends.
        /// </summary>
        public static byte[] Frame(Message.Serialized serialized, bool base64Frames)
        {
            if (base64Frames)
            {
                var text = Encoding.ASCII.GetBytes(Convert.ToBase64String(serialized.Array, serialized.Start, serialized.Count));
                var textFrame = new byte[text.Length + 2];
                // Index 0 stays 0x00, the start byte, from the new zeroed array.
                Array.Copy(text, 0, textFrame, 1, text.Length);
                textFrame[textFrame.Length - 1] = 0xFF;
                return textFrame;
            }
            var count = serialized.Count;
            // Example: 300 bytes need the 4-byte header, 82 7E 01 2C; above 65535 the header is 10
            // bytes with an 8-byte length.
            var header = count < 126 ? 2 : count <= ushort.MaxValue ? 4 : 10;
            var frame = new byte[header + count];
            // FIN set and opcode 2, binary.
            frame[0] = 0x82;
            frame[1] = (byte)(header == 2 ? count : header == 4 ? 126 : 127);
            for (int i = 2; i < header; i++)
                frame[i] = (byte)((long)count >> (8 * (header - 1 - i)));
            Array.Copy(serialized.Array, serialized.Start, frame, header, count);
            return frame;
        }

        public override void Deserialize(byte[] bytes, int start, int count, MessageHandler messageHandler)
        {
            if (buffered + count > buffer.Length)
                Array.Resize(ref buffer, Math.Max(buffered + count, buffer.Length * 2));
            Array.Copy(bytes, start, buffer, buffered, count);
            buffered += count;

            int used;
            while ((used = base64Frames ? readTextFrame(messageHandler) : readFrame(messageHandler)) > 0)
            {
                buffered -= used;
                Array.Copy(buffer, used, buffer, 0, buffered);
            }
        }

        /// <summary>
        /// Hands on one whole frame's payload and returns its length, or returns 0 until it has arrived.
        /// </summary>
        private int readFrame(MessageHandler messageHandler)
        {
            if (buffered < 2)
                return 0;
            var opcode = buffer[0] & 0x0F;
            var masked = (buffer[1] & 0x80) != 0;
            long length = buffer[1] & 0x7F;
            var at = 2;
            var lengthBytes = length == 126 ? 2 : length == 127 ? 8 : 0;
            // Waits until the extended length and the mask key have both arrived before reading
            // them.
            if (buffered < at + lengthBytes + (masked ? 4 : 0))
                return 0;
            if (lengthBytes > 0)
            {
                length = 0;
                for (int i = 0; i < lengthBytes; i++)
                    length = (length << 8) | buffer[at++];
            }
            var mask = at;
            if (masked)
                at += 4;
            if (buffered - at < length)
                return 0;

            if (opcode == 8)
            {
                ((SocketBase)messageHandler).Disconnect();
                // Returning 0 stops the loop in Deserialize and leaves the close frame unconsumed.
                return 0;
            }
            if (masked)
            {
                for (int i = 0; i < length; i++)
                    buffer[at + i] ^= buffer[mask + i % 4];
            }
            if (opcode <= 2)
                messages.Deserialize(buffer, at, (int)length, messageHandler);
            // Example: 82 85, a 4-byte key and 5 payload bytes give length 5 and at 6, so 11 bytes
            // are used.
            return at + (int)length;
        }

        private int readTextFrame(MessageHandler messageHandler)
        {
            if (buffered > 0 && buffer[0] == 0xFF)
            {
                ((SocketBase)messageHandler).Disconnect();
                return 0;
            }
            var end = Array.IndexOf(buffer, (byte)0xFF, 0, buffered);
            if (end < 0)
                return 0;
            // Decodes the text between the leading 0x00 and the 0xFF: 00 "AQI=" FF gives the bytes
            // 1 and 2 and uses 6 bytes; text that is not base64 throws FormatException.
            var bytes = Convert.FromBase64String(Encoding.ASCII.GetString(buffer, 1, end - 1));
            messages.Deserialize(bytes, 0, bytes.Length, messageHandler);
            return end + 1;
        }
    }
}
