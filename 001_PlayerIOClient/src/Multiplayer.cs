/*
 * Declares the public room API: an abstract Multiplayer that lists rooms and creates or joins
 * them, reporting results only through success and error callbacks. It also declares the small
 * types those calls return. The development server, the endpoint filter delegate and
 * UseSecureConnections are only stored here, and their effect is left to the implementing class.
 * ServerEndpoint and RoomInfo are set once at construction and read-only to callers afterwards,
 * and PlayerIOError carries a server error code inside an exception.
 */
using PlayerIOClient.Internal;
using System;
using System.Collections.Generic;
using System.Security.Cryptography;

namespace PlayerIOClient
{
    /// <summary>
    /// Can be used to override the default endpoint used when requesting an endpoint from the server.
    /// </summary>
    /// <param name="gameServerEndpoint">Endpoint received from server</param>
    /// <returns>Can return a different endpoint that will be used when connecting</returns>
    public delegate ServerEndpoint GameServerEndpointFilterDelegate(ServerEndpoint gameServerEndpoint);

    /// <summary>
    /// Exposes APIs to list, create, and join online rooms.
    /// </summary>
    public abstract class Multiplayer
    {
        /// <summary>
        /// Null means no development server is set; the setter accepts any value, including null to
        /// clear it.
        /// </summary>
        private ServerEndpoint developmentServer = null;
        /// <summary>
        /// Stays null unless a caller assigns a delegate; the property does no checking of its own.
        /// </summary>
        private GameServerEndpointFilterDelegate gameServerEndpointFilter = null;

        /// <summary>
        /// Returns the development server endpoint. Null if no development server is set.
        /// </summary>
        public ServerEndpoint DevelopmentServer { get { return developmentServer; } set { developmentServer = value; } }

        /// <summary>
        /// Delegate that can be used to override default endpoint when joining a room.
        /// </summary>
        public GameServerEndpointFilterDelegate GameServerEndpointFilter { get { return gameServerEndpointFilter; } set { gameServerEndpointFilter = value; } }

        /// <summary>
        /// Return a list of available rooms of a specified type.
        /// </summary>
        /// <param name="roomType">Type of room to search.</param>
        /// <param name="searchCriteria">Specific search criteria for the given type.</param>
        /// <param name="resultLimit">The number of rooms to return. Limit is 100 entries.</param>
        /// <param name="resultOffset">Number of entries to offset the search.</param>
        /// <param name="successCallback">
        /// Invoked when rooms are fetched. Contains array with information about the rooms found. If no rooms are found, the array is empty.
        /// </param>
        /// <param name="errorCallback">Invoked if an error occurs trying to fetch a list of rooms.</param>
        public abstract void ListRooms(string roomType, Dictionary<string, string> searchCriteria, int resultLimit, int resultOffset, Callback<RoomInfo[]> successCallback, Callback<PlayerIOError> errorCallback);

        /// <summary>
        /// Creates or joins an online room on the Player.IO servers.
        /// </summary>
        /// <param name="roomId">Id of the room</param>
        /// <param name="roomType">Type of room to create. Same as in the Game Management interface on the Player.IO website.</param>
        /// <param name="visible">Indicates if the room would be visible when search for using the ListRooms method.</param>
        /// <param name="roomData">Custom room data that can be used when using ListRooms to narrow the search.</param>
        /// <param name="joinData">Optional data sent to the game server when joining the room.</param>
        /// <param name="successCallback">Invoked when conencted to a room. The connection parameter contains information and methods you can use on the room.</param>
        /// <param name="errorCallback">Invoked if an error occurs when creating or joining a room.</param>
        /// <returns>Void. Results from the server will be returned through the provided callback methods.</returns>
        public abstract void CreateJoinRoom(string roomId, string roomType, bool visible, Dictionary<string, string> roomData, Dictionary<string, string> joinData, Callback<Connection> successCallback, Callback<PlayerIOError> errorCallback);

        /// <summary>
        /// Plain auto-property with no logic; whether it changes any connection depends on the
        /// implementing class.
        /// </summary>
        public bool UseSecureConnections { get; set; }
    }

    /// <summary>
    /// Represents an endpoint for communicating with the Player.IO servers.
    /// </summary>
    public sealed class ServerEndpoint
    {
        /// <summary>
        /// Creates a new endpoint.
        /// </summary>
        /// <param name="address">IP or host name of server</param>
        /// <param name="port">Port number of server</param>
        public ServerEndpoint(string address, int port)
        {
            // Neither value is validated, so an empty address or an out-of-range port is stored as
            // given.
            this.Address = address;
            this.Port = port;
        }

        /// <summary>
        /// IP or host name of server
        /// </summary>
        public string Address { get; private set; }

        /// <summary>
        /// Port number of server
        /// </summary>
        public int Port { get; private set; }
    }

    /// <summary>
    /// Represents an individual room.
    /// </summary>
    public class RoomInfo
    {
        /// <summary>
        /// Backing fields for RoomType and OnlineUsers, which only the constructor writes through
        /// private setters.
        /// </summary>
        private string roomType;
        private int onlineUsers;

        /// <summary>
        /// The constructor is internal, so code outside the library receives RoomInfo instances
        /// rather than building them.
        /// </summary>
        internal RoomInfo(string id, string roomType, int onlineUsers, Dictionary<string, string> roomData)
        {
            this.Id = id;
            this.RoomType = roomType;
            this.OnlineUsers = onlineUsers;
            // A null roomData becomes an empty dictionary, so RoomData is never null and lookups
            // need no null check.
            this.RoomData = roomData ?? new Dictionary<string, string>();
        }

        /// <summary>
        /// The room id of the room.
        /// </summary>
        public string Id { get; private set; }

        /// <summary>
        /// The private setter means the value is fixed once the constructor has run.
        /// </summary>
        public string RoomType { get { return roomType; } private set { roomType = value; } }

        public int OnlineUsers { get { return onlineUsers; } private set { onlineUsers = value; } }

        /// <summary>
        /// An optional dictionary of data about the room.
        /// </summary>
        public Dictionary<string, string> RoomData { get; private set; }
    }

    /// <summary>
    /// Represents an error that is received from the server.
    /// </summary>
    public class PlayerIOError : Exception
    {
        /// <summary>
        /// The given error code returned by the server
        /// </summary>
        public ErrorCode ErrorCode { get; private set; }

        /// <summary>
        /// Creates a new error using the specified error code and message.
        /// </summary>
        public PlayerIOError(ErrorCode errorCode, string message) : base(errorCode.ToString() + "; " + message)
        {
            // The base Exception message already starts with the code name, so code X with message
            // "bad" reads "X; bad"; ErrorCode keeps the enum value for checks in code.
            this.ErrorCode = errorCode;
        }
    }
}
