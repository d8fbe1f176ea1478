/*
 * Abstract sink for the single bytes and byte ranges that Serialize writes.
 */
namespace PlayerIOClient.Internal
{
    abstract class ByteWriter
    {
        public abstract void Write(byte value);

        public abstract void Write(byte[] bytes, int offset, int count);
    }
}
