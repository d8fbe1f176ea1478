/*
 * Converts between string dictionaries and the flat text format that the JavaScript glue uses: a
 * marker character and then :length:text pairs for each key and value. Length prefixes let keys
 * and values hold any characters, colons included.
 */
using System;
using System.Collections.Generic;
using System.Text;
using PlayerIOClient;
using PlayerIOClient.Internal;
using System.Security.Cryptography;

namespace PlayerIOClient.Internal {

	class __PlayerIO__ {

		/// <summary>
		/// Skips the marker and the first colon, then reads alternating keys and values by length.
		/// "A:1:k:2:vv" gives key "k" at index 4, then i = 6; the value "vv" starts at 8 and i
		/// becomes 11, which ends the loop. Any parse failure returns a dictionary holding only
		/// "error".
		/// </summary>
		static public Dictionary<string, string> DecodeStringDictionary(string input) {
			try {
				var result = new Dictionary<string, string>();
				string key = null;
				int i = 2;
				while (i < input.Length) {
					int j = input.IndexOf(":", i);
					var length = int.Parse(input.Substring(i, j - i));
					var currentString = input.Substring(j + 1, length);
					// Skips the string and the colon after it, so i lands on the next length
					// prefix.
					i = j + 1 + length + 1;
					if (key == null) {
						key = currentString;
					} else {
						result[key] = currentString;
						key = null;
					}
				}
				return result;
			}catch(Exception x){
				var result = new Dictionary<string, string>();
				result.Add("error", x.ToString());
				return result;
			}
		}

		static public string EncodeStringDictionary(Dictionary<string, string> input) {
			var output = new StringBuilder(MarkerStringDictionary);
			if (input != null) foreach (var kvp in input) {
				// Entries with a null key or value are left out, so the decoded dictionary can
				// have fewer entries than the input.
				if (kvp.Key != null && kvp.Value != null) {
					output.Append(":").Append(kvp.Key.Length).Append(":").Append(kvp.Key);
					output.Append(":").Append(kvp.Value.Length).Append(":").Append(kvp.Value);
				}
			}
			return output.ToString();
		}

		static private string MarkerStringDictionary = "A";
		static private string MarkerStringArray = "B";

	}

}
