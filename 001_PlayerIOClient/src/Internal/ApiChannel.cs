using System;
using System.Collections.Generic;
using System.Collections;
using System.Text;
using System.IO;
using PlayerIOClient.Internal;
using WireType = Google.Protobuf.WireFormat.WireType;

namespace PlayerIOClient.Internal {
	public abstract class ApiChannel
	{
		public enum ApiSecuritySetting {RespectClientSetting, UseHttp, UseHttps};
		
		public class KeyValue : IProtobufMessage
		{
			private string _key;
			public string Key {
				get { return _key; }
				set { _key = value; }
			}
			
			private string _value;
			public string Value {
				get { return _value; }
				set { _value = value; }
			}
			public void Serialize(ProtobufWriter writer, object sizeCacheId)
			{
				if (Key != null) {
					writer.WriteTag(1, WireType.LengthDelimited);
					writer.WriteString(Key);
				}
				if (Value != null) {
					writer.WriteTag(2, WireType.LengthDelimited);
					writer.WriteString(Value);
				}
			}

			public void Deserialize(ProtobufReader reader)
			{
				int fieldNumber;
				WireType wireType;
				while (reader.ReadHeader(out fieldNumber, out wireType)) {
					switch (fieldNumber) {
						case 1:
							if (wireType == WireType.LengthDelimited) {
								Key = reader.ReadString();
							} else {
								throw new ProtobufException.WrongWireType(1, "Key");
							}
							continue;
						case 2:
							if (wireType == WireType.LengthDelimited) {
								Value = reader.ReadString();
							} else {
								throw new ProtobufException.WrongWireType(2, "Value");
							}
							continue;
						default:
							reader.Skip(fieldNumber, wireType);
							continue;
					}
				}
			}

			private object cachedSizeId;
			private int cachedSize;

			public int CalculateSize(object sizeCacheId)
			{
				if (cachedSizeId == sizeCacheId) {
					return cachedSize;
				}
				
				int size = 0;
				if (Key != null) {
					size += ProtobufSize.GetTagSize(1) + ProtobufSize.GetStringSize(Key);
				}
				if (Value != null) {
					size += ProtobufSize.GetTagSize(2) + ProtobufSize.GetStringSize(Value);
				}
				cachedSizeId = sizeCacheId;
				cachedSize = size;

				return size;
			}
		}
		public class PlayerInsightStateData : IProtobufMessage
		{
			private int _playersOnline;
			public int PlayersOnline {
				get { return _playersOnline; }
				set { _playersOnline = value; }
			}

			
			private List<ApiChannel.KeyValue> _segments;
			public List<ApiChannel.KeyValue> Segments {
				get { return _segments; }
				set { _segments = value; }
			}
			public void Serialize(ProtobufWriter writer, object sizeCacheId)
			{
				if (PlayersOnline != 0) {
					writer.WriteTag(1, WireType.Varint);
					writer.WriteInt32(PlayersOnline);
				}
				if (Segments != null && Segments.Count > 0) {
					foreach (ApiChannel.KeyValue element in Segments) {
						if (element != null) {
							writer.WriteTag(2, WireType.LengthDelimited);
							writer.WriteMessage(element, sizeCacheId);
						}
					}
				}
			}

			public void Deserialize(ProtobufReader reader)
			{
				int fieldNumber;
				WireType wireType;
				while (reader.ReadHeader(out fieldNumber, out wireType)) {
					switch (fieldNumber) {
						case 1:
							if (wireType == WireType.Varint) {
								PlayersOnline = reader.ReadInt32();
							} else {
								throw new ProtobufException.WrongWireType(1, "PlayersOnline");
							}
							continue;
						case 2:
							if (wireType == WireType.LengthDelimited) {
								if (Segments == null) {
									Segments = new List<ApiChannel.KeyValue>();
								}
								Segments.Add(reader.ReadMessage(new ApiChannel.KeyValue()));
							} else {
								throw new ProtobufException.WrongWireType(2, "Segments");
							}
							continue;
						default:
							reader.Skip(fieldNumber, wireType);
							continue;
					}
				}
			}

			private object cachedSizeId;
			private int cachedSize;

			public int CalculateSize(object sizeCacheId)
			{
				if (cachedSizeId == sizeCacheId) {
					return cachedSize;
				}
				
				int size = 0;
				if (PlayersOnline != 0) {
					size += ProtobufSize.GetTagSize(1) + ProtobufSize.GetInt32Size(PlayersOnline);
				}
				if (Segments != null && Segments.Count > 0) {
					foreach (ApiChannel.KeyValue element in Segments) {
						if (element != null) {
							size += ProtobufSize.GetTagSize(2) + ProtobufSize.GetMessageSize(element, sizeCacheId);
						}
					}
				}
				cachedSizeId = sizeCacheId;
				cachedSize = size;

				return size;
			}
		}
		public class ApiError : IProtobufMessage
		{
			private int _errorCode;
			public int ErrorCode {
				get { return _errorCode; }
				set { _errorCode = value; }
			}
			
			private string _message;
			public string Message {
				get { return _message; }
				set { _message = value; }
			}
			public void Serialize(ProtobufWriter writer, object sizeCacheId)
			{
				if (ErrorCode != 0) {
					writer.WriteTag(1, WireType.Varint);
					writer.WriteInt32(ErrorCode);
				}
				if (Message != null) {
					writer.WriteTag(2, WireType.LengthDelimited);
					writer.WriteString(Message);
				}
			}

			public void Deserialize(ProtobufReader reader)
			{
				int fieldNumber;
				WireType wireType;
				while (reader.ReadHeader(out fieldNumber, out wireType)) {
					switch (fieldNumber) {
						case 1:
							if (wireType == WireType.Varint) {
								ErrorCode = reader.ReadInt32();
							} else {
								throw new ProtobufException.WrongWireType(1, "ErrorCode");
							}
							continue;
						case 2:
							if (wireType == WireType.LengthDelimited) {
								Message = reader.ReadString();
							} else {
								throw new ProtobufException.WrongWireType(2, "Message");
							}
							continue;
						default:
							reader.Skip(fieldNumber, wireType);
							continue;
					}
				}
			}

			private object cachedSizeId;
			private int cachedSize;

			public int CalculateSize(object sizeCacheId)
			{
				if (cachedSizeId == sizeCacheId) {
					return cachedSize;
				}
				
				int size = 0;
				if (ErrorCode != 0) {
					size += ProtobufSize.GetTagSize(1) + ProtobufSize.GetInt32Size(ErrorCode);
				}
				if (Message != null) {
					size += ProtobufSize.GetTagSize(2) + ProtobufSize.GetStringSize(Message);
				}
				cachedSizeId = sizeCacheId;
				cachedSize = size;

				return size;
			}
		}
		public class AuthenticateArgs : IProtobufMessage
		{
			private string _gameId;
			public string GameId {
				get { return _gameId; }
				set { _gameId = value; }
			}
			
			private string _connectionId;
			public string ConnectionId {
				get { return _connectionId; }
				set { _connectionId = value; }
			}
			
			private List<ApiChannel.KeyValue> _authenticationArguments;
			public List<ApiChannel.KeyValue> AuthenticationArguments {
				get { return _authenticationArguments; }
				set { _authenticationArguments = value; }
			}
			
			private List<string> _playerInsightSegments;
			public List<string> PlayerInsightSegments {
				get { return _playerInsightSegments; }
				set { _playerInsightSegments = value; }
			}
			
			private string _clientAPI;
			public string ClientAPI {
				get { return _clientAPI; }
				set { _clientAPI = value; }
			}
			
			private List<ApiChannel.KeyValue> _clientInfo;
			public List<ApiChannel.KeyValue> ClientInfo {
				get { return _clientInfo; }
				set { _clientInfo = value; }
			}
			
			private List<string> _playCodes;
			public List<string> PlayCodes {
				get { return _playCodes; }
				set { _playCodes = value; }
			}
			public void Serialize(ProtobufWriter writer, object sizeCacheId)
			{
				if (GameId != null) {
					writer.WriteTag(1, WireType.LengthDelimited);
					writer.WriteString(GameId);
				}
				if (ConnectionId != null) {
					writer.WriteTag(2, WireType.LengthDelimited);
					writer.WriteString(ConnectionId);
				}
				if (AuthenticationArguments != null && AuthenticationArguments.Count > 0) {
					foreach (ApiChannel.KeyValue element in AuthenticationArguments) {
						if (element != null) {
							writer.WriteTag(3, WireType.LengthDelimited);
							writer.WriteMessage(element, sizeCacheId);
						}
					}
				}
				if (PlayerInsightSegments != null && PlayerInsightSegments.Count > 0) {
					foreach (string element in PlayerInsightSegments) {
						if (element != null) {
							writer.WriteTag(4, WireType.LengthDelimited);
							writer.WriteString(element);
						}
					}
				}
				if (ClientAPI != null) {
					writer.WriteTag(5, WireType.LengthDelimited);
					writer.WriteString(ClientAPI);
				}
				if (ClientInfo != null && ClientInfo.Count > 0) {
					foreach (ApiChannel.KeyValue element in ClientInfo) {
						if (element != null) {
							writer.WriteTag(6, WireType.LengthDelimited);
							writer.WriteMessage(element, sizeCacheId);
						}
					}
				}
				if (PlayCodes != null && PlayCodes.Count > 0) {
					foreach (string element in PlayCodes) {
						if (element != null) {
							writer.WriteTag(7, WireType.LengthDelimited);
							writer.WriteString(element);
						}
					}
				}
			}

			public void Deserialize(ProtobufReader reader)
			{
				int fieldNumber;
				WireType wireType;
				while (reader.ReadHeader(out fieldNumber, out wireType)) {
					switch (fieldNumber) {
						case 1:
							if (wireType == WireType.LengthDelimited) {
								GameId = reader.ReadString();
							} else {
								throw new ProtobufException.WrongWireType(1, "GameId");
							}
							continue;
						case 2:
							if (wireType == WireType.LengthDelimited) {
								ConnectionId = reader.ReadString();
							} else {
								throw new ProtobufException.WrongWireType(2, "ConnectionId");
							}
							continue;
						case 3:
							if (wireType == WireType.LengthDelimited) {
								if (AuthenticationArguments == null) {
									AuthenticationArguments = new List<ApiChannel.KeyValue>();
								}
								AuthenticationArguments.Add(reader.ReadMessage(new ApiChannel.KeyValue()));
							} else {
								throw new ProtobufException.WrongWireType(3, "AuthenticationArguments");
							}
							continue;
						case 4:
							if (wireType == WireType.LengthDelimited) {
								if (PlayerInsightSegments == null) {
									PlayerInsightSegments = new List<string>();
								}
								PlayerInsightSegments.Add(reader.ReadString());
							} else {
								throw new ProtobufException.WrongWireType(4, "PlayerInsightSegments");
							}
							continue;
						case 5:
							if (wireType == WireType.LengthDelimited) {
								ClientAPI = reader.ReadString();
							} else {
								throw new ProtobufException.WrongWireType(5, "ClientAPI");
							}
							continue;
						case 6:
							if (wireType == WireType.LengthDelimited) {
								if (ClientInfo == null) {
									ClientInfo = new List<ApiChannel.KeyValue>();
								}
								ClientInfo.Add(reader.ReadMessage(new ApiChannel.KeyValue()));
							} else {
								throw new ProtobufException.WrongWireType(6, "ClientInfo");
							}
							continue;
						case 7:
							if (wireType == WireType.LengthDelimited) {
								if (PlayCodes == null) {
									PlayCodes = new List<string>();
								}
								PlayCodes.Add(reader.ReadString());
							} else {
								throw new ProtobufException.WrongWireType(7, "PlayCodes");
							}
							continue;
						default:
							reader.Skip(fieldNumber, wireType);
							continue;
					}
				}
			}

			private object cachedSizeId;
			private int cachedSize;

			public int CalculateSize(object sizeCacheId)
			{
				if (cachedSizeId == sizeCacheId) {
					return cachedSize;
				}
				
				int size = 0;
				if (GameId != null) {
					size += ProtobufSize.GetTagSize(1) + ProtobufSize.GetStringSize(GameId);
				}
				if (ConnectionId != null) {
					size += ProtobufSize.GetTagSize(2) + ProtobufSize.GetStringSize(ConnectionId);
				}
				if (AuthenticationArguments != null && AuthenticationArguments.Count > 0) {
					foreach (ApiChannel.KeyValue element in AuthenticationArguments) {
						if (element != null) {
							size += ProtobufSize.GetTagSize(3) + ProtobufSize.GetMessageSize(element, sizeCacheId);
						}
					}
				}
				if (PlayerInsightSegments != null && PlayerInsightSegments.Count > 0) {
					foreach (string element in PlayerInsightSegments) {
						if (element != null) {
							size += ProtobufSize.GetTagSize(4) + ProtobufSize.GetStringSize(element);
						}
					}
				}
				if (ClientAPI != null) {
					size += ProtobufSize.GetTagSize(5) + ProtobufSize.GetStringSize(ClientAPI);
				}
				if (ClientInfo != null && ClientInfo.Count > 0) {
					foreach (ApiChannel.KeyValue element in ClientInfo) {
						if (element != null) {
							size += ProtobufSize.GetTagSize(6) + ProtobufSize.GetMessageSize(element, sizeCacheId);
						}
					}
				}
				if (PlayCodes != null && PlayCodes.Count > 0) {
					foreach (string element in PlayCodes) {
						if (element != null) {
							size += ProtobufSize.GetTagSize(7) + ProtobufSize.GetStringSize(element);
						}
					}
				}
				cachedSizeId = sizeCacheId;
				cachedSize = size;

				return size;
			}
		}
		public class AuthenticateOutput : IProtobufMessage
		{
			private string _token;
			public string Token {
				get { return _token; }
				set { _token = value; }
			}
			
			private string _userId;
			public string UserId {
				get { return _userId; }
				set { _userId = value; }
			}
			
			private bool _showBranding;
			public bool ShowBranding {
				get { return _showBranding; }
				set { _showBranding = value; }
			}

			
			private string _gameFSRedirectMap;
			public string GameFSRedirectMap {
				get { return _gameFSRedirectMap; }
				set { _gameFSRedirectMap = value; }
			}

			
			private ApiChannel.PlayerInsightStateData _playerInsightState;
			public ApiChannel.PlayerInsightStateData PlayerInsightState {
				get { return _playerInsightState; }
				set { _playerInsightState = value; }
			}

			
			private List<ApiChannel.StartDialog> _startDialogs;
			public List<ApiChannel.StartDialog> StartDialogs {
				get { return _startDialogs; }
				set { _startDialogs = value; }
			}
			
			private bool _isSocialNetworkUser;
			public bool IsSocialNetworkUser {
				get { return _isSocialNetworkUser; }
				set { _isSocialNetworkUser = value; }
			}
			
			private List<string> _newPlayCodes;
			public List<string> NewPlayCodes {
				get { return _newPlayCodes; }
				set { _newPlayCodes = value; }
			}
			
			private string _notificationClickPayload;
			public string NotificationClickPayload {
				get { return _notificationClickPayload; }
				set { _notificationClickPayload = value; }
			}
			
			private bool _isInstalledByPublishingNetwork;
			public bool IsInstalledByPublishingNetwork {
				get { return _isInstalledByPublishingNetwork; }
				set { _isInstalledByPublishingNetwork = value; }
			}
			
			private List<string> _deprecated1;
			public List<string> Deprecated1 {
				get { return _deprecated1; }
				set { _deprecated1 = value; }
			}

			
			private ApiSecuritySetting _apiSecurity;
			public ApiChannel.ApiSecuritySetting ApiSecurity {
				get { return _apiSecurity; }
				set { _apiSecurity = value; }
			}
			
			private List<string> _apiServerHosts;
			public List<string> ApiServerHosts {
				get { return _apiServerHosts; }
				set { _apiServerHosts = value; }
			}
			public void Serialize(ProtobufWriter writer, object sizeCacheId)
			{
				if (Token != null) {
					writer.WriteTag(1, WireType.LengthDelimited);
					writer.WriteString(Token);
				}
				if (UserId != null) {
					writer.WriteTag(2, WireType.LengthDelimited);
					writer.WriteString(UserId);
				}
				if (ShowBranding != false) {
					writer.WriteTag(3, WireType.Varint);
					writer.WriteBool(ShowBranding);
				}
				if (GameFSRedirectMap != null) {
					writer.WriteTag(4, WireType.LengthDelimited);
					writer.WriteString(GameFSRedirectMap);
				}
				if (PlayerInsightState != null) {
					writer.WriteTag(5, WireType.LengthDelimited);
					writer.WriteMessage(PlayerInsightState, sizeCacheId);
				}
				if (StartDialogs != null && StartDialogs.Count > 0) {
					foreach (ApiChannel.StartDialog element in StartDialogs) {
						if (element != null) {
							writer.WriteTag(6, WireType.LengthDelimited);
							writer.WriteMessage(element, sizeCacheId);
						}
					}
				}
				if (IsSocialNetworkUser != false) {
					writer.WriteTag(7, WireType.Varint);
					writer.WriteBool(IsSocialNetworkUser);
				}
				if (NewPlayCodes != null && NewPlayCodes.Count > 0) {
					foreach (string element in NewPlayCodes) {
						if (element != null) {
							writer.WriteTag(8, WireType.LengthDelimited);
							writer.WriteString(element);
						}
					}
				}
				if (NotificationClickPayload != null) {
					writer.WriteTag(9, WireType.LengthDelimited);
					writer.WriteString(NotificationClickPayload);
				}
				if (IsInstalledByPublishingNetwork != false) {
					writer.WriteTag(10, WireType.Varint);
					writer.WriteBool(IsInstalledByPublishingNetwork);
				}
				if (Deprecated1 != null && Deprecated1.Count > 0) {
					foreach (string element in Deprecated1) {
						if (element != null) {
							writer.WriteTag(11, WireType.LengthDelimited);
							writer.WriteString(element);
						}
					}
				}
				if (ApiSecurity != 0) {
					writer.WriteTag(12, WireType.Varint);
					writer.WriteInt32((int) ApiSecurity);
				}
				if (ApiServerHosts != null && ApiServerHosts.Count > 0) {
					foreach (string element in ApiServerHosts) {
						if (element != null) {
							writer.WriteTag(13, WireType.LengthDelimited);
							writer.WriteString(element);
						}
					}
				}
			}

			public void Deserialize(ProtobufReader reader)
			{
				int fieldNumber;
				WireType wireType;
				while (reader.ReadHeader(out fieldNumber, out wireType)) {
					switch (fieldNumber) {
						case 1:
							if (wireType == WireType.LengthDelimited) {
								Token = reader.ReadString();
							} else {
								throw new ProtobufException.WrongWireType(1, "Token");
							}
							continue;
						case 2:
							if (wireType == WireType.LengthDelimited) {
								UserId = reader.ReadString();
							} else {
								throw new ProtobufException.WrongWireType(2, "UserId");
							}
							continue;
						case 3:
							if (wireType == WireType.Varint) {
								ShowBranding = reader.ReadBool();
							} else {
								throw new ProtobufException.WrongWireType(3, "ShowBranding");
							}
							continue;
						case 4:
							if (wireType == WireType.LengthDelimited) {
								GameFSRedirectMap = reader.ReadString();
							} else {
								throw new ProtobufException.WrongWireType(4, "GameFSRedirectMap");
							}
							continue;
						case 5:
							if (wireType == WireType.LengthDelimited) {
								PlayerInsightState = reader.ReadMessage(new ApiChannel.PlayerInsightStateData());
							} else {
								throw new ProtobufException.WrongWireType(5, "PlayerInsightState");
							}
							continue;
						case 6:
							if (wireType == WireType.LengthDelimited) {
								if (StartDialogs == null) {
									StartDialogs = new List<ApiChannel.StartDialog>();
								}
								StartDialogs.Add(reader.ReadMessage(new ApiChannel.StartDialog()));
							} else {
								throw new ProtobufException.WrongWireType(6, "StartDialogs");
							}
							continue;
						case 7:
							if (wireType == WireType.Varint) {
								IsSocialNetworkUser = reader.ReadBool();
							} else {
								throw new ProtobufException.WrongWireType(7, "IsSocialNetworkUser");
							}
							continue;
						case 8:
							if (wireType == WireType.LengthDelimited) {
								if (NewPlayCodes == null) {
									NewPlayCodes = new List<string>();
								}
								NewPlayCodes.Add(reader.ReadString());
							} else {
								throw new ProtobufException.WrongWireType(8, "NewPlayCodes");
							}
							continue;
						case 9:
							if (wireType == WireType.LengthDelimited) {
								NotificationClickPayload = reader.ReadString();
							} else {
								throw new ProtobufException.WrongWireType(9, "NotificationClickPayload");
							}
							continue;
						case 10:
							if (wireType == WireType.Varint) {
								IsInstalledByPublishingNetwork = reader.ReadBool();
							} else {
								throw new ProtobufException.WrongWireType(10, "IsInstalledByPublishingNetwork");
							}
							continue;
						case 11:
							if (wireType == WireType.LengthDelimited) {
								if (Deprecated1 == null) {
									Deprecated1 = new List<string>();
								}
								Deprecated1.Add(reader.ReadString());
							} else {
								throw new ProtobufException.WrongWireType(11, "Deprecated1");
							}
							continue;
						case 12:
							if (wireType == WireType.Varint) {
								ApiSecurity = (ApiChannel.ApiSecuritySetting) reader.ReadInt32();
							} else {
								throw new ProtobufException.WrongWireType(12, "ApiSecurity");
							}
							continue;
						case 13:
							if (wireType == WireType.LengthDelimited) {
								if (ApiServerHosts == null) {
									ApiServerHosts = new List<string>();
								}
								ApiServerHosts.Add(reader.ReadString());
							} else {
								throw new ProtobufException.WrongWireType(13, "ApiServerHosts");
							}
							continue;
						default:
							reader.Skip(fieldNumber, wireType);
							continue;
					}
				}
			}

			private object cachedSizeId;
			private int cachedSize;

			public int CalculateSize(object sizeCacheId)
			{
				if (cachedSizeId == sizeCacheId) {
					return cachedSize;
				}
				
				int size = 0;
				if (Token != null) {
					size += ProtobufSize.GetTagSize(1) + ProtobufSize.GetStringSize(Token);
				}
				if (UserId != null) {
					size += ProtobufSize.GetTagSize(2) + ProtobufSize.GetStringSize(UserId);
				}
				if (ShowBranding != false) {
					size += ProtobufSize.GetTagSize(3) + ProtobufSize.GetBoolSize(ShowBranding);
				}
				if (GameFSRedirectMap != null) {
					size += ProtobufSize.GetTagSize(4) + ProtobufSize.GetStringSize(GameFSRedirectMap);
				}
				if (PlayerInsightState != null) {
					size += ProtobufSize.GetTagSize(5) + ProtobufSize.GetMessageSize(PlayerInsightState, sizeCacheId);
				}
				if (StartDialogs != null && StartDialogs.Count > 0) {
					foreach (ApiChannel.StartDialog element in StartDialogs) {
						if (element != null) {
							size += ProtobufSize.GetTagSize(6) + ProtobufSize.GetMessageSize(element, sizeCacheId);
						}
					}
				}
				if (IsSocialNetworkUser != false) {
					size += ProtobufSize.GetTagSize(7) + ProtobufSize.GetBoolSize(IsSocialNetworkUser);
				}
				if (NewPlayCodes != null && NewPlayCodes.Count > 0) {
					foreach (string element in NewPlayCodes) {
						if (element != null) {
							size += ProtobufSize.GetTagSize(8) + ProtobufSize.GetStringSize(element);
						}
					}
				}
				if (NotificationClickPayload != null) {
					size += ProtobufSize.GetTagSize(9) + ProtobufSize.GetStringSize(NotificationClickPayload);
				}
				if (IsInstalledByPublishingNetwork != false) {
					size += ProtobufSize.GetTagSize(10) + ProtobufSize.GetBoolSize(IsInstalledByPublishingNetwork);
				}
				if (Deprecated1 != null && Deprecated1.Count > 0) {
					foreach (string element in Deprecated1) {
						if (element != null) {
							size += ProtobufSize.GetTagSize(11) + ProtobufSize.GetStringSize(element);
						}
					}
				}
				if (ApiSecurity != 0) {
					size += ProtobufSize.GetTagSize(12) + ProtobufSize.GetInt32Size((int) ApiSecurity);
				}
				if (ApiServerHosts != null && ApiServerHosts.Count > 0) {
					foreach (string element in ApiServerHosts) {
						if (element != null) {
							size += ProtobufSize.GetTagSize(13) + ProtobufSize.GetStringSize(element);
						}
					}
				}
				cachedSizeId = sizeCacheId;
				cachedSize = size;

				return size;
			}
		}
		public class StartDialog : IProtobufMessage
		{
			private string _name;
			public string Name {
				get { return _name; }
				set { _name = value; }
			}

			
			private List<ApiChannel.KeyValue> _arguments;
			public List<ApiChannel.KeyValue> Arguments {
				get { return _arguments; }
				set { _arguments = value; }
			}
			public void Serialize(ProtobufWriter writer, object sizeCacheId)
			{
				if (Name != null) {
					writer.WriteTag(1, WireType.LengthDelimited);
					writer.WriteString(Name);
				}
				if (Arguments != null && Arguments.Count > 0) {
					foreach (ApiChannel.KeyValue element in Arguments) {
						if (element != null) {
							writer.WriteTag(2, WireType.LengthDelimited);
							writer.WriteMessage(element, sizeCacheId);
						}
					}
				}
			}

			public void Deserialize(ProtobufReader reader)
			{
				int fieldNumber;
				WireType wireType;
				while (reader.ReadHeader(out fieldNumber, out wireType)) {
					switch (fieldNumber) {
						case 1:
							if (wireType == WireType.LengthDelimited) {
								Name = reader.ReadString();
							} else {
								throw new ProtobufException.WrongWireType(1, "Name");
							}
							continue;
						case 2:
							if (wireType == WireType.LengthDelimited) {
								if (Arguments == null) {
									Arguments = new List<ApiChannel.KeyValue>();
								}
								Arguments.Add(reader.ReadMessage(new ApiChannel.KeyValue()));
							} else {
								throw new ProtobufException.WrongWireType(2, "Arguments");
							}
							continue;
						default:
							reader.Skip(fieldNumber, wireType);
							continue;
					}
				}
			}

			private object cachedSizeId;
			private int cachedSize;

			public int CalculateSize(object sizeCacheId)
			{
				if (cachedSizeId == sizeCacheId) {
					return cachedSize;
				}
				
				int size = 0;
				if (Name != null) {
					size += ProtobufSize.GetTagSize(1) + ProtobufSize.GetStringSize(Name);
				}
				if (Arguments != null && Arguments.Count > 0) {
					foreach (ApiChannel.KeyValue element in Arguments) {
						if (element != null) {
							size += ProtobufSize.GetTagSize(2) + ProtobufSize.GetMessageSize(element, sizeCacheId);
						}
					}
				}
				cachedSizeId = sizeCacheId;
				cachedSize = size;

				return size;
			}
		}
		public class ServerEndpoint : IProtobufMessage
		{
			private string _address;
			public string Address {
				get { return _address; }
				set { _address = value; }
			}
			
			private int _port;
			public int Port {
				get { return _port; }
				set { _port = value; }
			}
			public void Serialize(ProtobufWriter writer, object sizeCacheId)
			{
				if (Address != null) {
					writer.WriteTag(1, WireType.LengthDelimited);
					writer.WriteString(Address);
				}
				if (Port != 0) {
					writer.WriteTag(2, WireType.Varint);
					writer.WriteInt32(Port);
				}
			}

			public void Deserialize(ProtobufReader reader)
			{
				int fieldNumber;
				WireType wireType;
				while (reader.ReadHeader(out fieldNumber, out wireType)) {
					switch (fieldNumber) {
						case 1:
							if (wireType == WireType.LengthDelimited) {
								Address = reader.ReadString();
							} else {
								throw new ProtobufException.WrongWireType(1, "Address");
							}
							continue;
						case 2:
							if (wireType == WireType.Varint) {
								Port = reader.ReadInt32();
							} else {
								throw new ProtobufException.WrongWireType(2, "Port");
							}
							continue;
						default:
							reader.Skip(fieldNumber, wireType);
							continue;
					}
				}
			}

			private object cachedSizeId;
			private int cachedSize;

			public int CalculateSize(object sizeCacheId)
			{
				if (cachedSizeId == sizeCacheId) {
					return cachedSize;
				}
				
				int size = 0;
				if (Address != null) {
					size += ProtobufSize.GetTagSize(1) + ProtobufSize.GetStringSize(Address);
				}
				if (Port != 0) {
					size += ProtobufSize.GetTagSize(2) + ProtobufSize.GetInt32Size(Port);
				}
				cachedSizeId = sizeCacheId;
				cachedSize = size;

				return size;
			}
		}
		public class CreateJoinRoomArgs : IProtobufMessage
		{
			private string _roomId;
			public string RoomId {
				get { return _roomId; }
				set { _roomId = value; }
			}
			
			private string _roomType;
			public string RoomType {
				get { return _roomType; }
				set { _roomType = value; }
			}
			
			private bool _visible;
			public bool Visible {
				get { return _visible; }
				set { _visible = value; }
			}

			
			private List<ApiChannel.KeyValue> _roomData;
			public List<ApiChannel.KeyValue> RoomData {
				get { return _roomData; }
				set { _roomData = value; }
			}

			
			private List<ApiChannel.KeyValue> _joinData;
			public List<ApiChannel.KeyValue> JoinData {
				get { return _joinData; }
				set { _joinData = value; }
			}
			
			private bool _isDevRoom;
			public bool IsDevRoom {
				get { return _isDevRoom; }
				set { _isDevRoom = value; }
			}
			
			private bool _serverDomainNameNeeded;
			public bool ServerDomainNameNeeded {
				get { return _serverDomainNameNeeded; }
				set { _serverDomainNameNeeded = value; }
			}
			public void Serialize(ProtobufWriter writer, object sizeCacheId)
			{
				if (RoomId != null) {
					writer.WriteTag(1, WireType.LengthDelimited);
					writer.WriteString(RoomId);
				}
				if (RoomType != null) {
					writer.WriteTag(2, WireType.LengthDelimited);
					writer.WriteString(RoomType);
				}
				if (Visible != false) {
					writer.WriteTag(3, WireType.Varint);
					writer.WriteBool(Visible);
				}
				if (RoomData != null && RoomData.Count > 0) {
					foreach (ApiChannel.KeyValue element in RoomData) {
						if (element != null) {
							writer.WriteTag(4, WireType.LengthDelimited);
							writer.WriteMessage(element, sizeCacheId);
						}
					}
				}
				if (JoinData != null && JoinData.Count > 0) {
					foreach (ApiChannel.KeyValue element in JoinData) {
						if (element != null) {
							writer.WriteTag(5, WireType.LengthDelimited);
							writer.WriteMessage(element, sizeCacheId);
						}
					}
				}
				if (IsDevRoom != false) {
					writer.WriteTag(6, WireType.Varint);
					writer.WriteBool(IsDevRoom);
				}
				if (ServerDomainNameNeeded != false) {
					writer.WriteTag(7, WireType.Varint);
					writer.WriteBool(ServerDomainNameNeeded);
				}
			}

			public void Deserialize(ProtobufReader reader)
			{
				int fieldNumber;
				WireType wireType;
				while (reader.ReadHeader(out fieldNumber, out wireType)) {
					switch (fieldNumber) {
						case 1:
							if (wireType == WireType.LengthDelimited) {
								RoomId = reader.ReadString();
							} else {
								throw new ProtobufException.WrongWireType(1, "RoomId");
							}
							continue;
						case 2:
							if (wireType == WireType.LengthDelimited) {
								RoomType = reader.ReadString();
							} else {
								throw new ProtobufException.WrongWireType(2, "RoomType");
							}
							continue;
						case 3:
							if (wireType == WireType.Varint) {
								Visible = reader.ReadBool();
							} else {
								throw new ProtobufException.WrongWireType(3, "Visible");
							}
							continue;
						case 4:
							if (wireType == WireType.LengthDelimited) {
								if (RoomData == null) {
									RoomData = new List<ApiChannel.KeyValue>();
								}
								RoomData.Add(reader.ReadMessage(new ApiChannel.KeyValue()));
							} else {
								throw new ProtobufException.WrongWireType(4, "RoomData");
							}
							continue;
						case 5:
							if (wireType == WireType.LengthDelimited) {
								if (JoinData == null) {
									JoinData = new List<ApiChannel.KeyValue>();
								}
								JoinData.Add(reader.ReadMessage(new ApiChannel.KeyValue()));
							} else {
								throw new ProtobufException.WrongWireType(5, "JoinData");
							}
							continue;
						case 6:
							if (wireType == WireType.Varint) {
								IsDevRoom = reader.ReadBool();
							} else {
								throw new ProtobufException.WrongWireType(6, "IsDevRoom");
							}
							continue;
						case 7:
							if (wireType == WireType.Varint) {
								ServerDomainNameNeeded = reader.ReadBool();
							} else {
								throw new ProtobufException.WrongWireType(7, "ServerDomainNameNeeded");
							}
							continue;
						default:
							reader.Skip(fieldNumber, wireType);
							continue;
					}
				}
			}

			private object cachedSizeId;
			private int cachedSize;

			public int CalculateSize(object sizeCacheId)
			{
				if (cachedSizeId == sizeCacheId) {
					return cachedSize;
				}
				
				int size = 0;
				if (RoomId != null) {
					size += ProtobufSize.GetTagSize(1) + ProtobufSize.GetStringSize(RoomId);
				}
				if (RoomType != null) {
					size += ProtobufSize.GetTagSize(2) + ProtobufSize.GetStringSize(RoomType);
				}
				if (Visible != false) {
					size += ProtobufSize.GetTagSize(3) + ProtobufSize.GetBoolSize(Visible);
				}
				if (RoomData != null && RoomData.Count > 0) {
					foreach (ApiChannel.KeyValue element in RoomData) {
						if (element != null) {
							size += ProtobufSize.GetTagSize(4) + ProtobufSize.GetMessageSize(element, sizeCacheId);
						}
					}
				}
				if (JoinData != null && JoinData.Count > 0) {
					foreach (ApiChannel.KeyValue element in JoinData) {
						if (element != null) {
							size += ProtobufSize.GetTagSize(5) + ProtobufSize.GetMessageSize(element, sizeCacheId);
						}
					}
				}
				if (IsDevRoom != false) {
					size += ProtobufSize.GetTagSize(6) + ProtobufSize.GetBoolSize(IsDevRoom);
				}
				if (ServerDomainNameNeeded != false) {
					size += ProtobufSize.GetTagSize(7) + ProtobufSize.GetBoolSize(ServerDomainNameNeeded);
				}
				cachedSizeId = sizeCacheId;
				cachedSize = size;

				return size;
			}
		}
		public class CreateJoinRoomOutput : IProtobufMessage
		{
			private string _roomId;
			public string RoomId {
				get { return _roomId; }
				set { _roomId = value; }
			}
			
			private string _joinKey;
			public string JoinKey {
				get { return _joinKey; }
				set { _joinKey = value; }
			}

			
			private List<ApiChannel.ServerEndpoint> _endpoints;
			public List<ApiChannel.ServerEndpoint> Endpoints {
				get { return _endpoints; }
				set { _endpoints = value; }
			}
			public void Serialize(ProtobufWriter writer, object sizeCacheId)
			{
				if (RoomId != null) {
					writer.WriteTag(1, WireType.LengthDelimited);
					writer.WriteString(RoomId);
				}
				if (JoinKey != null) {
					writer.WriteTag(2, WireType.LengthDelimited);
					writer.WriteString(JoinKey);
				}
				if (Endpoints != null && Endpoints.Count > 0) {
					foreach (ApiChannel.ServerEndpoint element in Endpoints) {
						if (element != null) {
							writer.WriteTag(3, WireType.LengthDelimited);
							writer.WriteMessage(element, sizeCacheId);
						}
					}
				}
			}

			public void Deserialize(ProtobufReader reader)
			{
				int fieldNumber;
				WireType wireType;
				while (reader.ReadHeader(out fieldNumber, out wireType)) {
					switch (fieldNumber) {
						case 1:
							if (wireType == WireType.LengthDelimited) {
								RoomId = reader.ReadString();
							} else {
								throw new ProtobufException.WrongWireType(1, "RoomId");
							}
							continue;
						case 2:
							if (wireType == WireType.LengthDelimited) {
								JoinKey = reader.ReadString();
							} else {
								throw new ProtobufException.WrongWireType(2, "JoinKey");
							}
							continue;
						case 3:
							if (wireType == WireType.LengthDelimited) {
								if (Endpoints == null) {
									Endpoints = new List<ApiChannel.ServerEndpoint>();
								}
								Endpoints.Add(reader.ReadMessage(new ApiChannel.ServerEndpoint()));
							} else {
								throw new ProtobufException.WrongWireType(3, "Endpoints");
							}
							continue;
						default:
							reader.Skip(fieldNumber, wireType);
							continue;
					}
				}
			}

			private object cachedSizeId;
			private int cachedSize;

			public int CalculateSize(object sizeCacheId)
			{
				if (cachedSizeId == sizeCacheId) {
					return cachedSize;
				}
				
				int size = 0;
				if (RoomId != null) {
					size += ProtobufSize.GetTagSize(1) + ProtobufSize.GetStringSize(RoomId);
				}
				if (JoinKey != null) {
					size += ProtobufSize.GetTagSize(2) + ProtobufSize.GetStringSize(JoinKey);
				}
				if (Endpoints != null && Endpoints.Count > 0) {
					foreach (ApiChannel.ServerEndpoint element in Endpoints) {
						if (element != null) {
							size += ProtobufSize.GetTagSize(3) + ProtobufSize.GetMessageSize(element, sizeCacheId);
						}
					}
				}
				cachedSizeId = sizeCacheId;
				cachedSize = size;

				return size;
			}
		}
		public class ListRoomsArgs : IProtobufMessage
		{
			private string _roomType;
			public string RoomType {
				get { return _roomType; }
				set { _roomType = value; }
			}

			
			private List<ApiChannel.KeyValue> _searchCriteria;
			public List<ApiChannel.KeyValue> SearchCriteria {
				get { return _searchCriteria; }
				set { _searchCriteria = value; }
			}
			
			private int _resultLimit;
			public int ResultLimit {
				get { return _resultLimit; }
				set { _resultLimit = value; }
			}
			
			private int _resultOffset;
			public int ResultOffset {
				get { return _resultOffset; }
				set { _resultOffset = value; }
			}
			
			private bool _onlyDevRooms;
			public bool OnlyDevRooms {
				get { return _onlyDevRooms; }
				set { _onlyDevRooms = value; }
			}
			public void Serialize(ProtobufWriter writer, object sizeCacheId)
			{
				if (RoomType != null) {
					writer.WriteTag(1, WireType.LengthDelimited);
					writer.WriteString(RoomType);
				}
				if (SearchCriteria != null && SearchCriteria.Count > 0) {
					foreach (ApiChannel.KeyValue element in SearchCriteria) {
						if (element != null) {
							writer.WriteTag(2, WireType.LengthDelimited);
							writer.WriteMessage(element, sizeCacheId);
						}
					}
				}
				if (ResultLimit != 0) {
					writer.WriteTag(3, WireType.Varint);
					writer.WriteInt32(ResultLimit);
				}
				if (ResultOffset != 0) {
					writer.WriteTag(4, WireType.Varint);
					writer.WriteInt32(ResultOffset);
				}
				if (OnlyDevRooms != false) {
					writer.WriteTag(5, WireType.Varint);
					writer.WriteBool(OnlyDevRooms);
				}
			}

			public void Deserialize(ProtobufReader reader)
			{
				int fieldNumber;
				WireType wireType;
				while (reader.ReadHeader(out fieldNumber, out wireType)) {
					switch (fieldNumber) {
						case 1:
							if (wireType == WireType.LengthDelimited) {
								RoomType = reader.ReadString();
							} else {
								throw new ProtobufException.WrongWireType(1, "RoomType");
							}
							continue;
						case 2:
							if (wireType == WireType.LengthDelimited) {
								if (SearchCriteria == null) {
									SearchCriteria = new List<ApiChannel.KeyValue>();
								}
								SearchCriteria.Add(reader.ReadMessage(new ApiChannel.KeyValue()));
							} else {
								throw new ProtobufException.WrongWireType(2, "SearchCriteria");
							}
							continue;
						case 3:
							if (wireType == WireType.Varint) {
								ResultLimit = reader.ReadInt32();
							} else {
								throw new ProtobufException.WrongWireType(3, "ResultLimit");
							}
							continue;
						case 4:
							if (wireType == WireType.Varint) {
								ResultOffset = reader.ReadInt32();
							} else {
								throw new ProtobufException.WrongWireType(4, "ResultOffset");
							}
							continue;
						case 5:
							if (wireType == WireType.Varint) {
								OnlyDevRooms = reader.ReadBool();
							} else {
								throw new ProtobufException.WrongWireType(5, "OnlyDevRooms");
							}
							continue;
						default:
							reader.Skip(fieldNumber, wireType);
							continue;
					}
				}
			}

			private object cachedSizeId;
			private int cachedSize;

			public int CalculateSize(object sizeCacheId)
			{
				if (cachedSizeId == sizeCacheId) {
					return cachedSize;
				}
				
				int size = 0;
				if (RoomType != null) {
					size += ProtobufSize.GetTagSize(1) + ProtobufSize.GetStringSize(RoomType);
				}
				if (SearchCriteria != null && SearchCriteria.Count > 0) {
					foreach (ApiChannel.KeyValue element in SearchCriteria) {
						if (element != null) {
							size += ProtobufSize.GetTagSize(2) + ProtobufSize.GetMessageSize(element, sizeCacheId);
						}
					}
				}
				if (ResultLimit != 0) {
					size += ProtobufSize.GetTagSize(3) + ProtobufSize.GetInt32Size(ResultLimit);
				}
				if (ResultOffset != 0) {
					size += ProtobufSize.GetTagSize(4) + ProtobufSize.GetInt32Size(ResultOffset);
				}
				if (OnlyDevRooms != false) {
					size += ProtobufSize.GetTagSize(5) + ProtobufSize.GetBoolSize(OnlyDevRooms);
				}
				cachedSizeId = sizeCacheId;
				cachedSize = size;

				return size;
			}
		}
		public class ListRoomsOutput : IProtobufMessage
		{
			private List<ApiChannel.RoomInfoData> _rooms;
			public List<ApiChannel.RoomInfoData> Rooms {
				get { return _rooms; }
				set { _rooms = value; }
			}
			public void Serialize(ProtobufWriter writer, object sizeCacheId)
			{
				if (Rooms != null && Rooms.Count > 0) {
					foreach (ApiChannel.RoomInfoData element in Rooms) {
						if (element != null) {
							writer.WriteTag(1, WireType.LengthDelimited);
							writer.WriteMessage(element, sizeCacheId);
						}
					}
				}
			}

			public void Deserialize(ProtobufReader reader)
			{
				int fieldNumber;
				WireType wireType;
				while (reader.ReadHeader(out fieldNumber, out wireType)) {
					switch (fieldNumber) {
						case 1:
							if (wireType == WireType.LengthDelimited) {
								if (Rooms == null) {
									Rooms = new List<ApiChannel.RoomInfoData>();
								}
								Rooms.Add(reader.ReadMessage(new ApiChannel.RoomInfoData()));
							} else {
								throw new ProtobufException.WrongWireType(1, "Rooms");
							}
							continue;
						default:
							reader.Skip(fieldNumber, wireType);
							continue;
					}
				}
			}

			private object cachedSizeId;
			private int cachedSize;

			public int CalculateSize(object sizeCacheId)
			{
				if (cachedSizeId == sizeCacheId) {
					return cachedSize;
				}
				
				int size = 0;
				if (Rooms != null && Rooms.Count > 0) {
					foreach (ApiChannel.RoomInfoData element in Rooms) {
						if (element != null) {
							size += ProtobufSize.GetTagSize(1) + ProtobufSize.GetMessageSize(element, sizeCacheId);
						}
					}
				}
				cachedSizeId = sizeCacheId;
				cachedSize = size;

				return size;
			}
		}
		public class RoomInfoData : IProtobufMessage
		{
			private string _id;
			public string Id {
				get { return _id; }
				set { _id = value; }
			}
			
			private string _roomType;
			public string RoomType {
				get { return _roomType; }
				set { _roomType = value; }
			}
			
			private int _onlineUsers;
			public int OnlineUsers {
				get { return _onlineUsers; }
				set { _onlineUsers = value; }
			}

			
			private List<ApiChannel.KeyValue> _roomData;
			public List<ApiChannel.KeyValue> RoomData {
				get { return _roomData; }
				set { _roomData = value; }
			}
			public void Serialize(ProtobufWriter writer, object sizeCacheId)
			{
				if (Id != null) {
					writer.WriteTag(1, WireType.LengthDelimited);
					writer.WriteString(Id);
				}
				if (RoomType != null) {
					writer.WriteTag(2, WireType.LengthDelimited);
					writer.WriteString(RoomType);
				}
				if (OnlineUsers != 0) {
					writer.WriteTag(3, WireType.Varint);
					writer.WriteInt32(OnlineUsers);
				}
				if (RoomData != null && RoomData.Count > 0) {
					foreach (ApiChannel.KeyValue element in RoomData) {
						if (element != null) {
							writer.WriteTag(4, WireType.LengthDelimited);
							writer.WriteMessage(element, sizeCacheId);
						}
					}
				}
			}

			public void Deserialize(ProtobufReader reader)
			{
				int fieldNumber;
				WireType wireType;
				while (reader.ReadHeader(out fieldNumber, out wireType)) {
					switch (fieldNumber) {
						case 1:
							if (wireType == WireType.LengthDelimited) {
								Id = reader.ReadString();
							} else {
								throw new ProtobufException.WrongWireType(1, "Id");
							}
							continue;
						case 2:
							if (wireType == WireType.LengthDelimited) {
								RoomType = reader.ReadString();
							} else {
								throw new ProtobufException.WrongWireType(2, "RoomType");
							}
							continue;
						case 3:
							if (wireType == WireType.Varint) {
								OnlineUsers = reader.ReadInt32();
							} else {
								throw new ProtobufException.WrongWireType(3, "OnlineUsers");
							}
							continue;
						case 4:
							if (wireType == WireType.LengthDelimited) {
								if (RoomData == null) {
									RoomData = new List<ApiChannel.KeyValue>();
								}
								RoomData.Add(reader.ReadMessage(new ApiChannel.KeyValue()));
							} else {
								throw new ProtobufException.WrongWireType(4, "RoomData");
							}
							continue;
						default:
							reader.Skip(fieldNumber, wireType);
							continue;
					}
				}
			}

			private object cachedSizeId;
			private int cachedSize;

			public int CalculateSize(object sizeCacheId)
			{
				if (cachedSizeId == sizeCacheId) {
					return cachedSize;
				}
				
				int size = 0;
				if (Id != null) {
					size += ProtobufSize.GetTagSize(1) + ProtobufSize.GetStringSize(Id);
				}
				if (RoomType != null) {
					size += ProtobufSize.GetTagSize(2) + ProtobufSize.GetStringSize(RoomType);
				}
				if (OnlineUsers != 0) {
					size += ProtobufSize.GetTagSize(3) + ProtobufSize.GetInt32Size(OnlineUsers);
				}
				if (RoomData != null && RoomData.Count > 0) {
					foreach (ApiChannel.KeyValue element in RoomData) {
						if (element != null) {
							size += ProtobufSize.GetTagSize(4) + ProtobufSize.GetMessageSize(element, sizeCacheId);
						}
					}
				}
				cachedSizeId = sizeCacheId;
				cachedSize = size;

				return size;
			}
		}
		public class WriteErrorArgs : IProtobufMessage
		{
			private string _source;
			public string Source {
				get { return _source; }
				set { _source = value; }
			}
			
			private string _error;
			public string Error {
				get { return _error; }
				set { _error = value; }
			}
			
			private string _details;
			public string Details {
				get { return _details; }
				set { _details = value; }
			}
			
			private string _stacktrace;
			public string Stacktrace {
				get { return _stacktrace; }
				set { _stacktrace = value; }
			}

			
			private List<ApiChannel.KeyValue> _extraData;
			public List<ApiChannel.KeyValue> ExtraData {
				get { return _extraData; }
				set { _extraData = value; }
			}
			public void Serialize(ProtobufWriter writer, object sizeCacheId)
			{
				if (Source != null) {
					writer.WriteTag(1, WireType.LengthDelimited);
					writer.WriteString(Source);
				}
				if (Error != null) {
					writer.WriteTag(2, WireType.LengthDelimited);
					writer.WriteString(Error);
				}
				if (Details != null) {
					writer.WriteTag(3, WireType.LengthDelimited);
					writer.WriteString(Details);
				}
				if (Stacktrace != null) {
					writer.WriteTag(4, WireType.LengthDelimited);
					writer.WriteString(Stacktrace);
				}
				if (ExtraData != null && ExtraData.Count > 0) {
					foreach (ApiChannel.KeyValue element in ExtraData) {
						if (element != null) {
							writer.WriteTag(5, WireType.LengthDelimited);
							writer.WriteMessage(element, sizeCacheId);
						}
					}
				}
			}

			public void Deserialize(ProtobufReader reader)
			{
				int fieldNumber;
				WireType wireType;
				while (reader.ReadHeader(out fieldNumber, out wireType)) {
					switch (fieldNumber) {
						case 1:
							if (wireType == WireType.LengthDelimited) {
								Source = reader.ReadString();
							} else {
								throw new ProtobufException.WrongWireType(1, "Source");
							}
							continue;
						case 2:
							if (wireType == WireType.LengthDelimited) {
								Error = reader.ReadString();
							} else {
								throw new ProtobufException.WrongWireType(2, "Error");
							}
							continue;
						case 3:
							if (wireType == WireType.LengthDelimited) {
								Details = reader.ReadString();
							} else {
								throw new ProtobufException.WrongWireType(3, "Details");
							}
							continue;
						case 4:
							if (wireType == WireType.LengthDelimited) {
								Stacktrace = reader.ReadString();
							} else {
								throw new ProtobufException.WrongWireType(4, "Stacktrace");
							}
							continue;
						case 5:
							if (wireType == WireType.LengthDelimited) {
								if (ExtraData == null) {
									ExtraData = new List<ApiChannel.KeyValue>();
								}
								ExtraData.Add(reader.ReadMessage(new ApiChannel.KeyValue()));
							} else {
								throw new ProtobufException.WrongWireType(5, "ExtraData");
							}
							continue;
						default:
							reader.Skip(fieldNumber, wireType);
							continue;
					}
				}
			}

			private object cachedSizeId;
			private int cachedSize;

			public int CalculateSize(object sizeCacheId)
			{
				if (cachedSizeId == sizeCacheId) {
					return cachedSize;
				}
				
				int size = 0;
				if (Source != null) {
					size += ProtobufSize.GetTagSize(1) + ProtobufSize.GetStringSize(Source);
				}
				if (Error != null) {
					size += ProtobufSize.GetTagSize(2) + ProtobufSize.GetStringSize(Error);
				}
				if (Details != null) {
					size += ProtobufSize.GetTagSize(3) + ProtobufSize.GetStringSize(Details);
				}
				if (Stacktrace != null) {
					size += ProtobufSize.GetTagSize(4) + ProtobufSize.GetStringSize(Stacktrace);
				}
				if (ExtraData != null && ExtraData.Count > 0) {
					foreach (ApiChannel.KeyValue element in ExtraData) {
						if (element != null) {
							size += ProtobufSize.GetTagSize(5) + ProtobufSize.GetMessageSize(element, sizeCacheId);
						}
					}
				}
				cachedSizeId = sizeCacheId;
				cachedSize = size;

				return size;
			}
		}
		public class WriteErrorOutput : IProtobufMessage
		{
			public void Serialize(ProtobufWriter writer, object sizeCacheId)
			{
			}

			public void Deserialize(ProtobufReader reader)
			{
				int fieldNumber;
				WireType wireType;
				while (reader.ReadHeader(out fieldNumber, out wireType)) {
					switch (fieldNumber) {
						default:
							reader.Skip(fieldNumber, wireType);
							continue;
					}
				}
			}

			private object cachedSizeId;
			private int cachedSize;

			public int CalculateSize(object sizeCacheId)
			{
				if (cachedSizeId == sizeCacheId) {
					return cachedSize;
				}
				
				int size = 0;
				cachedSizeId = sizeCacheId;
				cachedSize = size;

				return size;
			}
		}
		public class RegistrationErrorData : IProtobufMessage
		{
			private int _errorCode;
			public int ErrorCode {
				get { return _errorCode; }
				set { _errorCode = value; }
			}
			
			private string _message;
			public string Message {
				get { return _message; }
				set { _message = value; }
			}
			
			private string _usernameError;
			public string UsernameError {
				get { return _usernameError; }
				set { _usernameError = value; }
			}
			
			private string _passwordError;
			public string PasswordError {
				get { return _passwordError; }
				set { _passwordError = value; }
			}
			
			private string _emailError;
			public string EmailError {
				get { return _emailError; }
				set { _emailError = value; }
			}
			
			private string _captchaError;
			public string CaptchaError {
				get { return _captchaError; }
				set { _captchaError = value; }
			}
			public void Serialize(ProtobufWriter writer, object sizeCacheId)
			{
				if (ErrorCode != 0) {
					writer.WriteTag(1, WireType.Varint);
					writer.WriteInt32(ErrorCode);
				}
				if (Message != null) {
					writer.WriteTag(2, WireType.LengthDelimited);
					writer.WriteString(Message);
				}
				if (UsernameError != null) {
					writer.WriteTag(3, WireType.LengthDelimited);
					writer.WriteString(UsernameError);
				}
				if (PasswordError != null) {
					writer.WriteTag(4, WireType.LengthDelimited);
					writer.WriteString(PasswordError);
				}
				if (EmailError != null) {
					writer.WriteTag(5, WireType.LengthDelimited);
					writer.WriteString(EmailError);
				}
				if (CaptchaError != null) {
					writer.WriteTag(6, WireType.LengthDelimited);
					writer.WriteString(CaptchaError);
				}
			}

			public void Deserialize(ProtobufReader reader)
			{
				int fieldNumber;
				WireType wireType;
				while (reader.ReadHeader(out fieldNumber, out wireType)) {
					switch (fieldNumber) {
						case 1:
							if (wireType == WireType.Varint) {
								ErrorCode = reader.ReadInt32();
							} else {
								throw new ProtobufException.WrongWireType(1, "ErrorCode");
							}
							continue;
						case 2:
							if (wireType == WireType.LengthDelimited) {
								Message = reader.ReadString();
							} else {
								throw new ProtobufException.WrongWireType(2, "Message");
							}
							continue;
						case 3:
							if (wireType == WireType.LengthDelimited) {
								UsernameError = reader.ReadString();
							} else {
								throw new ProtobufException.WrongWireType(3, "UsernameError");
							}
							continue;
						case 4:
							if (wireType == WireType.LengthDelimited) {
								PasswordError = reader.ReadString();
							} else {
								throw new ProtobufException.WrongWireType(4, "PasswordError");
							}
							continue;
						case 5:
							if (wireType == WireType.LengthDelimited) {
								EmailError = reader.ReadString();
							} else {
								throw new ProtobufException.WrongWireType(5, "EmailError");
							}
							continue;
						case 6:
							if (wireType == WireType.LengthDelimited) {
								CaptchaError = reader.ReadString();
							} else {
								throw new ProtobufException.WrongWireType(6, "CaptchaError");
							}
							continue;
						default:
							reader.Skip(fieldNumber, wireType);
							continue;
					}
				}
			}

			private object cachedSizeId;
			private int cachedSize;

			public int CalculateSize(object sizeCacheId)
			{
				if (cachedSizeId == sizeCacheId) {
					return cachedSize;
				}
				
				int size = 0;
				if (ErrorCode != 0) {
					size += ProtobufSize.GetTagSize(1) + ProtobufSize.GetInt32Size(ErrorCode);
				}
				if (Message != null) {
					size += ProtobufSize.GetTagSize(2) + ProtobufSize.GetStringSize(Message);
				}
				if (UsernameError != null) {
					size += ProtobufSize.GetTagSize(3) + ProtobufSize.GetStringSize(UsernameError);
				}
				if (PasswordError != null) {
					size += ProtobufSize.GetTagSize(4) + ProtobufSize.GetStringSize(PasswordError);
				}
				if (EmailError != null) {
					size += ProtobufSize.GetTagSize(5) + ProtobufSize.GetStringSize(EmailError);
				}
				if (CaptchaError != null) {
					size += ProtobufSize.GetTagSize(6) + ProtobufSize.GetStringSize(CaptchaError);
				}
				cachedSizeId = sizeCacheId;
				cachedSize = size;

				return size;
			}
		}
		public class SecureLoginInfoArgs : IProtobufMessage
		{
			public void Serialize(ProtobufWriter writer, object sizeCacheId)
			{
			}

			public void Deserialize(ProtobufReader reader)
			{
				int fieldNumber;
				WireType wireType;
				while (reader.ReadHeader(out fieldNumber, out wireType)) {
					switch (fieldNumber) {
						default:
							reader.Skip(fieldNumber, wireType);
							continue;
					}
				}
			}

			private object cachedSizeId;
			private int cachedSize;

			public int CalculateSize(object sizeCacheId)
			{
				if (cachedSizeId == sizeCacheId) {
					return cachedSize;
				}
				
				int size = 0;
				cachedSizeId = sizeCacheId;
				cachedSize = size;

				return size;
			}
		}
		public class SecureLoginInfoOutput : IProtobufMessage
		{
			private byte[] _publicKey;
			public byte[] PublicKey {
				get { return _publicKey; }
				set { _publicKey = value; }
			}
			
			private string _nonce;
			public string Nonce {
				get { return _nonce; }
				set { _nonce = value; }
			}
			public void Serialize(ProtobufWriter writer, object sizeCacheId)
			{
				if (PublicKey != null) {
					writer.WriteTag(1, WireType.LengthDelimited);
					writer.WriteBytes(PublicKey);
				}
				if (Nonce != null) {
					writer.WriteTag(2, WireType.LengthDelimited);
					writer.WriteString(Nonce);
				}
			}

			public void Deserialize(ProtobufReader reader)
			{
				int fieldNumber;
				WireType wireType;
				while (reader.ReadHeader(out fieldNumber, out wireType)) {
					switch (fieldNumber) {
						case 1:
							if (wireType == WireType.LengthDelimited) {
								PublicKey = reader.ReadBytes();
							} else {
								throw new ProtobufException.WrongWireType(1, "PublicKey");
							}
							continue;
						case 2:
							if (wireType == WireType.LengthDelimited) {
								Nonce = reader.ReadString();
							} else {
								throw new ProtobufException.WrongWireType(2, "Nonce");
							}
							continue;
						default:
							reader.Skip(fieldNumber, wireType);
							continue;
					}
				}
			}

			private object cachedSizeId;
			private int cachedSize;

			public int CalculateSize(object sizeCacheId)
			{
				if (cachedSizeId == sizeCacheId) {
					return cachedSize;
				}
				
				int size = 0;
				if (PublicKey != null) {
					size += ProtobufSize.GetTagSize(1) + ProtobufSize.GetBytesSize(PublicKey);
				}
				if (Nonce != null) {
					size += ProtobufSize.GetTagSize(2) + ProtobufSize.GetStringSize(Nonce);
				}
				cachedSizeId = sizeCacheId;
				cachedSize = size;

				return size;
			}
		}
		internal virtual string EndpointUrl { get; set; } /// <summary>
		/// Sends an API request to the specified method.
		/// </summary>
		public abstract O Call<A, O, E>(int methodId, A args) where A : IProtobufMessage, new()
where O : IProtobufMessage, new()
where E : Exception;
		public abstract void Call<A, O, E>(int methodId, A args, Callback<O> success, Callback<E> error) where A : IProtobufMessage, new()
where O : IProtobufMessage, new()
where E : Exception;
		public abstract string PlayerToken { get; set; }

		
		/// <summary>
		/// Authenticates the user with the specified gameId and connectionId
		/// </summary>
		/// <param name="gameId">The Id of the game(Also known as the Game Key)</param>
		/// <param name="connectionId">The 'user' token from the game admin</param>
		/// <param name="authenticationArguments">authentication arguments</param>
		/// <param name="clientAPI">A string describing the API and version using this connection</param>
		/// <param name="clientInfo">A dictionary with additional client info</param>
		/// <param name="playCodes">any play codes the user instance can recieve right away. If none are specified, the user will get generated unique play code.</param>
		/// <param name="playerInsightSegments">optional list of segments that the current player matches</param>
		public void Authenticate(string gameId, string connectionId, Dictionary<string, string> authenticationArguments, List<string> playerInsightSegments, string clientAPI, Dictionary<string, string> clientInfo, List<string> playCodes, Callback<ApiChannel.AuthenticateOutput> onSuccess, Callback<PlayerIOError> onError)
		{
			this.Call<ApiChannel.AuthenticateArgs, ApiChannel.AuthenticateOutput, PlayerIOError>(13, new ApiChannel.AuthenticateArgs() { GameId = gameId, ConnectionId = connectionId, AuthenticationArguments = ConvertUtil.Convert(authenticationArguments), PlayerInsightSegments = playerInsightSegments, ClientAPI = clientAPI, ClientInfo = ConvertUtil.Convert(clientInfo), PlayCodes = playCodes }, onSuccess != null ? (Callback<ApiChannel.AuthenticateOutput>)delegate(ApiChannel.AuthenticateOutput returnValue) { onSuccess(returnValue); } : null, onError);			}
		
		/// <summary>
		/// Creates a new room with the specified roomId, roomType and roomData.
		/// </summary>
		/// <param name="roomId">The Id of the room. This will be used when joining. Pass null to auto-generate a random Id.</param>
		/// <param name="roomType">The type of the room.</param>
		/// <param name="visible">Defines if the room should show up in room listings.</param>
		/// <param name="roomData">Initial room data.</param>
		/// <param name="joinData">Additional join data passed to the any connecting users. This can be used to determine who is connecting.</param>
		/// <param name="isDevRoom">Create dev room. (Only for the hosting api)</param>
		/// <param name="serverDomainNameNeeded">Tells if multiplayer server domain name is needed along the rest of the information.</param>
		public void CreateJoinRoom(string roomId, string roomType, bool visible, Dictionary<string, string> roomData, Dictionary<string, string> joinData, bool isDevRoom, bool serverDomainNameNeeded, Callback<ApiChannel.CreateJoinRoomOutput> onSuccess, Callback<PlayerIOError> onError)
		{
			this.Call<ApiChannel.CreateJoinRoomArgs, ApiChannel.CreateJoinRoomOutput, PlayerIOError>(27, new ApiChannel.CreateJoinRoomArgs() { RoomId = roomId, RoomType = roomType, Visible = visible, RoomData = ConvertUtil.Convert(roomData), JoinData = ConvertUtil.Convert(joinData), IsDevRoom = isDevRoom, ServerDomainNameNeeded = serverDomainNameNeeded }, onSuccess != null ? (Callback<ApiChannel.CreateJoinRoomOutput>)delegate(ApiChannel.CreateJoinRoomOutput returnValue) { onSuccess(returnValue); } : null, onError);			}
		
		/// <summary>
		/// Lists all rooms of the specified roomType which matches the searchCriteria.
		/// </summary>
		/// <param name="roomType">The room type to search. </param>
		/// <param name="searchCriteria">The search criteria. Pass in null to perform a search that matches all rooms.</param>
		/// <param name="resultLimit">The result limit. The maximum amount of result to return.</param>
		/// <param name="resultOffset">The result offset. Paging offset.</param>
		/// <param name="onlyDevRooms">Limit listing only to dev rooms. This should be set to false unless you're using the hosting api.</param>
		public void ListRooms(string roomType, Dictionary<string, string> searchCriteria, int resultLimit, int resultOffset, bool onlyDevRooms, Callback<RoomInfo[]> onSuccess, Callback<PlayerIOError> onError)
		{
			this.Call<ApiChannel.ListRoomsArgs, ApiChannel.ListRoomsOutput, PlayerIOError>(30, new ApiChannel.ListRoomsArgs() { RoomType = roomType, SearchCriteria = ConvertUtil.Convert(searchCriteria), ResultLimit = resultLimit, ResultOffset = resultOffset, OnlyDevRooms = onlyDevRooms }, onSuccess != null ? (Callback<ApiChannel.ListRoomsOutput>)delegate(ApiChannel.ListRoomsOutput returnValue) { onSuccess(ConvertUtil.Convert(returnValue.Rooms)); } : null, onError);			}
		
		/// <summary>
		/// Writes an error message to the servers error log
		/// </summary>
		/// <param name="source">Error source</param>
		/// <param name="error">Error message</param>
		/// <param name="details">Further error details</param>
		/// <param name="stacktrace">A stacktrace at the time of the error</param>
		/// <param name="extraData">Additional error data such as client state at the time of error</param>
		public void WriteError(string source, string error, string details, string stacktrace, Dictionary<string, string> extraData)
		{
			this.Call<ApiChannel.WriteErrorArgs, ApiChannel.WriteErrorOutput, PlayerIOError>(50, new ApiChannel.WriteErrorArgs() { Source = source, Error = error, Details = details, Stacktrace = stacktrace, ExtraData = ConvertUtil.Convert(extraData) }, null, null);
		}

		/// <summary>
		/// Gets the public key and nonce used for secure simple user login
		/// </summary>
		public void SimpleUserGetSecureLoginInfo(Callback<ApiChannel.SecureLoginInfoOutput> onSuccess, Callback<PlayerIOError> onError)
		{
			this.Call<ApiChannel.SecureLoginInfoArgs, ApiChannel.SecureLoginInfoOutput, PlayerIOError>(424, new ApiChannel.SecureLoginInfoArgs() { }, onSuccess != null ? (Callback<ApiChannel.SecureLoginInfoOutput>)delegate(ApiChannel.SecureLoginInfoOutput returnValue) { onSuccess(returnValue); } : null, onError);			}
		
				
		public static E GetError<E>(Stream errorStream) where E : System.Exception
		{
			if(typeof(E) == typeof(PlayerIOError))
			{
				ApiChannel.ApiError apiError = ProtobufSerializer.Deserialize<ApiChannel.ApiError>(errorStream);
				return new PlayerIOError((ErrorCode)apiError.ErrorCode, apiError.Message) as E;
			}
			if(typeof(E) == typeof(PlayerIORegistrationError))
			{
				ApiChannel.RegistrationErrorData registrationError = ProtobufSerializer.Deserialize<ApiChannel.RegistrationErrorData>(errorStream);
				return new PlayerIORegistrationError((ErrorCode)registrationError.ErrorCode, registrationError.Message, registrationError.UsernameError, registrationError.PasswordError, registrationError.EmailError, registrationError.CaptchaError) as E;
			}
			return new System.Exception("Unexpected error type: " + typeof(E)) as E;
		}
		
		#region Unity3D
		#if UNITY_3_4 || UNITY_3_5 || UNITY_4_0 || UNITY_4_5 || UNITY_4_6 || UNITY_5_0 || UNITY_5_1 || UNITY_5_2 || UNITY_5_3 || UNITY_5_4_OR_NEWER || UNITY_2017_1_OR_NEWER || UNITY_2018_1_OR_NEWER
		public class UnityChannel : PlayerIOClient.Internal.ApiChannel
		{
			Dictionary<string, string> headers = new Dictionary<string, string>();
			public UnityChannel(string endpointUrl)
			{
				this.EndpointUrl = endpointUrl;
				if(UnityEngine.Application.platform != UnityEngine.RuntimePlatform.PS4)
				{
					this.headers["host"] = "api.playerio.com";
				}
			}
			public override string PlayerToken
			{
				get { return this.headers["playertoken"]; }
				set { this.headers["playertoken"] = value; }
			}
			
			private UnityEngine.WWW getRequest<A>(int method, PlayerIOClient.Internal.IProtobufMessage args)
			{
				try
				{
					var data = ProtobufSerializer.Serialize(args);
					if(UnityEngine.Application.platform == UnityEngine.RuntimePlatform.WebGLPlayer)
					{
						string xRqPlayerToken = "";
						headers.TryGetValue("playertoken", out xRqPlayerToken);
						
						// Prefixes the request data with the method and the player token
						var apiRequestIdAndToken = System.Text.Encoding.UTF8.GetBytes("[" + method + "|" + xRqPlayerToken + "]");

						var requestDataWithHeaders = new byte[apiRequestIdAndToken.Length + data.Length];
						
						System.Array.Copy(apiRequestIdAndToken, requestDataWithHeaders, apiRequestIdAndToken.Length);
						System.Array.Copy(data, 0, requestDataWithHeaders, apiRequestIdAndToken.Length, data.Length);

						return new UnityEngine.WWW(this.EndpointUrl + "/unitywebgl", requestDataWithHeaders.Length > 0 ? requestDataWithHeaders : new byte[1], new Dictionary<string, string>());
					}
					else
					{
						return new UnityEngine.WWW(this.EndpointUrl + "/" + method, data.Length > 0 ? data : new byte[1], headers);
					}
				} catch(Exception ex) {
					UnityEngine.Debug.LogError(ex.ToString()); throw;
				}
			}

			public override O Call<A, O, E>(int method, A args)
			{
				throw new PlayerIOError(ErrorCode.GeneralError, "Synchronous calls are not support with Unity3D, because they would stall the entire unity runtime");
			}

			public override void Call<A, O, E>(int method, A args, Callback<O> success, Callback<E> error)
			{
				__PlayerIO_WWW_UnityMessageQueue__.Enqueue(call<A, O, E>(method, args, success, error));
			}
			
			System.Collections.IEnumerator call<A, O, E>(int method, A args, Callback<O> success, Callback<E> error)
			where A : PlayerIOClient.Internal.IProtobufMessage, new()
			where O : PlayerIOClient.Internal.IProtobufMessage, new()
			where E : Exception
			{
				var request = this.getRequest<A>(method, args);
				yield return request;
				// Set once the answer is read, so that a throw from a callback is not reported as the call's error.
				var answered = false;
				try
				{
					if(string.IsNullOrEmpty(request.error))
					{
						using(var stream = new MemoryStream(request.bytes))
						{
							if(this.readHeader(stream))
							{
								var output = ProtobufSerializer.Deserialize<O>(stream);
								answered = true;
								if(success != null) success(output);
							}
							else
							{
								var apiError = ApiChannel.GetError<E>(stream);
								answered = true;
								if(error != null) error(apiError);
							}
						}
					}
					else
					{
						if(error != null) error(new PlayerIOError(ErrorCode.NetworkIssue, request.error) as E);
						else UnityEngine.Debug.LogError(new PlayerIOError(ErrorCode.GeneralError, request.error));
					}
				}
				catch(Exception ex) {
					UnityEngine.Debug.LogError(ex.ToString());
					if(!answered && error != null) error(new PlayerIOError(ErrorCode.GeneralError, ex.Message) as E);
				}
			}
			private bool readHeader(Stream responseStream)
			{
				// read new token header
				if(responseStream.ReadByte() == 1) // token is present?
				{
					var tokenSizeBytes = new byte[2];
					responseStream.Read(tokenSizeBytes, 0, tokenSizeBytes.Length); // 16-bit token size
					var tokenSize = (ushort)(tokenSizeBytes[0] << 8 | tokenSizeBytes[1]);
					var playerToken = new byte[tokenSize]; // token bytes
					responseStream.Read(playerToken, 0, playerToken.Length);
					
					PlayerToken = System.Text.Encoding.UTF8.GetString(playerToken, 0, playerToken.Length);
				}
				return responseStream.ReadByte() == 1; // status bit
			}
		}
		#endif
		#endregion
	}
}
