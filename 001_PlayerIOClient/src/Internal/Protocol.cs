namespace PlayerIOClient.Internal
{
    /// <summary>
    /// The protocol a socket speaks. In Auto the first byte received is cast to it; Http is the
    /// first byte of an HTTP GET.
    /// </summary>
    enum Protocol : byte
    {
        Binary = 0,
        WebsocketRfc6544Binary = 1,
        WebsocketV76Base64 = 2,
        Http = (byte)'G',
        Auto = 255
    }
}
