/*
 * Contract for decoding a received byte range into messages for a handler.
 */
namespace PlayerIOClient.Internal
{
    abstract class Deserializer
    {
        public abstract void Deserialize(byte[] bytes, int start, int count, MessageHandler messageHandler);
    }
}
