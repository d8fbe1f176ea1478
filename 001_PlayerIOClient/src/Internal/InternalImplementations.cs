using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;

namespace PlayerIOClient.Internal
{
	internal class Util
	{
		internal static O[] ConvertToArray<T, O>(List<T> list, Converter<T, O> converter)
		{
			// A null list yields an empty array rather than null, so callers can iterate without a
			// null check.
			if(list == null) return new O[0];
			var result = new O[list.Count];
			for(int i = 0; i != list.Count; i++)
			{
				result[i] = converter(list[i]);
			}
			return result;
		}
	}

	internal class PlayerInsightHelper : PlayerInsight
	{
		//Create a proper List<string> out of nullable "params string[]".
		internal static List<string> GetSegments(string[] playerInsightSegments)
		{
			// Null stays null instead of becoming an empty list, so a missing argument remains
			// distinguishable from an empty one.
			return playerInsightSegments == null ? null : new List<string>(playerInsightSegments);
		}
	}

	internal class PublishingNetworkHelper : PublishingNetwork
	{
		internal static void ShowDialog(string dialog, Dictionary<string, string> arguments, PlayerIOConnection channel, Callback<Dictionary<string, string>> callback)
		{
			// The callback is wrapped so a null callback is skipped instead of throwing when the
			// dialog finishes.
			NativeDialog.ShowDialog(dialog, arguments, channel.token, delegate(Dictionary<string, string> result) { if(callback != null) callback(result); });
		}
	}

	internal class RoomInfoUtil
	{
		public static List<string> GetPlayCodes()
		{
			return new List<string>();
		}

		public static void SetPlayCodes(List<string> playCodes)
		{
			if(playCodes == null || playCodes.Count == 0) playCodes = new List<string>();
		}
	}

	internal class ConvertUtil
	{
		public static List<PlayerIOConnection.DictionaryEntry> Convert(Dictionary<string, string> dict)
		{
			List<PlayerIOConnection.DictionaryEntry> list = new List<PlayerIOConnection.DictionaryEntry>();

			// A null dictionary yields an empty list, never null.
			if (dict != null)
			{
				foreach (KeyValuePair<string, string> kv in dict)
				{
					list.Add(new PlayerIOConnection.DictionaryEntry() { key = kv.Key, value = kv.Value });
				}
			}
			
			return list;
		}

		public static Dictionary<string, string> Convert(List<PlayerIOConnection.DictionaryEntry> kvs)
		{
			Dictionary<string, string> dict = new Dictionary<string, string>();
			
			if (kvs != null)
			{
				foreach (PlayerIOConnection.DictionaryEntry kv in kvs)
				{
					// Duplicate keys do not throw: a later entry overwrites an earlier one, so
					// [("a","1"),("a","2")] yields {"a":"2"}.
					dict[kv.key] = kv.value;
				}
			}
			

			return dict;
		}

		internal static RoomInfo[] Convert(List<PlayerIOConnection.RoomInfoValue> roomInfo)
		{
			// A null room list gives an empty array, and each room's data list is converted with
			// the same null-to-empty rule.
			if (roomInfo != null)
			{
				return Util.ConvertToArray<PlayerIOConnection.RoomInfoValue, RoomInfo>(roomInfo, delegate(PlayerIOConnection.RoomInfoValue r) { return new RoomInfo(r.id, r.roomType, r.onlineUsers, ConvertUtil.Convert(r.data)); });
			}

			return new RoomInfo[0];
		}
	}
}
