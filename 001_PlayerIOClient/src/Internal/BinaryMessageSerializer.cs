/*
 * Turns messages into bytes and back for the binary protocol. Serialize writes the value count,
 * then the type and each value through writeValue, whose code is the value's index in
 * Message.SupportedTypes. Deserialize appends incoming bytes to a growing buffer and pulls out
 * every whole message with read and readValue. It hands each message to the handler, then moves
 * the unread tail to the front, so a message split across calls is finished by a later call.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace PlayerIOClient.Internal
{
    /// <summary>
    /// A message is the count of its values, then its type and each value, each written as the
    /// value's type code, the length of its bytes and the bytes, little endian.
    /// </summary>
    class BinaryMessageSerializer : Deserializer
    {
        /// <summary>
        /// Only the first buffered bytes are meaningful; the array keeps its size after being
        /// drained.
        /// </summary>
        private byte[] buffer = new byte[0];
        private int buffered;

        public void Serialize(Message message, ByteWriter writer)
        {
            // Example: Message("chat", "hi", 5) gives 02 00 00 00, then 00 04 00 00 00 "chat", 00
            // 02 00 00 00 "hi", 01 04 00 00 00 05 00 00 00: 29 bytes. The count leaves out the
            // type.
            writer.Write(BitConverter.GetBytes(message.Count), 0, 4);
            writeValue(writer, message.Type);
            for (uint i = 0; i < message.Count; i++)
                writeValue(writer, message[i]);
        }

        private void writeValue(ByteWriter writer, object value)
        {
            var code = Array.IndexOf(Message.SupportedTypes, value.GetType());
            byte[] bytes;
            switch (code)
            {
                case 0: bytes = Encoding.UTF8.GetBytes((string)value); break;
                case 1: bytes = BitConverter.GetBytes((int)value); break;
                case 2: bytes = BitConverter.GetBytes((uint)value); break;
                case 3: bytes = BitConverter.GetBytes((long)value); break;
                case 4: bytes = BitConverter.GetBytes((ulong)value); break;
                case 5: bytes = (byte[])value; break;
                case 6: bytes = BitConverter.GetBytes((float)value); break;
                case 7: bytes = BitConverter.GetBytes((double)value); break;
                default: bytes = BitConverter.GetBytes((bool)value); break;
            }
            writer.Write((byte)code);
            writer.Write(BitConverter.GetBytes(bytes.Length), 0, 4);
            writer.Write(bytes, 0, bytes.Length);
        }

        /// <summary>
        /// Keeps what is left of a message until the rest arrives, and hands each whole message on.
        /// </summary>
        public override void Deserialize(byte[] bytes, int start, int count, MessageHandler messageHandler)
        {
            if (buffered + count > buffer.Length)
                Array.Resize(ref buffer, Math.Max(buffered + count, buffer.Length * 2));
            Array.Copy(bytes, start, buffer, buffered, count);
            buffered += count;

            int position = 0;
            Message message;
            while ((message = read(ref position)) != null)
                messageHandler.SafeFireGotMessage(message);

            // position is the end of the last whole message: 32 bytes holding one 29-byte message
            // leave 3 bytes, which move to the front for the next call.
            buffered -= position;
            Array.Copy(buffer, position, buffer, 0, buffered);
        }

        /// <summary>
        /// Reads a whole message at position, or returns null when its end has not arrived yet.
        /// </summary>
        private Message read(ref int position)
        {
            var at = position;
            if (buffered - at < 4)
                return null;
            var count = BitConverter.ToUInt32(buffer, at);
            at += 4;
            var values = new List<object>();
            // i <= count reads count + 1 values: the type first, then the message's values.
            for (long i = 0; i <= count; i++)
            {
                if (buffered - at < 5)
                    return null;
                var code = buffer[at];
                var length = BitConverter.ToInt32(buffer, at + 1);
                at += 5;
                if (length < 0)
                    throw new Exception("Invalid value length in message: " + length);
                // Returning null leaves position where it was, so the message is read again from
                // its start once more bytes arrive.
                if (buffered - at < length)
                    return null;
                values.Add(readValue(code, at, length));
                at += length;
            }
            position = at;
            // values[0] is the type, and the cast throws if it was not sent as a string.
            return new Message((string)values[0], values.GetRange(1, values.Count - 1).ToArray());
        }

        private object readValue(byte code, int at, int length)
        {
            switch (code)
            {
                case 0: return Encoding.UTF8.GetString(buffer, at, length);
                case 1: return BitConverter.ToInt32(buffer, at);
                case 2: return BitConverter.ToUInt32(buffer, at);
                case 3: return BitConverter.ToInt64(buffer, at);
                case 4: return BitConverter.ToUInt64(buffer, at);
                case 5:
                    // Copied so the message does not share the buffer, whose front is overwritten
                    // as later bytes arrive.
                    var bytes = new byte[length];
                    Array.Copy(buffer, at, bytes, 0, length);
                    return bytes;
                case 6: return BitConverter.ToSingle(buffer, at);
                case 7: return BitConverter.ToDouble(buffer, at);
                case 8: return BitConverter.ToBoolean(buffer, at);
                default: throw new Exception("Unknown value type in message: " + code);
            }
        }
    }
}
