/*
 * Finds and joins multiplayer rooms, then opens a socket connection to a room server with
 * fallbacks. CreateJoinRoom asks the API channel for a join key and server endpoints.
 * filterEndpoints then rewrites or reorders those endpoints. connect tries them in turn. When a
 * host is unreachable, it is resolved through a DNS cache shared by all instances, and its
 * resolved addresses replace it. Connection errors reach the caller through the Unity message
 * queue, at the front, so they run on the next frame of the main loop.
 */
using System;
using System.Collections.Generic;
using System.Text;
using PlayerIOClient;
using System.Net.Sockets;
using PlayerIOClient.Internal;
using System.Net;
using UnityEngine;
using endpoint = PlayerIOClient.Internal.ApiChannel.ServerEndpoint;

namespace PlayerIOClient.Internal {
	class __PlayerIO_Multiplayer_Experimental__ : Multiplayer {
		private ApiChannel channel;
		private Action<string> debugChannel;

		public __PlayerIO_Multiplayer_Experimental__(ApiChannel channel) {
			this.channel = channel;
		}

		/// <summary>
		/// True only when secure connections are enabled and the player runs under WebGL; connect
		/// passes UseSecureConnections itself, not this value.
		/// </summary>
		private bool secureConnection {
			get {
				return UseSecureConnections
					&& Application.platform == RuntimePlatform.WebGLPlayer;
			}
		}

		public override void ListRooms(string roomType, Dictionary<string, string> searchCriteria, int resultLimit, int resultOffset, Callback<RoomInfo[]> successCallback, Callback<PlayerIOError> errorCallback) {
			// A null room list from the server is handed on as an empty array, so success
			// callbacks never get null.
			channel.ListRooms(roomType, searchCriteria, resultLimit, resultOffset, DevelopmentServer != null, rooms => {
				if (successCallback != null) successCallback(rooms ?? new RoomInfo[0]);
			}, errorCallback);
		}

		public override void CreateJoinRoom(string roomId, string roomType, bool visible, Dictionary<string, string> roomData, Dictionary<string, string> joinData, Callback<Connection> successCallback, Callback<PlayerIOError> errorCallback) {
			channel.CreateJoinRoom(roomId, roomType, visible, roomData, joinData, DevelopmentServer != null, secureConnection, result => {
				if (debugChannel != null) debugChannel("got join room response from api server");
				if (successCallback != null) {
					// A fresh dnsExpanded dictionary per join lets each host be DNS-expanded at
					// most once during this join's retries.
					connect(filterEndpoints(result.Endpoints), result.JoinKey, new Dictionary<string, bool>(), joinData, successCallback, errorCallback);
				}
			}, errorCallback);
		}

		/// <summary>
		/// Tries endpoints[0]. On a socket error, the list is retried or shortened and the method
		/// recurses until either one endpoint connects or none are left. A PlayerIOError fails at
		/// once without trying the others. An empty list fails at once.
		/// </summary>
		private void connect(List<endpoint> endpoints, string joinKey, Dictionary<string, bool> dnsExpanded, Dictionary<string, string> joinData, Callback<Connection> successCallback, Callback<PlayerIOError> errorCallback) {
			// Reached at the start, or after DNS expansion produced no addresses for the only host
			// left.
			if (endpoints.Count == 0) {
				if (errorCallback != null) fireCallback(errorCallback, new PlayerIOError(ErrorCode.GeneralError, "Unable to connect, no endpoints"));
				return;
			}
			if (debugChannel != null) debugChannel("Connecting to: " + endpoints[0]);
			new Connection(
				endpoints[0], getIPEndpoint, joinKey, joinData, successCallback,
				delegate(SocketError error) {
					if (debugChannel != null) debugChannel(string.Format("Error connecting to: {0}:{1} {2}", endpoints[0], endpoints[0].Port, error));
					string address = endpoints[0].Address;
					// Only NetworkUnreachable triggers expansion, and only once per address; later
					// failures on the expanded list shorten it instead.
					if (error == SocketError.NetworkUnreachable && !dnsExpanded.ContainsKey(address)) {
						endpoints = performDnsExpansion(endpoints, endpoints[0].Address);
						dnsExpanded[address] = true;
						if (debugChannel != null) debugChannel("Trying to connect to expanded endpoint... ");
						connect(endpoints, joinKey, dnsExpanded, joinData, successCallback, errorCallback);
					} else if (endpoints.Count > 1) {
						// Removes the failed head in place; the list was built or filtered for
						// this join, so the removal only affects this join's retries.
						endpoints.RemoveAt(0);
						if (debugChannel != null) debugChannel("Trying to connect to next endpoint... ");
						connect(endpoints, joinKey, dnsExpanded, joinData, successCallback, errorCallback);
					} else {
						if (debugChannel != null) debugChannel("No more endpoints to try, failing completely and calling errorCallback.");
						if (errorCallback != null) fireCallback(errorCallback, new PlayerIOError(ErrorCode.GeneralError, "Unable to connect, errorcode=" + error));
					}
				},
				delegate(PlayerIOError error) {
					if (debugChannel != null) debugChannel(string.Format("Error: {0}, {1}:", error.ErrorCode, error.Message));
					if (errorCallback != null) fireCallback(errorCallback, error);
				},
				UseSecureConnections);
		}

		/// <summary>
		/// Keeps the input order and replaces each endpoint whose address matches with one endpoint
		/// per resolved address on the same port. With a host resolving to two IPs, [host:8184,
		/// other:80] becomes [ip1:8184, ip2:8184, other:80]; with no resolved addresses, the
		/// matching endpoints are simply dropped.
		/// </summary>
		private List<endpoint> performDnsExpansion(List<endpoint> input, string addressToExpandAndReplace) {
			if (debugChannel != null) {
				var sb = new System.Text.StringBuilder();
				sb.AppendLine("performDnsExpansion.input:");
				input.ForEach(ep => sb.AppendLine("  " + ep.Address + " " + ep.Port));
				debugChannel(sb.ToString());
			}
			var newAddresses = dnsLookup(addressToExpandAndReplace);
							
			var output = new List<endpoint>();
			foreach (var ep in input) {
				if (ep.Address.Equals(addressToExpandAndReplace)) {
					foreach (var newAddress in newAddresses) {
						output.Add(new endpoint { Address = newAddress.ToString(), Port = ep.Port });
					}
				} else {
					output.Add(ep);
				}
			}
			if (debugChannel!= null) {
				var sb = new System.Text.StringBuilder();
				sb.AppendLine("performDnsExpansion.output:");
				output.ForEach(ep => sb.AppendLine("  " + ep.Address + " " + ep.Port));
				debugChannel(sb.ToString());
			}
			return output;
		}

		/// <summary>
		/// Shared by all instances and guarded by locking on itself; only successful lookups are
		/// stored, so a failed name is looked up again next time.
		/// </summary>
		static private Dictionary<string, IPAddress[]> dnsCache = new Dictionary<string, IPAddress[]>();

		private IPAddress[] dnsLookup(string address) {
			IPAddress[] result = null;
			lock (dnsCache) dnsCache.TryGetValue(address, out result);
			if (result == null) {
				IPHostEntry value = null;
				// A SocketException from the resolver is swallowed and treated as no result.
				try { value = Dns.GetHostEntry(address); } catch (SocketException) { }
				if (value != null && value.AddressList != null) {
					lock (dnsCache) dnsCache[address] = result = value.AddressList;
				}
			}
			if (debugChannel != null) {
				var sb = new System.Text.StringBuilder();
				sb.AppendLine("dnsLookup(" + address + "):");
				if (result != null) {
					Array.ForEach(result, ep => {
						sb.AppendLine("  " + ep + " " + ep.AddressFamily);
					});
				}else{
					sb.AppendLine("null");
				}
				debugChannel(sb.ToString());
			}
			// Returns an empty array rather than null, so callers can index or loop without a null
			// check.
			return result ?? new IPAddress[0];
		}

		/// <summary>
		/// Literal IP strings skip DNS. A host name uses its first resolved address. Null is
		/// returned when nothing resolves.
		/// </summary>
		private IPEndPoint getIPEndpoint(endpoint input) {
			IPAddress ip;
			if (IPAddress.TryParse(input.Address, out ip)) {
				return new IPEndPoint(ip, input.Port);
			} else {
				var dns = dnsLookup(input.Address);
				if (dns.Length == 0) return null;
				return new IPEndPoint(dns[0], input.Port);
			}
		}

		/// <summary>
		/// first: true puts the callback at the head of the queue, ahead of events already waiting.
		/// </summary>
		private void fireCallback<T>(Callback<T> callback, T value) {
			__PlayerIO_WWW_UnityMessageQueue__.Enqueue(new __PlayerIO_WWW_UnityMessageQueue__.__PlayerIO_Util___UnityEvent__<T>{Callback=callback,Value=value}, first: true);
		}
		
		/// <summary>
		/// The first matching rule decides the result. A development server replaces every
		/// endpoint. Otherwise a custom filter maps each endpoint one to one. Otherwise, on carrier
		/// data, endpoints are reordered. If none apply, the list is returned as is.
		/// </summary>
		private List<endpoint> filterEndpoints(List<endpoint> endpoints) {
			if (endpoints == null) endpoints = new List<endpoint>();
			if (DevelopmentServer != null) {
				// Mutates and returns the caller's list rather than a copy.
				endpoints.Clear();
				endpoints.Add(new endpoint { Address = DevelopmentServer.Address, Port = DevelopmentServer.Port });
				return endpoints;
			}
			if (GameServerEndpointFilter != null) {
				// Copies the endpoints to the public type first, because the list is cleared
				// before the filter's results are added back.
				var input = new List<ServerEndpoint>(endpoints.Count);
				foreach (var ep in endpoints) {
					input.Add(new ServerEndpoint(ep.Address, ep.Port));
				}
				endpoints.Clear();
				foreach (var ep in input) {
					var output = GameServerEndpointFilter(ep);
					endpoints.Add(new endpoint { Address = output.Address, Port = output.Port });
				}
				return endpoints;
			}
			if (Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork) {
				// On carrier data, try endpoints on well-known ports last.
				var output = new List<endpoint>();
				foreach (var ep in endpoints) {
					// Ports below 1024 keep their order at the end, while higher ports are each
					// put at the front, which reverses them: [a:443, b:5000, c:80, d:6000] becomes
					// [d:6000, b:5000, a:443, c:80].
					if (ep.Port < 1024) {
						output.Add(ep);
					} else {
						output.Insert(0, ep);
					}
				}
				return output;
			}
			return endpoints;
		}
	}
}
