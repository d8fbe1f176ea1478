/*
 * Runs two demonstrations. Framework builds a button whose sprite is half opaque and half
 * transparent, and a panel, then prints what their components report after frames run. Client runs
 * only when an API address is given. It authenticates, creates two rooms, lists one, sends a
 * message and waits for the reply and the disconnect, pumping frames through RunUntil after each
 * asynchronous call.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using Framework.Touch;
using Framework.Utils;
using UnityEngine;
using UnityEngine.UI;
using PlayerIOClient;

class Program
{
    static void Main(string[] args)
    {
        Framework();
        if (args.Length > 0)
            Client(args[0]);
    }

    // The engine's part for 002_Framework: build the objects, run a frame, and ask the components.
    static void Framework()
    {
        // Two pixels: the left opaque white, the right fully transparent.
        var texture = new Texture2D(2, 1);
        texture.SetPixel(0, 0, new Color(1, 1, 1, 1));
        texture.SetPixel(1, 0, new Color(1, 1, 1, 0));
        texture.Apply();

        var button = new GameObject("Button");
        RectTransform rect = button.AddComponent<RectTransform>();
        rect.sizeDelta = new Vector2(200, 100);
        rect.position = new Vector2(100, 50);
        // The sprite covers the whole 2 by 1 texture, with its pivot at the centre.
        button.AddComponent<Image>().sprite = Sprite.Create(texture, new Rect(0, 0, 2, 1), new Vector2(0.5f, 0.5f));
        var check = button.AddComponent<TransparentRaycastCheck>();
        Host.RunFrame();

        // The rect spans x 0..200, so x 50 is over the opaque half and x 150 over the transparent one.
        Console.WriteLine("opaque half: " + check.IsRaycastLocationValid(new Vector2(50, 50), null));
        Console.WriteLine("transparent half: " + check.IsRaycastLocationValid(new Vector2(150, 50), null));

        var panel = new GameObject("Panel");
        panel.AddComponent<DeactivateOnAwake>();
        Console.WriteLine("after Awake: activeSelf " + panel.activeSelf);
        panel.SetActive(true);
        // A frame runs before activeSelf is read again, so the print reflects whatever the
        // components do in that frame.
        Host.RunFrame();
        Console.WriteLine("after SetActive(true): activeSelf " + panel.activeSelf);
    }

    // The game script's part for 001_PlayerIOClient, against the stand-in server's API at apiAddress.
    static void Client(string apiAddress)
    {
        // Set before Authenticate, the first call that reaches the API.
        PlayerIO.ApiEndpointUrl = apiAddress;
        Client client = null;
        // authenticate in Api.cs takes the userId argument as the user id, so alice is printed
        // against that server.
        PlayerIO.Authenticate("example-game", "public", new Dictionary<string, string> { { "userId", "alice" } }, null, c => client = c, Fail);
        RunUntil(() => client != null);
        Console.WriteLine("authenticated as " + client.ConnectUserId);

        Connection duel = null;
        Connection team = null;
        // A null room id makes createJoinRoom in Api.cs create a new room each time, so duel and
        // team are separate rooms.
        client.Multiplayer.CreateJoinRoom(null, "lobby", true, new Dictionary<string, string> { { "mode", "duel" } }, null, c => duel = c, Fail);
        client.Multiplayer.CreateJoinRoom(null, "lobby", true, new Dictionary<string, string> { { "mode", "team" } }, null, c => team = c, Fail);
        RunUntil(() => duel != null && team != null);

        RoomInfo[] rooms = null;
        // Only rooms whose data holds mode=duel match, up to 10 from offset 0, so the team room is
        // left out.
        client.Multiplayer.ListRooms("lobby", new Dictionary<string, string> { { "mode", "duel" } }, 10, 0, r => rooms = r, Fail);
        RunUntil(() => rooms != null);
        foreach (var room in rooms)
        {
            var data = new List<string>();
            foreach (var entry in room.RoomData)
                data.Add(entry.Key + "=" + entry.Value);
            Console.WriteLine("room " + room.Id + ": type " + room.RoomType + ", online " + room.OnlineUsers + ", data " + string.Join(",", data));
        }
        Console.WriteLine("logo.png is at " + client.GameFS.GetUrl("logo.png", false));

        PlayerIOClient.Message reply = null;
        var disconnected = false;
        duel.OnMessage += (sender, m) => reply = m;
        duel.OnDisconnect += (sender, reason) => disconnected = true;
        // These value types decide the getters below: GetString(0), GetInt(1) for the int 5 and
        // GetByteArray(2).
        duel.Send(PlayerIOClient.Message.Create("chat", "hi", 5, new byte[] { 1, 2 }));
        RunUntil(() => reply != null);
        Console.WriteLine("back from the room: " + reply.Type + " " + reply.GetString(0) + " " + reply.GetInt(1) + " [" + string.Join(",", reply.GetByteArray(2)) + "]");
        duel.Disconnect();
        team.Disconnect();
        // Only duel's OnDisconnect is watched.
        RunUntil(() => disconnected);
        Console.WriteLine("disconnected");
    }

    static void Fail(PlayerIOError error)
    {
        Console.WriteLine("error: " + error.Message);
        // Exiting ends the run, so RunUntil never waits on a call that failed.
        Environment.Exit(1);
    }

    // Callbacks reach the game only while frames run.
    static void RunUntil(Func<bool> done)
    {
        var clock = Stopwatch.StartNew();
        // done is checked before each frame, so no frame runs once it already holds; after 10
        // seconds a TimeoutException ends the wait.
        while (!done())
        {
            if (clock.ElapsedMilliseconds > 10000)
                throw new TimeoutException("No answer from " + PlayerIO.ApiEndpointUrl);
            Host.RunFrame();
            Thread.Sleep(1);
        }
    }
}
