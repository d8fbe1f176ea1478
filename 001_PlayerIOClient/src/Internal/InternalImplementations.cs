/*
 * Internal helpers that convert between the API channel's data shapes and client-facing values.
 * Key/value lists and dictionaries convert both ways. Room data lists become RoomInfo arrays
 * through the generic array converter. A dialog helper forwards its result to an optional
 * callback.
 */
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
			// A null list yields an empty array rather than null, so callers can iterate without
			// checking.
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
			// Null stays null instead of becoming an empty list.
			return playerInsightSegments == null ? null : new List<string>(playerInsightSegments);
		}
	}

	internal class PublishingNetworkHelper : PublishingNetwork
	{
		internal static void ShowDialog(string dialog, Dictionary<string, string> arguments, ApiChannel channel, Callback<Dictionary<string, string>> callback)
		{
			// With a null callback, the wrapper simply drops the dialog result.
			__PlayerIO_Util__.ShowDialog(dialog, arguments, channel.PlayerToken, delegate(Dictionary<string, string> result) { if(callback != null) callback(result); });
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
		public static List<ApiChannel.KeyValue> Convert(Dictionary<string, string> dict)
		{
			List<ApiChannel.KeyValue> list = new List<ApiChannel.KeyValue>();

			if (dict != null)
			{
				foreach (KeyValuePair<string, string> kv in dict)
				{
					list.Add(new ApiChannel.KeyValue() { Key = kv.Key, Value = kv.Value });
				}
			}
			
			return list;
		}

		public static Dictionary<string, string> Convert(List<ApiChannel.KeyValue> kvs)
		{
			Dictionary<string, string> dict = new Dictionary<string, string>();
			
			if (kvs != null)
			{
				foreach (ApiChannel.KeyValue kv in kvs)
				{
					// Indexer assignment lets a duplicate key keep its last value instead of
					// throwing; for example, a=1 then a=2 gives a=2.
					dict[kv.Key] = kv.Value;
				}
			}
			

			return dict;
		}

		internal static RoomInfo[] Convert(List<ApiChannel.RoomInfoData> roomInfo)
		{
			if (roomInfo != null)
			{
				// Each room's RoomData goes through the list overload above, so a null RoomData
				// becomes an empty dictionary.
				return Util.ConvertToArray<ApiChannel.RoomInfoData, RoomInfo>(roomInfo, delegate(ApiChannel.RoomInfoData r) { return new RoomInfo(r.Id, r.RoomType, r.OnlineUsers, ConvertUtil.Convert(r.RoomData)); });
			}

			return new RoomInfo[0];
		}
	}
}
