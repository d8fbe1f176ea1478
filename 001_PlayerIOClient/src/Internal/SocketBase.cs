/*
 * Moves one peer connection through protocol negotiation and then message exchange. Incoming bytes
 * enter through ReceivedBytes. While the protocol is Auto, the first byte selects plain binary or
 * a WebSocket framing; an HTTP request is instead parsed and answered with either a WebSocket
 * handshake or a subclass-supplied page. Once a protocol is set, the shared serializer, wrapped by
 * a WebSocketDeserializer for WebSocket protocols, decodes bytes into messages for this handler,
 * and Send encodes outgoing messages with the same serializer. Subclasses supply the transport
 * (SendBytes, Disconnect, ID) and may hook protocol selection and HTTP replies.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Globalization;

namespace PlayerIOClient.Internal
{
    abstract class SocketBase : MessageHandler
    {
        /// <summary>
        /// Starts as Auto: Send refuses to run, and the next received byte decides the protocol.
        /// </summary>
        private Protocol _protocol = Protocol.Auto;
        private BinaryMessageSerializer serializer = new BinaryMessageSerializer();
        /// <summary>
        /// Stays null until setProtocol picks a binary or WebSocket protocol; choosing Http leaves
        /// it unset.
        /// </summary>
        private Deserializer deserializer;
        /// <summary>
        /// Created on the first HTTP bytes and kept, so a request split over several reads
        /// accumulates until AddBytes reports it complete.
        /// </summary>
        private HttpRequest httpRequest;

        public abstract string ID { get; }

        public abstract void SendBytes(byte[] bytes);

        public abstract void SendBytes(byte[] bytes, int start, int count);

        public abstract void Disconnect();

        public Protocol AsProtocol
        {
            get { return _protocol; }
        }

        /// <summary>
        /// Runs once before the type is first used and throws on big-endian hosts, so every
        /// instance can assume little-endian BitConverter output.
        /// </summary>
        static SocketBase()
        {
            if (BitConverter.IsLittleEndian == false)
                throw new Exception("You can't run the socket library on big endian machines: we only currently support running on little endian machines.");
        }

        /// <summary>
        /// Tells the peer the chosen protocol as a single byte holding the enum value, which is the
        /// same byte the Auto branch of receivedBytes reads. It then switches locally without
        /// raising OnAutoProtocolSelection.
        /// </summary>
        public void SendProtocolSelection(Protocol newProtocol)
        {
            SendBytes(new byte[] { (byte)newProtocol });
            setProtocol(newProtocol, false);
        }

        /// <summary>
        /// Stores the protocol and picks the matching deserializer. isAutoSelection is true only
        /// when the choice came from the peer, and only then are subclasses notified.
        /// </summary>
        private void setProtocol(Protocol newProtocol, bool isAutoSelection)
        {
            _protocol = newProtocol;
            switch (_protocol)
            {
                case Protocol.Binary:
                    // Binary has no framing, so the serializer decodes raw bytes directly.
                    deserializer = serializer;
                    break;
                case Protocol.WebsocketRfc6544Binary:
                case Protocol.WebsocketV76Base64:
                    // WebSocket protocols unwrap frames first and pass the payload to the same
                    // serializer; the flag is true only for the V76 Base64 variant.
                    deserializer = new WebSocketDeserializer(serializer, newProtocol == Protocol.WebsocketV76Base64);
                    break;
            }
            if (isAutoSelection)
                OnAutoProtocolSelection(newProtocol);
        }

        /// <summary>
        /// Serializes a message only when its binary cache is empty, and reuses the cached bytes on
        /// later sends. For WebSocket protocols each send wraps that cached payload in a new frame,
        /// so the cache itself holds unframed bytes.
        /// </summary>
        public void Send(Message message)
        {
            DataCounter.Sent(0, 1);
            Message.Serialized serialized = null;
            switch (AsProtocol)
            {
                case Protocol.Binary:
                case Protocol.WebsocketRfc6544Binary:
                case Protocol.WebsocketV76Base64:
                    // Only the first send through this path runs the serializer; later sends of
                    // the same message share the cached array while it stays set.
                    if (message.SerializedCache_Binary == null)
                    {
                        using (var sender = new BinarySender())
                        {
                            serializer.Serialize(message, sender);
                            message.SerializedCache_Binary = new Message.Serialized(sender.GetBytes());
                        }
                    }

                    serialized = message.SerializedCache_Binary;
                    break;
                case Protocol.Auto:
                    // A protocol must first be chosen, either by SendProtocolSelection or by the
                    // peer's first byte.
                    throw new Exception("You can't send from a connection with Auto Protocol. First set the protcol to the desired type.");
            }
            if (AsProtocol != Protocol.Binary)
                serialized = new Message.Serialized(WebSocketDeserializer.Frame(serialized, AsProtocol == Protocol.WebsocketV76Base64));
            SendBytes(serialized.Array, serialized.Start, serialized.Count);
        }

        /// <summary>
        /// Entry point for transport bytes. It forwards to receivedBytes, which may call itself
        /// again for bytes left after the selector byte.
        /// </summary>
        public override void ReceivedBytes(byte[] buffer, int start, int count)
        {
            receivedBytes(buffer, start, count);
        }

        public void receivedBytes(byte[] buffer, int start, int count)
        {
            switch (AsProtocol)
            {
                case Protocol.Binary:
                case Protocol.WebsocketRfc6544Binary:
                case Protocol.WebsocketV76Base64:
                    try
                    {
                        // A decode failure is logged and the connection is dropped, so the
                        // exception does not escape to the caller.
                        deserializer.Deserialize(buffer, start, count, this);
                    }
                    catch (Exception e)
                    {
                        LogWarn("Unhandled exception while deserializing message from client@" + ID + ", disconnecting.", e);
                        Disconnect();
                    }
                    break;
                case Protocol.Http:
                    handleHttp(buffer, start, count);
                    break;
                case Protocol.Auto:
                    // In the Auto state, the first byte of the range is read as the protocol
                    // selector.
                    var proto = (Protocol)(buffer[start]);
                    switch (proto)
                    {
                        case Protocol.Binary:
                        case Protocol.WebsocketRfc6544Binary:
                        case Protocol.WebsocketV76Base64:
                            setProtocol(proto, true);
                            // The selector byte is consumed, and any rest of the same read is
                            // decoded under the new protocol. For example, start 0 and count 10
                            // recurse with start 1 and count 9.
                            if (count > 1)
                                receivedBytes(buffer, start + 1, count - 1);
                            break;
                        case Protocol.Http:
                            // This is not an auto selection, so OnAutoProtocolSelection fires only
                            // if the request later turns out to be a WebSocket upgrade. The byte
                            // is not consumed because it begins the request, so handleHttp gets
                            // the whole range.
                            setProtocol(proto, false);
                            handleHttp(buffer, start, count);
                            break;
                        default:
                            throw new Exception("Invalid protocol received");
                    }
                    break;
            }
        }

        /// <summary>
        /// Waits until AddBytes reports a complete request. It then either answers a WebSocket
        /// upgrade and switches protocol, or writes a single response from GetHttpReply and
        /// disconnects. An incomplete request just waits for more bytes.
        /// </summary>
        private void handleHttp(byte[] buffer, int start, int count)
        {
            if (httpRequest == null)
                httpRequest = new HttpRequest();

            if (httpRequest.AddBytes(buffer, start, count))
            {
                string upgradeHeader = "";
                // The upgrade value is compared ignoring case; header keys are looked up in lower
                // case.
                if (httpRequest.Headers.TryGetValue("upgrade", out upgradeHeader) == true &&
                    string.Compare(upgradeHeader, "websocket", true) == 0)
                {
                    using (var output = new MemoryStream(2048))
                    using (var replyWriter = new StreamWriter(output, Encoding.ASCII))
                    {
                        // HTTP needs CRLF line endings whatever the platform default is.
                        replyWriter.NewLine = "\r\n";
                        Dictionary<string, string> headers = httpRequest.Headers;

                        replyWriter.WriteLine("HTTP/1.1 101 WebSocket Protocol Handshake");
                        replyWriter.WriteLine("Upgrade: websocket");
                        replyWriter.WriteLine("Connection: Upgrade");
                        if (headers.ContainsKey("origin"))
                            replyWriter.WriteLine("Sec-WebSocket-Origin: " + headers["origin"]);

                        replyWriter.WriteLine("Sec-WebSocket-Location: ws://" + headers["host"] + httpRequest.Resource);
                        string protocolSelection = null;
                        if (headers.TryGetValue("sec-websocket-protocol", out protocolSelection))
                            replyWriter.WriteLine("Sec-WebSocket-Protocol: " + protocolSelection);

                        //check for modern version support
                        if (headers.ContainsKey("sec-websocket-key"))//Rfc6544
                        {
                            // As the WebSocket handshake standard requires, the accept value is
                            // the Base64 of the SHA-1 of the client key followed by this fixed
                            // GUID.
                            const string guid = "258EAFA5-E914-47DA-95CA-C5AB0DC85B11";
                            string webSocketResponseKey = headers["sec-websocket-key"] + guid;
                            string responseHash;
                            using (var sha1 = SHA1.Create())
                                responseHash = Convert.ToBase64String(sha1.ComputeHash(Encoding.UTF8.GetBytes(webSocketResponseKey)));
                            replyWriter.WriteLine("Sec-WebSocket-Accept: " + responseHash);

                            // The blank line ends the headers, and the flush moves the text into
                            // output before it is sent.
                            replyWriter.WriteLine("");
                            replyWriter.Flush();
                            // From here on, incoming bytes are decoded as WebSocket frames; the
                            // handshake reply is sent afterwards, at the end of this block.
                            setProtocol(Protocol.WebsocketRfc6544Binary, true);
                        }
                        else // (old version) sec-websocket-key1 & key2 and a final key 
                        {
                            // The headers are flushed into output first, so the 16-byte MD5 answer
                            // is appended after them as the response body.
                            replyWriter.WriteLine("");
                            replyWriter.Flush();
                            // Challenge layout: bytes 0-3 come from key1, bytes 4-7 from key2, and
                            // bytes 8-15 are the eight body bytes the client sent after its
                            // headers.
                            byte[] challengeResponse = new byte[16];
                            httpRequest.Body.Read(challengeResponse, 8, 8);
                            addKeyBytes(challengeResponse, 0, headers["sec-websocket-key1"]);
                            addKeyBytes(challengeResponse, 4, headers["sec-websocket-key2"]);
                            byte[] hash;
                            using (var md5 = MD5.Create())
                                hash = md5.ComputeHash(challengeResponse);
                            // The raw hash goes straight into the stream, after the header text
                            // already flushed there.
                            output.Write(hash, 0, hash.Length);
                            setProtocol(Protocol.WebsocketV76Base64, true);
                        }
                        // A single write carries the status line, the headers and, for the older
                        // variant, the hash.
                        SendBytes(output.ToArray());
                    }
                }
                else
                {
                    // A null reply sends nothing, but the connection is still closed below.
                    var httpReply = GetHttpReply(httpRequest);
                    if (httpReply != null)
                    {
                        // This writer uses the default UTF-8 encoding, unlike the ASCII writer of
                        // the handshake reply.
                        using (var output = new MemoryStream(2048))
                        using (var replyWriter = new StreamWriter(output))
                        {
                            replyWriter.NewLine = "\r\n";
                            replyWriter.WriteLine("HTTP/1.1 200 OK");
                            // These assignments overwrite any headers of the same name that the
                            // subclass set.
                            httpReply.Headers["Cache-Control"] = "private";
                            httpReply.Headers["Content-Type"] = httpReply.ContentType;
                            httpReply.Headers["Server"] = "GameServer";
                            httpReply.Headers["Connection"] = "close";
                            httpReply.Headers["Date"] = DateTime.UtcNow.ToString("R", CultureInfo.InvariantCulture);
                            // Content-Length is the byte length of Content, which is appended raw
                            // after the headers.
                            httpReply.Headers["Content-Length"] = httpReply.Content.Length.ToString();

                            foreach (var header in httpReply.Headers)
                            {
                                replyWriter.Write(header.Key);
                                replyWriter.Write(": ");
                                replyWriter.WriteLine(header.Value);
                            }

                            // The blank line separates headers from body, and the flush comes
                            // before Content is written so its bytes land after the header text.
                            replyWriter.WriteLine();
                            replyWriter.Flush();

                            output.Write(httpReply.Content, 0, httpReply.Content.Length);
                            SendBytes(output.ToArray());
                        }
                    }

                    // Plain HTTP gets one response per connection, which matches the Connection:
                    // close header.
                    Disconnect();
                }
            }
        }

        /// <summary>
        /// Writes one 4-byte part of the older challenge at the given position (0 for key1, 4 for
        /// key2).
        /// </summary>
        private void addKeyBytes(byte[] challengeResponse, int position, string key)
        {
            var chars = key.ToCharArray();
            // Joins the key's digits into one number and divides it by the count of spaces. For
            // example, the key "1 x 2" gives digits 12 and two spaces, so the result is 6.
            var bytes = BitConverter.GetBytes((int)(long.Parse(new string(Array.FindAll<char>(chars, delegate (char c) { return c >= '0' && c <= '9'; }))) / Array.FindAll<char>(chars, delegate (char c) { return c == ' '; }).Length));
            // BitConverter produced little-endian bytes, so reversing them puts the value in
            // big-endian order for the challenge.
            if (BitConverter.IsLittleEndian)
                Array.Reverse(bytes);
            Array.Copy(bytes, 0, challengeResponse, position, 4);
        }

        /// <summary>
        /// Hook for subclasses, called after a protocol chosen by the peer has been applied.
        /// </summary>
        public virtual void OnAutoProtocolSelection(Protocol selectedProtocol)
        {
        }

        /// <summary>
        /// The default serves no content, so a plain HTTP request is closed without any reply.
        /// </summary>
        public virtual HttpResponse GetHttpReply(HttpRequest request)
        {
            return null;
        }
    }
}
