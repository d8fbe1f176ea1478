// Stand-in for the API server and the game server: the game part, rooms joined with a key from the API part.
using System.Collections.Generic;
using System.Net.Sockets;
using PlayerIOClient.Internal;
using ErrorCode = PlayerIOClient.ErrorCode;

public partial class StandInServer
{
    private void serveGame(Socket accepted)
    {
        var socket = new TcpSocket(accepted);
        socket.MessageReceived = received;
        socket.Disconnected = left;
        lock (sync) sockets.Add(socket);
        socket.Start();
    }

    /// <summary>
    /// The first message must be a join with a key that the API part gave; every later one goes
    /// to each member of the room, the sender too.
    /// </summary>
    private void received(TcpSocket socket, Message message)
    {
        List<TcpSocket> members;
        lock (sync)
        {
            Room room;
            if (!memberOf.TryGetValue(socket, out room))
            {
                var key = message.Type == "join" && message.Count > 0 ? message[0] as string : null;
                if (key == null || !joinKeys.TryGetValue(key, out room))
                {
                    socket.Send(new Message("playerio.joinresult", false, (int)ErrorCode.AccessDenied, "Unknown join key"));
                    return;
                }
                memberOf[socket] = room;
                room.Members.Add(socket);
                socket.Send(new Message("playerio.joinresult", true));
                return;
            }
            members = new List<TcpSocket>(room.Members);
        }
        foreach (var member in members)
            member.Send(message);
    }

    private void left(TcpSocket socket)
    {
        lock (sync)
        {
            Room room;
            if (memberOf.TryGetValue(socket, out room))
                room.Members.Remove(socket);
            memberOf.Remove(socket);
            sockets.Remove(socket);
        }
    }
}
