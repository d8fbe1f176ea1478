using System;
using System.IO;
using Google.Protobuf;

namespace PlayerIOClient.Internal {
	/// <summary>
	/// A message in the protobuf wire format.
	/// </summary>
	public interface identifier1102 {
		void Serialize(identifier1128 writer, object sizeCacheId);
		void Deserialize(identifier1126 reader);
		int CalculateSize(object sizeCacheId);
	}

	public enum identifier1106 { Varint = 0, Fixed64 = 1, LengthDelimited = 2, StartGroup = 3, EndGroup = 4, Fixed32 = 5 }

	class identifier1121 : Exception {
		identifier1121(string message) : base(message) { }

		/// <summary>
		/// A known field arrived with another wire type than its own.
		/// </summary>
		public class identifier1122 : identifier1121 {
			public identifier1122(int fieldNumber, string fieldName) : base("Wrong wire type for field " + fieldNumber + " (" + fieldName + ")") { }
		}
	}

	public class identifier1126 {
		private CodedInputStream input;

		internal identifier1126(CodedInputStream input) {
			this.input = input;
		}

		/// <summary>
		/// Reads the next field's number and wire type; false at the end of the message.
		/// </summary>
		public bool ReadHeader(out int fieldNumber, out identifier1106 wireType) {
			var tag = input.ReadTag();
			fieldNumber = WireFormat.GetTagFieldNumber(tag);
			wireType = (identifier1106)WireFormat.GetTagWireType(tag);
			return tag != 0;
		}

		public string ReadString() { return input.ReadString(); }
		public bool ReadBool() { return input.ReadBool(); }
		public int ReadInt32() { return input.ReadInt32(); }
		public byte[] ReadBytes() { return input.ReadBytes().ToByteArray(); }

		public T ReadMessage<T>(T message) where T : identifier1102 {
			message.Deserialize(new identifier1126(new CodedInputStream(ReadBytes())));
			return message;
		}

		public void Skip(int fieldNumber, identifier1106 wireType) {
			input.SkipLastField();
		}
	}

	public class identifier1128 {
		private CodedOutputStream output;

		internal identifier1128(CodedOutputStream output) {
			this.output = output;
		}

		public void WriteTag(int fieldNumber, identifier1106 wireType) { output.WriteTag(fieldNumber, (WireFormat.WireType)wireType); }
		public void WriteString(string value) { output.WriteString(value); }
		public void WriteBool(bool value) { output.WriteBool(value); }
		public void WriteInt32(int value) { output.WriteInt32(value); }
		public void WriteBytes(byte[] value) { output.WriteBytes(ByteString.CopyFrom(value)); }

		public void WriteMessage(identifier1102 message, object sizeCacheId) {
			output.WriteLength(message.CalculateSize(sizeCacheId));
			message.Serialize(this, sizeCacheId);
		}
	}

	static class identifier1127 {
		public static int GetTagSize(int fieldNumber) { return CodedOutputStream.ComputeTagSize(fieldNumber); }
		public static int GetStringSize(string value) { return CodedOutputStream.ComputeStringSize(value); }
		public static int GetBoolSize(bool value) { return CodedOutputStream.ComputeBoolSize(value); }
		public static int GetInt32Size(int value) { return CodedOutputStream.ComputeInt32Size(value); }
		public static int GetBytesSize(byte[] value) { return CodedOutputStream.ComputeLengthSize(value.Length) + value.Length; }

		public static int GetMessageSize(identifier1102 message, object sizeCacheId) {
			var size = message.CalculateSize(sizeCacheId);
			return CodedOutputStream.ComputeLengthSize(size) + size;
		}
	}

	static class identifier1129 {
		public static byte[] Serialize(identifier1102 message) {
			// A fresh id makes every message work out its size again.
			var sizeCacheId = new object();
			var bytes = new byte[message.CalculateSize(sizeCacheId)];
			var output = new CodedOutputStream(bytes);
			message.Serialize(new identifier1128(output), sizeCacheId);
			output.CheckNoSpaceLeft();
			return bytes;
		}

		public static T Deserialize<T>(Stream stream) where T : identifier1102, new() {
			var message = new T();
			message.Deserialize(new identifier1126(new CodedInputStream(stream)));
			return message;
		}
	}
}
