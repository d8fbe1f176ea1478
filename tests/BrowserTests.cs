/*
 * Tests the client's browser path on WebGL, where the client hands the page scripts through
 * Application.ExternalEval and the page replies by SendMessage to the interop's game object. Page
 * finds that object by the path __PlayerIO_Util__ reports and sends it one event string. Script
 * picks the newest recorded script containing a fragment, and Bytes turns a protocol message into
 * its binary form with BinaryMessageSerializer. Application.platform is static, so each test that
 * switches it to WebGLPlayer relies on Dispose, which xUnit calls after every test, to restore
 * LinuxPlayer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Net.WebSockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using PlayerIOClient;
using PlayerIOClient.Internal;
using UnityEngine;
using Xunit;
using Msg = PlayerIOClient.Internal.Message;

// The test plays the page: it reads what ExternalEval was given and sends the page's events to the interop.
public class BrowserTests : IClassFixture<Servers>, IDisposable
{
    readonly Servers servers;

    public BrowserTests(Servers servers)
    {
        this.servers = servers;
        PlayerIO.ApiEndpointUrl = Servers.Url(servers.Main);
    }

    public void Dispose()
    {
        Application.platform = RuntimePlatform.LinuxPlayer;
    }

    static void Page(string method, string value)
    {
        GameObject.Find(__PlayerIO_Util__.Get().Path).SendMessage(method, value);
    }

    static string Script(string part)
    {
        // ExternalEvalCalls is never cleared, so the last match is taken; Last throws when no
        // script matches, which fails the test.
        return Application.ExternalEvalCalls.Last(s => s.Contains(part));
    }

    static byte[] Bytes(Msg message)
    {
        var sender = new BinarySender();
        new BinaryMessageSerializer().Serialize(message, sender);
        return sender.GetBytes();
    }

    [Fact]
    public void DialogsGoThroughThePageOnWebGLAndThrowElsewhere()
    {
        var client = Servers.Authenticate("game");
        Assert.Throws<PlayerIOError>(() => client.PublishingNetwork.ShowDialog("buy", null, r => { }));

        Application.platform = RuntimePlatform.WebGLPlayer;
        var results = new List<Dictionary<string, string>>();
        client.PublishingNetwork.ShowDialog("buy", new Dictionary<string, string> { { "item", "sword" } }, results.Add);
        var script = Script("\"buy\"");
        // The arguments reach the page as JSON, with an __apitoken__ entry added to them.
        Assert.Matches("window.PublishingNetwork.dialog\\(\"buy\",\\{\"item\":\"sword\",\"__apitoken__\":\"[^\"]+\"\\}", script);

        // The callback id is the second quoted argument of the ___PlayerIO_Unity3D_Callback___
        // call in the script.
        var id = Regex.Match(script, "___PlayerIO_Unity3D_Callback___\\('[^']*','(\\w+)'").Groups[1].Value;
        var answer = __PlayerIO__.EncodeStringDictionary(new Dictionary<string, string> { { "bought", "yes" }, { "___PlayerIO_Unity3D_CallbackID___", id } });
        Page("JavascriptPlayerIOCallback", answer);
        // Sent twice, yet only one bought=yes entry reaches the results, and the callback id key
        // is not among them.
        Page("JavascriptPlayerIOCallback", answer);
        Assert.Equal(new[] { "bought=yes" }, results.SelectMany(r => r.Select(e => e.Key + "=" + e.Value)));
    }

    // The page's socket is a .NET WebSocket to the game server; what the client gives the page
    // goes out over it, and what comes back is handed to the client as the page would.
    [Fact]
    public void WebGLJoinAndMessagesGoThroughThePageSocket()
    {
        Application.platform = RuntimePlatform.WebGLPlayer;
        var client = Servers.Authenticate("game");
        Connection connection = null;
        PlayerIOError error = null;
        client.Multiplayer.CreateJoinRoom(null, "web", true, null, null, c => connection = c, e => error = e);
        Frames.RunUntil(() => Application.ExternalEvalCalls.Any(s => s.Contains("new WebSocket(")) || error != null);
        var url = "ws://127.0.0.1:" + servers.Main.GamePort;
        var script = Script("new WebSocket(");
        Assert.Contains("new WebSocket(\"" + url + "\")", script);
        // The socket's global name on the page, uws plus a suffix; every event for it starts with
        // this name and a colon.
        var id = Regex.Match(script, "window\\.(uws\\w+) = \\{").Groups[1].Value;

        var page = new ClientWebSocket();
        page.ConnectAsync(new Uri(url), CancellationToken.None).Wait();
        // Carries one exchange: the newest send script for this socket is base64-decoded and sent
        // as a binary frame, then one reply frame, waited for up to 5 seconds, goes back to the
        // client as "<id>:M<base64>".
        Action forward = () =>
        {
            var sent = Regex.Match(Script("window." + id + ".send("), "send\\(\"([^\"]*)\"\\)").Groups[1].Value;
            page.SendAsync(Convert.FromBase64String(sent), WebSocketMessageType.Binary, true, CancellationToken.None).Wait();
            var buffer = new byte[4096];
            var received = page.ReceiveAsync(new ArraySegment<byte>(buffer), new CancellationTokenSource(5000).Token).Result;
            Page("JavascriptUWebSocketEvent", id + ":M" + Convert.ToBase64String(buffer, 0, received.Count));
        };
        // ":O" tells the client the socket is open; the first forward then carries what it sends,
        // and the reply lets CreateJoinRoom finish.
        Page("JavascriptUWebSocketEvent", id + ":O");
        forward();
        Frames.RunUntil(() => connection != null || error != null);
        Assert.Null(error);

        PlayerIOClient.Message echo = null;
        connection.OnMessage += (sender, m) => echo = m;
        connection.Send(PlayerIOClient.Message.Create("chat", "hi", 7));
        forward();
        Frames.RunUntil(() => echo != null);
        Assert.Equal(("chat", "hi", 7), (echo.Type, echo.GetString(0), echo.GetInt(1)));
    }

    [Fact]
    public void OldStyleClientJoinsWithBase64TextFrames()
    {
        // Makes the room over the API, which gives a join key without any game connection.
        var room = Servers.CreateRoom(Servers.Channel());

        var socket = new Socket(AddressFamily.InterNetwork, SocketType.Stream, ProtocolType.Tcp) { ReceiveTimeout = 5000 };
        socket.Connect(IPAddress.Loopback, servers.Main.GamePort);
        // An old draft WebSocket handshake with Key1, Key2 and eight trailing key bytes; after it,
        // frames are text between a 0x00 and a 0xFF.
        socket.Send(Encoding.ASCII.GetBytes("GET / HTTP/1.1\r\nHost: h\r\nUpgrade: WebSocket\r\nConnection: Upgrade\r\n" +
            "Sec-WebSocket-Key1: 4 @1  46546xW%0l 1 5\r\nSec-WebSocket-Key2: 12998 5 Y3 1  .P00\r\n\r\n^n:ds[4U"));
        var stream = new List<byte>();
        var buffer = new byte[4096];
        Action<Func<bool>> readUntil = done =>
        {
            while (!done())
            {
                var count = socket.Receive(buffer);
                Assert.NotEqual(0, count); // closed by the server
                stream.AddRange(buffer.Take(count));
            }
        };
        var headEnd = 0;
        // The reply head ends at "\r\n\r\n" and is followed by 16 challenge bytes, so headEnd + 4
        // + 16 = headEnd + 20 bytes must arrive before frames start.
        readUntil(() => (headEnd = Encoding.ASCII.GetString(stream.ToArray()).IndexOf("\r\n\r\n")) > 0 && stream.Count >= headEnd + 20);
        Assert.Equal("HTTP/1.1 101 ", Encoding.ASCII.GetString(stream.ToArray(), 0, 13));
        stream.RemoveRange(0, headEnd + 20);

        Func<Msg, Msg> ask = message =>
        {
            // One text frame: 0x00, the message bytes in base64, then 0xFF.
            socket.Send(new byte[] { 0 }.Concat(Encoding.ASCII.GetBytes(Convert.ToBase64String(Bytes(message)))).Concat(new byte[] { 0xFF }).ToArray());
            // Reads until the reply's closing 0xFF; index 0 holds its opening 0x00, so the payload
            // runs from 1 to end - 1.
            readUntil(() => stream.IndexOf(0xFF) > 0);
            var end = stream.IndexOf(0xFF);
            var bytes = Convert.FromBase64String(Encoding.ASCII.GetString(stream.ToArray(), 1, end - 1));
            stream.RemoveRange(0, end + 1);
            var collector = new ClientTests.Collector();
            new BinaryMessageSerializer().Deserialize(bytes, 0, bytes.Length, collector);
            return collector.Got.Single();
        };
        Assert.True(ask(new Msg("join", room.JoinKey)).GetBoolean(0));
        Assert.Equal("hi", ask(new Msg("chat", "hi")).GetString(0));
        socket.Close();
    }
}
