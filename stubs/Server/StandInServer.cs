// Stand-in for the API server and the game server: what both parts share, and starting and stopping them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Threading.Tasks;
using PlayerIOClient.Internal;

/// <summary>
/// The API part answers HTTP calls on 127.0.0.1:ApiPort, the game part admits the connections
/// that bring a join key from the API part on 127.0.0.1:GamePort. Port 0 picks a free port.
/// </summary>
public partial class StandInServer
{
    private class Room
    {
        public string Id;
        public string Type;
        public bool Visible;
        public List<ApiChannel.KeyValue> Data;
        public List<TcpSocket> Members = new List<TcpSocket>();
    }

    private readonly object sync = new object();
    private readonly HashSet<string> tokens = new HashSet<string>();
    private readonly List<Room> rooms = new List<Room>();
    private readonly Dictionary<string, Room> joinKeys = new Dictionary<string, Room>();
    private readonly List<TcpSocket> sockets = new List<TcpSocket>();
    private readonly Dictionary<TcpSocket, Room> memberOf = new Dictionary<TcpSocket, Room>();
    private byte[] publicKey;
    private readonly string redirectMap;
    private readonly TextWriter output;
    private TcpListener api;
    private TcpListener game;

    public StandInServer(int apiPort, int gamePort, string gameFSRedirectMap, TextWriter output)
    {
        api = new TcpListener(IPAddress.Loopback, apiPort);
        game = new TcpListener(IPAddress.Loopback, gamePort);
        redirectMap = gameFSRedirectMap ?? "";
        this.output = output;
    }

    public int ApiPort { get { return ((IPEndPoint)api.LocalEndpoint).Port; } }

    public int GamePort { get { return ((IPEndPoint)game.LocalEndpoint).Port; } }

    public void Start()
    {
        // Only the public half is kept: nothing here logs in with the key.
        publicKey = RSA.Create().ExportSubjectPublicKeyInfo();
        api.Start();
        game.Start();
        Task.Run(async () =>
        {
            while (true)
            {
                TcpClient client;
                try { client = await api.AcceptTcpClientAsync(); }
                catch (Exception) { return; }
                _ = Task.Run(() => serveApi(client));
            }
        });
        Task.Run(async () =>
        {
            while (true)
            {
                Socket socket;
                try { socket = await game.AcceptSocketAsync(); }
                catch (Exception) { return; }
                serveGame(socket);
            }
        });
    }

    /// <summary>
    /// Stops listening and drops every game connection.
    /// </summary>
    public void Stop()
    {
        api.Stop();
        game.Stop();
        List<TcpSocket> open;
        lock (sync) open = new List<TcpSocket>(sockets);
        foreach (var socket in open)
            socket.Disconnect();
    }

    private void write(string line)
    {
        lock (output) output.WriteLine(line);
    }
}
