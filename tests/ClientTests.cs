/*
 * Checks the client's wire layer without game servers: binary messages serialized and fed back in
 * pieces, protobuf output with unknown fields, messages over a loopback socket pair, WebSocket and
 * plain HTTP answers from a TcpSocket, and the queue that runs events on the next frame. The
 * socket tests share Connect for a connected pair and Read/Ask to send raw text and gather the
 * reply. Each test opens its own sockets and closes what it opened.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using PlayerIOClient;
using PlayerIOClient.Internal;
using UnityEngine;
using Xunit;
using Msg = PlayerIOClient.Internal.Message;
using Queue = PlayerIOClient.Internal.__PlayerIO_WWW_UnityMessageQueue__;

public class ClientTests
{
    /// <summary>
    /// Records every message the deserializer reports, in arrival order, and ignores raw byte
    /// notices.
    /// </summary>
    internal class Collector : MessageHandler
    {
        public List<Msg> Got = new List<Msg>();
        /// <summary>
        /// Adds under a lock on the list so code on another thread can take the same lock to read
        /// it.
        /// </summary>
        public override void GotMessage(Msg message) { lock (Got) Got.Add(message); }
        public override void ReceivedBytes(byte[] buffer, int start, int count) { }
    }

    /// <summary>
    /// Serves a fixed page body of "hi " plus the requested resource, so the plain GET test knows
    /// the exact bytes and length to expect.
    /// </summary>
    class PageSocket : TcpSocket
    {
        public PageSocket(Socket socket) : base(socket) { }
        public override HttpResponse GetHttpReply(HttpRequest request) =>
            new HttpResponse { Content = Encoding.ASCII.GetBytes("hi " + request.Resource) };
    }

    /// <summary>
    /// One value of each accepted kind, each a distinct CLR type so the round trip can check exact
    /// types. It includes a non-ASCII string, a long beyond 32 bits (-1L &lt;&lt; 40 is
    /// -1099511627776), ulong.MaxValue, and bytes 0 and 255.
    /// </summary>
    static readonly object[] AllTypes = { "h\u00e9", -5, 7u, -1L << 40, ulong.MaxValue, new byte[] { 0, 255 }, 1.5f, Math.PI, true };

    [Fact]
    public void MessageOfEveryTypeComesBackFromBytesFedInPieces()
    {
        var sender = new BinarySender();
        var serializer = new BinaryMessageSerializer();
        serializer.Serialize(new Msg("all", AllTypes), sender);
        serializer.Serialize(new Msg("empty"), sender);
        var bytes = sender.GetBytes();

        var collector = new Collector();
        var reader = new BinaryMessageSerializer();
        // Feeds three bytes per call, so type names, lengths and values are split across calls and
        // the reader must keep its partial state between them. For a 50-byte buffer the calls
        // start at 0, 3, ..., 48, and the last one passes 2 bytes.
        for (int at = 0; at < bytes.Length; at += 3)
            reader.Deserialize(bytes, at, Math.Min(3, bytes.Length - at), collector);

        Assert.Equal(new[] { "all", "empty" }, collector.Got.Select(m => m.Type));
        var got = collector.Got[0];
        Assert.Equal((uint)AllTypes.Length, got.Count);
        for (uint i = 0; i < got.Count; i++)
        {
            // Exact type check, so an int that came back as a long, or a float as a double, fails
            // here even if the values compare equal.
            Assert.IsType(AllTypes[i].GetType(), got[i]);
            Assert.Equal(AllTypes[i], got[i]);
        }
        Assert.Equal(0u, collector.Got[1].Count);

        // DateTime and char are outside the accepted kinds, and both the internal Add and the
        // public Create refuse them with ArgumentException.
        Assert.Throws<ArgumentException>(() => got.Add(DateTime.Now));
        Assert.Throws<ArgumentException>(() => PlayerIOClient.Message.Create("t", 'c'));
    }

    static ApiChannel.KeyValue KV(string key, string value) => new ApiChannel.KeyValue { Key = key, Value = value };

    [Fact]
    public void AuthenticateOutputRoundTripsSkipsUnknownFieldsAndRefusesWrongWireType()
    {
        var sent = new ApiChannel.AuthenticateOutput
        {
            Token = "tok", UserId = "u1", ShowBranding = true, GameFSRedirectMap = "map",
            PlayerInsightState = new ApiChannel.PlayerInsightStateData { PlayersOnline = 300, Segments = [KV("a", "1"), KV("b", "2")] },
            StartDialogs = [new ApiChannel.StartDialog { Name = "d1", Arguments = [KV("k", "v")] }, new ApiChannel.StartDialog { Name = "d2" }],
            IsSocialNetworkUser = true, NewPlayCodes = ["p1", "p2"], NotificationClickPayload = "n",
            IsInstalledByPublishingNetwork = true, ApiSecurity = ApiChannel.ApiSecuritySetting.UseHttps, ApiServerHosts = ["h1", "h2"],
        };
        // Unknown fields ahead of the rest: field 99 varint 300, field 100 bytes "xy".
        var unknown = new byte[] { 0x98, 0x06, 0xAC, 0x02, 0xA2, 0x06, 2, (byte)'x', (byte)'y' };
        // The unknown bytes go in front of the real output, so the reader must skip both wire
        // kinds before it reaches any known field.
        var got = ProtobufSerializer.Deserialize<ApiChannel.AuthenticateOutput>(
            new System.IO.MemoryStream(unknown.Concat(ProtobufSerializer.Serialize(sent)).ToArray()));

        Assert.Equal(("tok", "u1", true, "map", true, "n", true), (got.Token, got.UserId, got.ShowBranding, got.GameFSRedirectMap, got.IsSocialNetworkUser, got.NotificationClickPayload, got.IsInstalledByPublishingNetwork));
        Assert.Equal(ApiChannel.ApiSecuritySetting.UseHttps, got.ApiSecurity);
        Assert.Equal(300, got.PlayerInsightState.PlayersOnline);
        Assert.Equal(new[] { "a=1", "b=2" }, got.PlayerInsightState.Segments.Select(s => s.Key + "=" + s.Value));
        // d2 was sent without Arguments, so "?? []" maps a null list and an empty one alike to
        // "d2()".
        Assert.Equal(new[] { "d1(k=v)", "d2()" }, got.StartDialogs.Select(d => d.Name + "(" + string.Join(",", (d.Arguments ?? []).Select(a => a.Key + "=" + a.Value)) + ")"));
        Assert.Equal(new[] { "p1", "p2" }, got.NewPlayCodes);
        Assert.Equal(new[] { "h1", "h2" }, got.ApiServerHosts);

        // Field 1 (Token) as a varint.
        Assert.Throws<ProtobufException.WrongWireType>(() =>
            ProtobufSerializer.Deserialize<ApiChannel.AuthenticateOutput>(new System.IO.MemoryStream(new byte[] { 0x08, 0x01 })));
    }

    /// <summary>
    /// Port 0 lets the OS choose a free port. The listener stops once the one connection is
    /// accepted, and the accepted socket stays open. The five-second ReceiveTimeout makes a stalled
    /// Receive in Read throw instead of hanging the test.
    /// </summary>
    static (Socket accepted, Socket client) Connect()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var client = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp) { ReceiveTimeout = 5000 };
        client.Connect((IPEndPoint)listener.LocalEndpoint);
        var accepted = listener.AcceptSocket();
        listener.Stop();
        return (accepted, client);
    }

    [Fact]
    public void BinaryMessagesCrossATcpSocketPairAndAValueAddedAfterASendGoesInTheNext()
    {
        var (accepted, client) = Connect();
        var server = new TcpSocket(accepted);
        var got = new List<Msg>();
        // The handler takes the lock because it may be called off the test thread, and the
        // RunUntil check takes the same lock.
        server.MessageReceived = (s, m) => { lock (got) got.Add(m); };
        server.Start();
        var sender = new TcpSocket(client);

        // The protocol choice is sent before any message, since the server needs it before it can
        // read what follows.
        sender.SendProtocolSelection(Protocol.Binary);
        var message = new Msg("move", 1, "x");
        sender.Send(message);
        // The same message object is sent twice. The second send must carry all three values, so
        // got[1].Count is 3 and got[1][2] is true.
        message.Add(true);
        sender.Send(message);

        Frames.RunUntil(() => { lock (got) return got.Count == 2; });
        Assert.Equal(new object[] { 1, "x" }, new[] { got[0][0], got[0][1] });
        Assert.Equal(new object[] { "move", 3u, true }, new[] { got[1].Type, got[1].Count, got[1][2] });
        sender.Disconnect();
        server.Disconnect();
    }

    // Reads until done says the reply is whole, the peer closes, or 5 s pass.
    static byte[] Read(Socket client, Func<byte[], bool> done)
    {
        var reply = new List<byte>();
        var buffer = new byte[4096];
        try
        {
            int count;
            // done runs before each Receive, so a reply that is already whole stops the loop
            // without waiting for more bytes. A Receive of 0 means the peer closed.
            while (!done(reply.ToArray()) && (count = client.Receive(buffer)) > 0)
                reply.AddRange(buffer.Take(count));
        }
        catch (SocketException) { }
        return reply.ToArray();
    }

    static byte[] Ask(TcpSocket server, Socket client, string request, Func<byte[], bool> done)
    {
        server.Start();
        client.Send(Encoding.ASCII.GetBytes(request));
        return Read(client, done);
    }

    /// <summary>
    /// Offset of the body. Without a blank line IndexOf gives -1 and this gives 3, so "&gt; 3"
    /// means the head is complete.
    /// </summary>
    static int HeadEnd(byte[] reply) => Encoding.ASCII.GetString(reply).IndexOf("\r\n\r\n") + 4;

    [Fact]
    public void WebSocketUpgradesGetTheirAnswersAndAPlainGetGetsThePageThenTheClose()
    {
        var (accepted, client) = Connect();
        // A current-style upgrade. Only the head comes back, so reading stops at the blank line.
        var reply = Ask(new TcpSocket(accepted), client,
            "GET /x HTTP/1.1\r\nHost: h\r\nUpgrade: websocket\r\nConnection: Upgrade\r\nSec-WebSocket-Key: dGhlIHNhbXBsZSBub25jZQ==\r\n\r\n",
            r => HeadEnd(r) > 3);
        var head = Encoding.ASCII.GetString(reply);
        Assert.StartsWith("HTTP/1.1 101 ", head);
        Assert.Contains("\r\nSec-WebSocket-Accept: s3pPLMBiTxaQ9kYGzzhZRbK+xOo=\r\n", head);
        Assert.EndsWith("\r\n\r\n", head);
        client.Close();

        (accepted, client) = Connect();
        // The older handshake, with Key1 and Key2 headers and 8 bytes after the blank line. Its
        // answer ends in a 16-byte body, so reading goes on until the head plus 16 bytes are in.
        reply = Ask(new TcpSocket(accepted), client,
            "GET /demo HTTP/1.1\r\nHost: example.com\r\nConnection: Upgrade\r\nSec-WebSocket-Key2: 12998 5 Y3 1  .P00\r\n" +
            "Upgrade: WebSocket\r\nSec-WebSocket-Key1: 4 @1  46546xW%0l 1 5\r\nOrigin: http://example.com\r\n\r\n^n:ds[4U",
            r => HeadEnd(r) > 3 && r.Length >= HeadEnd(r) + 16);
        Assert.Equal("8jKS'y:G*Co,Wxa-", Encoding.ASCII.GetString(reply, HeadEnd(reply), reply.Length - HeadEnd(reply)));
        client.Close();

        (accepted, client) = Connect();
        // "r => false" reads until the peer closes or the timeout fires, so the whole page and the
        // close are both captured.
        reply = Ask(new PageSocket(accepted), client, "GET /page HTTP/1.1\r\nHost: h\r\n\r\n", r => false);
        var page = Encoding.ASCII.GetString(reply);
        Assert.StartsWith("HTTP/1.1 200 OK\r\n", page);
        // 8 is the length of "hi /page": 3 for "hi " plus 5 for "/page".
        Assert.Contains("\r\nContent-Length: 8\r\n", page);
        Assert.EndsWith("\r\n\r\nhi /page", page);
        // A Receive of 0 shows the server closed the connection after the page.
        Assert.Equal(0, client.Receive(new byte[1]));
        client.Close();
    }

    [Fact]
    public void QueuedEventsRunNextFrameFirstOnesAheadAndAThrowDoesNotStopTheRest()
    {
        var ran = new List<string>();
        Callback<string> note = ran.Add;
        Callback<string> fail = value => throw new InvalidOperationException(value);
        // Builds one queued event that holds its callback and the value to pass to it.
        Queue.__PlayerIO_Util___UnityEvent__<string> Event(Callback<string> callback, string value) =>
            new Queue.__PlayerIO_Util___UnityEvent__<string> { Callback = callback, Value = value };

        // Enqueues from another thread and joins it, so all four events are queued before the
        // frame while nothing has run yet.
        var thread = new Thread(() =>
        {
            Queue.Enqueue(Event(note, "a"));
            Queue.Enqueue(Event(fail, "boom"));
            Queue.Enqueue(Event(note, "b"));
            // first: true puts "first" ahead of the three events already queued.
            Queue.Enqueue(Event(note, "first"), first: true);
        });
        thread.Start();
        thread.Join();
        Assert.Empty(ran);

        // The callback throwing "boom" must not stop "b" from running after it.
        Host.RunFrame();
        Assert.Equal(new[] { "first", "a", "b" }, ran);
    }
}
