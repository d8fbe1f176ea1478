/*
 * Tests the PlayerIO client's API calls against servers that xUnit builds once per test class and
 * shares among its tests. Servers starts a main StandInServer with a GameFS map and a log writer,
 * and a bare one with neither. Its helpers start an asynchronous call, capture the result or error
 * from the callbacks, then wait with Frames.RunUntil. xUnit makes a new ApiTests for each test,
 * and its constructor points PlayerIO.ApiEndpointUrl back at the main server, so a test that
 * redirects the endpoint leaves later tests unaffected. The tests cover authentication, error
 * codes, room listing, error reports, secure login info and GameFS URLs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using PlayerIOClient;
using PlayerIOClient.Internal;
using Xunit;

// The stand-in servers for a test class: Main with a GameFS map, Bare with none.
public class Servers : IDisposable
{
    /// <summary>
    /// The main server's log; tests read it only inside lock (servers.Log).
    /// </summary>
    public readonly StringWriter Log = new StringWriter();
    public readonly StandInServer Main;
    public readonly StandInServer Bare;

    public Servers()
    {
        Main = new StandInServer(0, 0, "cdnmap|http://cdn.local/game/|cdnmapsecure|https://cdn.local/game/|logo.png|logo-v2.png", Log);
        Main.Start();
        Bare = new StandInServer(0, 0, "", TextWriter.Null);
        Bare.Start();
    }

    public static string Url(StandInServer server)
    {
        return "http://127.0.0.1:" + server.ApiPort;
    }

    /// <summary>
    /// Ends when either callback fires, then fails the test on any error, so callers always get a
    /// client.
    /// </summary>
    public static Client Authenticate(string gameId, Dictionary<string, string> arguments = null, string[] segments = null)
    {
        Client client = null;
        PlayerIOError error = null;
        PlayerIO.Authenticate(gameId, "public", arguments, segments, c => client = c, e => error = e);
        Frames.RunUntil(() => client != null || error != null);
        Assert.Null(error);
        return client;
    }

    public static ApiChannel Channel()
    {
        var channel = new ApiChannel.UnityChannel(PlayerIO.ApiEndpointUrl);
        ApiChannel.AuthenticateOutput output = null;
        // Waits for the authentication before returning the channel; a failure is rethrown inside
        // the callback.
        channel.Authenticate("game", "public", null, null, null, null, null, o => output = o, e => throw e);
        Frames.RunUntil(() => output != null);
        return channel;
    }

    // A room made as Multiplayer.CreateJoinRoom makes it, with the join key it would join with.
    public static ApiChannel.CreateJoinRoomOutput CreateRoom(ApiChannel channel)
    {
        ApiChannel.CreateJoinRoomOutput output = null;
        channel.CreateJoinRoom(null, "duel", true, null, null, false, false, o => output = o, e => throw e);
        Frames.RunUntil(() => output != null);
        return output;
    }

    public void Dispose()
    {
        Main.Stop();
        Bare.Stop();
    }
}

public class ApiTests : IClassFixture<Servers>
{
    readonly Servers servers;

    public ApiTests(Servers servers)
    {
        this.servers = servers;
        // Reset for every test, because the endpoint is static and some tests point it elsewhere.
        PlayerIO.ApiEndpointUrl = Servers.Url(servers.Main);
    }

    static Connection CreateRoom(Client client, string id, string type, string mode)
    {
        Connection connection = null;
        // Gives each room the data mode=<mode> that ListRooms criteria filter on; the open
        // connection is the room's one online user.
        client.Multiplayer.CreateJoinRoom(id, type, true, new Dictionary<string, string> { { "mode", mode } }, null, c => connection = c, e => throw e);
        Frames.RunUntil(() => connection != null);
        return connection;
    }

    static RoomInfo[] ListRooms(Client client, string type, Dictionary<string, string> criteria, int limit, int offset)
    {
        RoomInfo[] rooms = null;
        client.Multiplayer.ListRooms(type, criteria, limit, offset, r => rooms = r, e => throw e);
        Frames.RunUntil(() => rooms != null);
        return rooms;
    }

    [Fact]
    public void AuthenticateGivesTheUserAndTheSegments()
    {
        var client = Servers.Authenticate("game", new Dictionary<string, string> { { "userId", "alice" } }, new[] { "level:5" });
        Assert.Equal("alice", client.ConnectUserId);
        Assert.Equal("5", client.PlayerInsight.Segments["level"]);
    }

    [Fact]
    public void EmptyGameIdGivesTheServersError()
    {
        PlayerIOError error = null;
        PlayerIO.Authenticate("", "public", null, null, c => { }, e => error = e);
        Frames.RunUntil(() => error != null);
        Assert.Equal(ErrorCode.MissingValue, error.ErrorCode);
        Assert.Contains("The game id is missing", error.Message);
    }

    [Fact]
    public void AnswerCutShortGivesAGeneralError()
    {
        // No token, status 1, then a string field whose five bytes never come.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        Task.Run(() =>
        {
            using (var client = listener.AcceptTcpClient())
            {
                var stream = client.GetStream();
                var request = new HttpRequest();
                var buffer = new byte[8192];
                // Answers only after HttpRequest.AddBytes reports that the whole request has
                // arrived.
                while (!request.AddBytes(buffer, 0, stream.Read(buffer, 0, buffer.Length))) { }
                // Content-Length matches the four body bytes, so the HTTP response itself is
                // complete and only the message inside is short.
                var answer = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: 4\r\nConnection: close\r\n\r\n\0\x01\x0A\x05");
                stream.Write(answer, 0, answer.Length);
            }
        });
        PlayerIO.ApiEndpointUrl = "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port;
        PlayerIOError error = null;
        PlayerIO.Authenticate("game", "public", null, null, c => { }, e => error = e);
        Frames.RunUntil(() => error != null);
        listener.Stop();
        Assert.Equal(ErrorCode.GeneralError, error.ErrorCode);
    }

    [Fact]
    public void ListRoomsFiltersByTypeAndCriteriaAndPages()
    {
        var client = Servers.Authenticate("game");
        var connections = new[]
        {
            CreateRoom(client, "duel-a", "lobby", "duel"),
            CreateRoom(client, "duel-b", "lobby", "duel"),
            CreateRoom(client, "team-a", "lobby", "team"),
            CreateRoom(client, "duel-c", "arena", "duel"),
        };

        // Limit 0 and offset 0 return every match: duel-a and duel-b match, while team-a fails the
        // criteria and duel-c the type.
        var duels = ListRooms(client, "lobby", new Dictionary<string, string> { { "mode", "duel" } }, 0, 0);
        Assert.Equal(new[] { "duel-a", "duel-b" }, Array.ConvertAll(duels, r => r.Id));
        Assert.All(duels, r => Assert.Equal(("lobby", 1, "duel"), (r.RoomType, r.OnlineUsers, r.RoomData["mode"])));

        // Without criteria the lobby rooms are duel-a, duel-b and team-a; offset 1 and limit 1
        // leave duel-b.
        var page = ListRooms(client, "lobby", null, 1, 1);
        Assert.Equal(new[] { "duel-b" }, Array.ConvertAll(page, r => r.Id));

        // Closes the connections, since the main server stays up for the class's other tests.
        foreach (var connection in connections)
            connection.Disconnect();
    }

    [Fact]
    public void WriteErrorReachesTheServersLog()
    {
        Servers.Channel().WriteError("Unity", "Boom", "in level 3", "at Player.Jump()", null);
        // Nothing comes back to wait on, so the log is polled; the message appears with its
        // details in brackets, as "Boom (in level 3)", followed by the stack text.
        Frames.RunUntil(() => { lock (servers.Log) return servers.Log.ToString().Contains("Boom (in level 3)"); });
        lock (servers.Log) Assert.Contains("at Player.Jump()", servers.Log.ToString());
    }

    [Fact]
    public void SecureLoginInfoGivesAKeyAndANonce()
    {
        ApiChannel.SecureLoginInfoOutput output = null;
        Servers.Channel().SimpleUserGetSecureLoginInfo(o => output = o, e => throw e);
        Frames.RunUntil(() => output != null);
        Assert.NotEmpty(output.PublicKey);
        Assert.NotEmpty(output.Nonce);
    }

    [Fact]
    public void GameFSMapsPathsToTheCdn()
    {
        var client = Servers.Authenticate("game");
        Assert.Equal("http://cdn.local/game/logo-v2.png", client.GameFS.GetUrl("logo.png", false));
        Assert.Equal("https://cdn.local/game/logo-v2.png", client.GameFS.GetUrl("logo.png", true));
        Assert.Equal("http://cdn.local/game/music.ogg", client.GameFS.GetUrl("music.ogg", false));

        // Through the bare server the client has no map, so GetUrl returns the path unchanged.
        PlayerIO.ApiEndpointUrl = Servers.Url(servers.Bare);
        var unmapped = Servers.Authenticate("unmapped-game");
        Assert.Equal("logo.png", unmapped.GameFS.GetUrl("logo.png", false));
    }
}
