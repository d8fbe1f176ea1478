using PlayerIOClient.Internal;
using System;
using System.Collections.Generic;

namespace PlayerIOClient
{
    /// <summary>
    /// A callback with one value.
    /// </summary>
    public delegate void Callback<T>(T value);

    /// <summary>
    /// The error codes that a PlayerIOError can carry.
    /// </summary>
    public enum ErrorCode
    {
        UnsupportedMethod,
        GeneralError,
        AccessDenied,
        MissingValue,
        NetworkIssue
    }

    /// <summary>
    /// Entry point: authenticates with the API server and hands back a client.
    /// </summary>
    public static class PlayerIO
    {
        /// <summary>
        /// The URL of the API server that new clients talk to.
        /// </summary>
        public static string ApiEndpointUrl = "http://api.playerio.com";

        /// <summary>
        /// Authenticates with the given game and connection, and hands back a client for the player.
        /// </summary>
        /// <param name="gameId">The Id of the game</param>
        /// <param name="connectionId">The id of the connection, as given in the game's settings</param>
        /// <param name="authenticationArguments">Arguments for the connection's authentication</param>
        /// <param name="playerInsightSegments">Optional segments that the player matches</param>
        /// <param name="successCallback">Invoked with the client once authenticated</param>
        /// <param name="errorCallback">Invoked if authentication fails</param>
        public static void Authenticate(string gameId, string connectionId, Dictionary<string, string> authenticationArguments, string[] playerInsightSegments, Callback<Client> successCallback, Callback<PlayerIOError> errorCallback)
        {
            var channel = new ApiChannel.UnityChannel(ApiEndpointUrl);
            channel.Authenticate(gameId, connectionId, authenticationArguments, PlayerInsightHelper.GetSegments(playerInsightSegments), null, null, RoomInfoUtil.GetPlayCodes(), delegate(ApiChannel.AuthenticateOutput output)
            {
                RoomInfoUtil.SetPlayCodes(output.NewPlayCodes);
                __PlayerIO_GameFS_Map__.SetMap(gameId, output.GameFSRedirectMap);
                if (successCallback != null) successCallback(new Client(channel, gameId, output));
            }, errorCallback);
        }
    }

    /// <summary>
    /// An authenticated player's access to the game's services.
    /// </summary>
    public class Client
    {
        internal Client(ApiChannel channel, string gameId, ApiChannel.AuthenticateOutput output)
        {
            var state = output.PlayerInsightState ?? new ApiChannel.PlayerInsightStateData();
            ConnectUserId = output.UserId;
            Multiplayer = new __PlayerIO_Multiplayer_Experimental__(channel);
            PlayerInsight = new PlayerInsightHelper { PlayersOnline = state.PlayersOnline, Segments = ConvertUtil.Convert(state.Segments) };
            PublishingNetwork = new PublishingNetworkHelper { Channel = channel };
            GameFS = new __PlayerIO_GameFS_Map__(gameId);
        }

        /// <summary>
        /// The user id of the authenticated player.
        /// </summary>
        public string ConnectUserId { get; private set; }

        public Multiplayer Multiplayer { get; private set; }

        public PlayerInsight PlayerInsight { get; private set; }

        public PublishingNetwork PublishingNetwork { get; private set; }

        public GameFS GameFS { get; private set; }
    }

    /// <summary>
    /// What the server knows about the game's players.
    /// </summary>
    public abstract class PlayerInsight
    {
        /// <summary>
        /// The number of players online in the game.
        /// </summary>
        public int PlayersOnline { get; internal set; }

        /// <summary>
        /// The segments that the player is in.
        /// </summary>
        public Dictionary<string, string> Segments { get; internal set; }
    }

    /// <summary>
    /// Shows the publishing network's dialogs.
    /// </summary>
    public abstract class PublishingNetwork
    {
        internal ApiChannel Channel;

        /// <summary>
        /// Shows the named dialog with the given arguments; the callback gets the dialog's result.
        /// </summary>
        public void ShowDialog(string dialog, Dictionary<string, string> arguments, Callback<Dictionary<string, string>> callback)
        {
            PublishingNetworkHelper.ShowDialog(dialog, arguments, Channel, callback);
        }
    }

    /// <summary>
    /// Gives the URLs of the game's files.
    /// </summary>
    public abstract class GameFS
    {
        /// <summary>
        /// Returns the URL of the file at the given path, from the secure base URL when secure is true.
        /// </summary>
        public abstract string GetUrl(string path, bool secure);
    }

    /// <summary>
    /// Represents an error from a registration, with what was wrong in each field.
    /// </summary>
    public class PlayerIORegistrationError : PlayerIOError
    {
        public string UsernameError { get; private set; }
        public string PasswordError { get; private set; }
        public string EmailError { get; private set; }
        public string CaptchaError { get; private set; }

        public PlayerIORegistrationError(ErrorCode errorCode, string message, string usernameError, string passwordError, string emailError, string captchaError) : base(errorCode, message)
        {
            UsernameError = usernameError;
            PasswordError = passwordError;
            EmailError = emailError;
            CaptchaError = captchaError;
        }
    }
}
