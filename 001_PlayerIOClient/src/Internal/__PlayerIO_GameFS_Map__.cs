/*
 * Resolves game file paths to download URLs through a per-game redirect map held in a static
 * dictionary that all instances share. SetMap parses a pipe-separated map string into a UrlMap and
 * stores it under a game id, replacing any earlier one. GetUrl finds this instance's map under the
 * same type lock and returns the path unchanged until a map has been set for its game id.
 */
using System;
using System.Collections.Generic;

namespace PlayerIOClient.Internal {
	class __PlayerIO_GameFS_Map__ : GameFS {
		static private Dictionary<string, UrlMap> urlMaps;

		class UrlMap {
			private string baseUrl;
			private string secureBaseUrl;
			private Dictionary<string, string> map;

			public UrlMap(string redirectMap) {
				// The map is a flat list in the form key|value|key|value. A trailing key with no
				// value is left out.
				var entries = (redirectMap ?? "").Split(new char[]{ '|' });
				map = new Dictionary<string, string>(entries.Length / 2);
				for (int i = 0; i + 1 < entries.Length; i += 2) {
					// Both spellings of each base-URL key write the same field, so when a map
					// holds both, the later pair wins.
					switch (entries[i]) {
						case "alltoredirect":
						case "cdnmap":
							baseUrl = entries[i + 1];
							break;
						case "alltoredirectsecure":
						case "cdnmapsecure":
							secureBaseUrl = entries[i + 1];
							break;
						default:
							map[entries[i]] = entries[i + 1];
							break;
					}
				}
			}

			public string GetUrl(string path, bool secure) {
				string mapped;
				// A missing base URL concatenates as empty, so with baseUrl "cdn/" and map entry
				// "a.png" -> "b.png", path "a.png" gives "cdn/b.png", while an unmapped "c.png"
				// gives "cdn/c.png".
				return (secure ? secureBaseUrl : baseUrl) + (map.TryGetValue(path, out mapped) ? mapped : path);
			}
		}

		private string gameId;

		public __PlayerIO_GameFS_Map__(string gameId) {
			this.gameId = gameId;
		}

		public override string GetUrl(string path, bool secure) {
			UrlMap urlMap = null;
			// Uses the same lock as SetMap, so a lookup never sees the dictionary while it is
			// being created or written.
			lock (typeof(__PlayerIO_GameFS_Map__)) {
				if (urlMaps != null) urlMaps.TryGetValue(gameId, out urlMap);
			}
			return urlMap == null ? path : urlMap.GetUrl(path, secure);
		}

		static internal void SetMap(string gameId, string map) {
			lock (typeof(__PlayerIO_GameFS_Map__)) {
				if (urlMaps == null) urlMaps = new Dictionary<string, UrlMap>();
				urlMaps[gameId] = new UrlMap(map);
			}
		}
	}
}
