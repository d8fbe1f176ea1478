/*
 * Integration tests that join rooms on the shared Servers fixture and check messages, the endpoint
 * filter, a development server that refuses the join, failover across endpoints, and the
 * disconnect event. Join and Connect start an asynchronous join and run frames until one of the
 * two callbacks has set its result.
 */
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using PlayerIOClient;
using PlayerIOClient.Internal;
using Xunit;

public class RoomTests : IClassFixture<Servers>
{
    readonly Servers servers;

    public RoomTests(Servers servers)
    {
        this.servers = servers;
        // Each test instance points the API at the main fixture server before any call.
        PlayerIO.ApiEndpointUrl = Servers.Url(servers.Main);
    }

    static (Connection, PlayerIOError) Join(Multiplayer multiplayer)
    {
        Connection connection = null;
        PlayerIOError error = null;
        // Only one of the two callbacks fires, so the returned pair has exactly one value set.
        multiplayer.CreateJoinRoom(null, "duel", true, null, new Dictionary<string, string> { { "name", "alice" } }, c => connection = c, e => error = e);
        Frames.RunUntil(() => connection != null || error != null);
        return (connection, error);
    }

    // A port that nothing listens on.
    static int ClosedPort()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    [Fact]
    public void MessageComesBackWithEachValueOfItsType()
    {
        var (connection, _) = Join(Servers.Authenticate("game").Multiplayer);
        PlayerIOClient.Message received = null;
        connection.OnMessage += (sender, m) => received = m;
        connection.Send(PlayerIOClient.Message.Create("chat", "hi", 5, new byte[] { 1, 2 }));
        Frames.RunUntil(() => received != null);
        Assert.Equal("chat", received.Type);
        Assert.Equal("hi", Assert.IsType<string>(received[0]));
        Assert.Equal(5, Assert.IsType<int>(received[1]));
        Assert.Equal(new byte[] { 1, 2 }, Assert.IsType<byte[]>(received[2]));
        connection.Disconnect();
    }

    [Fact]
    public void FilteredEndpointToADeadPortIsUnableToConnect()
    {
        var multiplayer = Servers.Authenticate("game").Multiplayer;
        ServerEndpoint given = null;
        var dead = ClosedPort();
        // The filter records the endpoint it was given and swaps in the dead port. The later port
        // check shows it saw the API's endpoint.
        multiplayer.GameServerEndpointFilter = ep => { given = ep; return new ServerEndpoint("127.0.0.1", dead); };
        var (_, error) = Join(multiplayer);
        Assert.Equal(servers.Main.GamePort, given.Port);
        Assert.Contains("Unable to connect", error.Message);
    }

    [Fact]
    public void DevelopmentServerThatDoesNotKnowTheKeyRefusesTheJoin()
    {
        var multiplayer = Servers.Authenticate("game").Multiplayer;
        // The bare server has no record of the join key the API issued, so it refuses the join.
        multiplayer.DevelopmentServer = new ServerEndpoint("127.0.0.1", servers.Bare.GamePort);
        var (connection, error) = Join(multiplayer);
        Assert.Null(connection);
        Assert.Equal(ErrorCode.AccessDenied, error.ErrorCode);
        Assert.Contains("Unknown join key", error.Message);
    }

    // Joins as CreateJoinRoom does, over the endpoints given.
    static (Connection, PlayerIOError) Connect(ApiChannel channel, List<ApiChannel.ServerEndpoint> endpoints, string joinKey)
    {
        Connection connection = null;
        PlayerIOError error = null;
        // Reflection reaches the non-public connect. The argument array must match its parameter
        // order, or Invoke fails.
        var connect = typeof(__PlayerIO_Multiplayer_Experimental__).GetMethod("connect", BindingFlags.Instance | BindingFlags.NonPublic);
        connect.Invoke(new __PlayerIO_Multiplayer_Experimental__(channel), new object[] { endpoints, joinKey, new Dictionary<string, bool>(), null, (Callback<Connection>)(c => connection = c), (Callback<PlayerIOError>)(e => error = e) });
        Frames.RunUntil(() => connection != null || error != null);
        return (connection, error);
    }

    [Fact]
    public void UnresolvableAndDeadEndpointsFailOverToTheLiveOneAndNoEndpointIsAnError()
    {
        // The API gives one endpoint, so a host that does not resolve and a dead port go first here.
        var channel = Servers.Channel();
        var output = Servers.CreateRoom(channel);
        var endpoints = new List<ApiChannel.ServerEndpoint>
        {
            new ApiChannel.ServerEndpoint { Address = "nohost.invalid", Port = 80 },
            new ApiChannel.ServerEndpoint { Address = "127.0.0.1", Port = ClosedPort() }
        };
        // The live endpoint goes last, so success means both bad entries were tried and passed
        // over.
        endpoints.AddRange(output.Endpoints);

        var (connection, error) = Connect(channel, endpoints, output.JoinKey);
        Assert.Null(error);
        connection.Disconnect();

        (_, error) = Connect(channel, new List<ApiChannel.ServerEndpoint>(), output.JoinKey);
        Assert.Contains("no endpoints", error.Message);
    }

    [Fact]
    public void DisconnectFiresTheEvent()
    {
        var (connection, _) = Join(Servers.Authenticate("game").Multiplayer);
        string reason = null;
        // Registered before Disconnect so the event is not missed.
        connection.OnDisconnect += (sender, message) => reason = message;
        connection.Disconnect();
        Frames.RunUntil(() => reason != null);
        Assert.Equal("Disconnected", reason);
    }
}
