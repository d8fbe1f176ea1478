// Stand-in for the API server and the game server: the API part, HTTP calls with protobuf bodies.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text;
using PlayerIOClient.Internal;
using ErrorCode = PlayerIOClient.ErrorCode;

public partial class StandInServer
{
    /// <summary>
    /// Reads one request, answers it, and closes the connection.
    /// </summary>
    private void serveApi(TcpClient client)
    {
        using (client)
        {
            try
            {
                var stream = client.GetStream();
                var request = new HttpRequest();
                var buffer = new byte[8192];
                int count;
                while ((count = stream.Read(buffer, 0, buffer.Length)) > 0)
                {
                    if (request.AddBytes(buffer, 0, count))
                    {
                        var body = answer(request);
                        var head = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: " + body.Length + "\r\nConnection: close\r\n\r\n");
                        stream.Write(head, 0, head.Length);
                        stream.Write(body, 0, body.Length);
                        return;
                    }
                }
            }
            catch (Exception e)
            {
                write("API request failed: " + e.Message);
            }
        }
    }

    /// <summary>
    /// POST /methodId with the token in the playertoken header, or POST /unitywebgl with
    /// "[methodId|token]" ahead of the protobuf bytes.
    /// </summary>
    private byte[] answer(HttpRequest request)
    {
        int method;
        string token;
        var body = new MemoryStream();
        request.Body.CopyTo(body);
        var bytes = body.ToArray();
        if (request.Resource == "/unitywebgl")
        {
            var end = Array.IndexOf(bytes, (byte)']');
            var prefix = Encoding.UTF8.GetString(bytes, 0, end + 1).Trim('[', ']').Split('|');
            int.TryParse(prefix[0], out method);
            token = prefix.Length > 1 ? prefix[1] : null;
            bytes = bytes[(end + 1)..];
        }
        else
        {
            int.TryParse(request.Resource.TrimStart('/'), out method);
            request.Headers.TryGetValue("playertoken", out token);
        }
        // The client sends a single zero byte for a message with nothing in it.
        if (bytes.Length == 1 && bytes[0] == 0)
            bytes = new byte[0];
        var input = new MemoryStream(bytes);

        if (method == 13)
            return authenticate(ProtobufSerializer.Deserialize<ApiChannel.AuthenticateArgs>(input));
        lock (sync)
        {
            if (token == null || !tokens.Contains(token))
                return error(ErrorCode.AccessDenied, "Unknown player token");
        }
        switch (method)
        {
            case 27: return createJoinRoom(ProtobufSerializer.Deserialize<ApiChannel.CreateJoinRoomArgs>(input));
            case 30: return listRooms(ProtobufSerializer.Deserialize<ApiChannel.ListRoomsArgs>(input));
            case 50: return writeError(ProtobufSerializer.Deserialize<ApiChannel.WriteErrorArgs>(input));
            case 424: return reply(null, new ApiChannel.SecureLoginInfoOutput { PublicKey = publicKey, Nonce = Guid.NewGuid().ToString("N") });
            default: return error(ErrorCode.UnsupportedMethod, "Unknown method " + method);
        }
    }

    private byte[] authenticate(ApiChannel.AuthenticateArgs args)
    {
        // Any non-empty game id is accepted here, whereas the Player.IO service refuses a game id
        // it does not know.
        if (string.IsNullOrEmpty(args.GameId))
            return error(ErrorCode.MissingValue, "The game id is missing");
        var userId = "user" + Guid.NewGuid().ToString("N").Substring(0, 8);
        foreach (var argument in args.AuthenticationArguments ?? new List<ApiChannel.KeyValue>())
        {
            if (argument.Key == "userId")
                userId = argument.Value;
        }
        var segments = new List<ApiChannel.KeyValue>();
        foreach (var segment in args.PlayerInsightSegments ?? new List<string>())
        {
            var parts = segment.Split(new[] { ':' }, 2);
            segments.Add(new ApiChannel.KeyValue { Key = parts[0], Value = parts.Length > 1 ? parts[1] : "" });
        }
        var token = Guid.NewGuid().ToString("N");
        int online;
        lock (sync)
        {
            tokens.Add(token);
            online = memberOf.Count;
        }
        return reply(token, new ApiChannel.AuthenticateOutput
        {
            Token = token,
            UserId = userId,
            GameFSRedirectMap = redirectMap,
            PlayerInsightState = new ApiChannel.PlayerInsightStateData { PlayersOnline = online, Segments = segments }
        });
    }

    private byte[] createJoinRoom(ApiChannel.CreateJoinRoomArgs args)
    {
        if (string.IsNullOrEmpty(args.RoomType))
            return error(ErrorCode.MissingValue, "The room type is missing");
        var joinKey = Guid.NewGuid().ToString("N");
        Room room;
        lock (sync)
        {
            room = string.IsNullOrEmpty(args.RoomId) ? null : rooms.Find(r => r.Id == args.RoomId);
            if (room == null)
            {
                room = new Room { Id = string.IsNullOrEmpty(args.RoomId) ? Guid.NewGuid().ToString("N") : args.RoomId, Type = args.RoomType, Visible = args.Visible, Data = args.RoomData ?? new List<ApiChannel.KeyValue>() };
                rooms.Add(room);
            }
            joinKeys[joinKey] = room;
        }
        return reply(null, new ApiChannel.CreateJoinRoomOutput
        {
            RoomId = room.Id,
            JoinKey = joinKey,
            Endpoints = new List<ApiChannel.ServerEndpoint> { new ApiChannel.ServerEndpoint { Address = "127.0.0.1", Port = GamePort } }
        });
    }

    private byte[] listRooms(ApiChannel.ListRoomsArgs args)
    {
        if (string.IsNullOrEmpty(args.RoomType))
            return error(ErrorCode.MissingValue, "The room type is missing");
        var criteria = args.SearchCriteria ?? new List<ApiChannel.KeyValue>();
        var found = new List<ApiChannel.RoomInfoData>();
        var skip = args.ResultOffset;
        lock (sync)
        {
            foreach (var room in rooms)
            {
                if (!room.Visible || room.Type != args.RoomType || !criteria.TrueForAll(c => room.Data.Exists(d => d.Key == c.Key && d.Value == c.Value)))
                    continue;
                if (skip-- > 0)
                    continue;
                if (args.ResultLimit > 0 && found.Count == args.ResultLimit)
                    break;
                found.Add(new ApiChannel.RoomInfoData { Id = room.Id, RoomType = room.Type, OnlineUsers = room.Members.Count, RoomData = room.Data });
            }
        }
        return reply(null, new ApiChannel.ListRoomsOutput { Rooms = found });
    }

    private byte[] writeError(ApiChannel.WriteErrorArgs args)
    {
        write("Error from " + args.Source + ": " + args.Error + " (" + args.Details + ")" + (args.Stacktrace != null ? Environment.NewLine + args.Stacktrace : ""));
        return reply(null, new ApiChannel.WriteErrorOutput());
    }

    /// <summary>
    /// The body: 1, the token's length in two bytes big-endian and the token, or 0 for no token;
    /// then 1 and the output, or 0 and an ApiError.
    /// </summary>
    private static byte[] reply(string token, IProtobufMessage message, bool ok = true)
    {
        var body = new MemoryStream();
        if (token == null)
        {
            body.WriteByte(0);
        }
        else
        {
            var bytes = Encoding.UTF8.GetBytes(token);
            body.WriteByte(1);
            body.WriteByte((byte)(bytes.Length >> 8));
            body.WriteByte((byte)bytes.Length);
            body.Write(bytes, 0, bytes.Length);
        }
        body.WriteByte((byte)(ok ? 1 : 0));
        var content = ProtobufSerializer.Serialize(message);
        body.Write(content, 0, content.Length);
        return body.ToArray();
    }

    private static byte[] error(ErrorCode code, string message)
    {
        return reply(null, new ApiChannel.ApiError { ErrorCode = (int)code, Message = message }, false);
    }
}
