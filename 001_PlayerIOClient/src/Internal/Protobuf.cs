/*
 * Thin wrappers over Google.Protobuf's coded streams for messages that write and read their own
 * fields. Writing takes two passes: CalculateSize gives the exact byte count for a sizeCacheId,
 * then Serialize fills a buffer of that size. WriteMessage puts a nested message's length ahead of
 * its fields. Reading loops over ReadHeader until it returns false, reading or skipping each
 * field, and a nested message is parsed from its own length-delimited bytes.
 */
using System;
using System.IO;
using Google.Protobuf;
using WireType = Google.Protobuf.WireFormat.WireType;

namespace PlayerIOClient.Internal {
	/// <summary>
	/// A message in the protobuf wire format.
	/// </summary>
	public interface IProtobufMessage {
		void Serialize(ProtobufWriter writer, object sizeCacheId);
		void Deserialize(ProtobufReader reader);
		int CalculateSize(object sizeCacheId);
	}

	class ProtobufException : Exception {
		/// <summary>
		/// The constructor is private, so only nested kinds such as WrongWireType can be created.
		/// </summary>
		ProtobufException(string message) : base(message) { }

		/// <summary>
		/// A known field arrived with another wire type than its own.
		/// </summary>
		public class WrongWireType : ProtobufException {
			public WrongWireType(int fieldNumber, string fieldName) : base("Wrong wire type for field " + fieldNumber + " (" + fieldName + ")") { }
		}
	}

	public class ProtobufReader {
		private CodedInputStream input;

		internal ProtobufReader(CodedInputStream input) {
			this.input = input;
		}

		/// <summary>
		/// Reads the next field's number and wire type; false at the end of the message.
		/// </summary>
		public bool ReadHeader(out int fieldNumber, out WireType wireType) {
			var tag = input.ReadTag();
			fieldNumber = WireFormat.GetTagFieldNumber(tag);
			wireType = WireFormat.GetTagWireType(tag);
			// ReadTag gives 0 at the end of input, and the number and wire type taken from it are
			// then meaningless.
			return tag != 0;
		}

		public string ReadString() { return input.ReadString(); }
		public bool ReadBool() { return input.ReadBool(); }
		public int ReadInt32() { return input.ReadInt32(); }
		public byte[] ReadBytes() { return input.ReadBytes().ToByteArray(); }

		public T ReadMessage<T>(T message) where T : IProtobufMessage {
			// The nested bytes are read whole and parsed into the given instance through a
			// separate stream; that same instance is returned.
			message.Deserialize(new ProtobufReader(new CodedInputStream(ReadBytes())));
			return message;
		}

		public void Skip(int fieldNumber, WireType wireType) {
			// Both arguments are ignored: SkipLastField skips the field whose tag was read last,
			// so this must come straight after ReadHeader.
			input.SkipLastField();
		}
	}

	public class ProtobufWriter {
		private CodedOutputStream output;

		internal ProtobufWriter(CodedOutputStream output) {
			this.output = output;
		}

		public void WriteTag(int fieldNumber, WireType wireType) { output.WriteTag(fieldNumber, wireType); }
		public void WriteString(string value) { output.WriteString(value); }
		public void WriteBool(bool value) { output.WriteBool(value); }
		public void WriteInt32(int value) { output.WriteInt32(value); }
		public void WriteBytes(byte[] value) { output.WriteBytes(ByteString.CopyFrom(value)); }

		public void WriteMessage(IProtobufMessage message, object sizeCacheId) {
			// The size must equal what Serialize then writes for the same id, or the enclosing
			// buffer runs out or is left short.
			output.WriteLength(message.CalculateSize(sizeCacheId));
			message.Serialize(this, sizeCacheId);
		}
	}

	static class ProtobufSize {
		public static int GetTagSize(int fieldNumber) { return CodedOutputStream.ComputeTagSize(fieldNumber); }
		public static int GetStringSize(string value) { return CodedOutputStream.ComputeStringSize(value); }
		public static int GetBoolSize(bool value) { return CodedOutputStream.ComputeBoolSize(value); }
		public static int GetInt32Size(int value) { return CodedOutputStream.ComputeInt32Size(value); }
		/// <summary>
		/// A length prefix, then the bytes: 200 bytes take a 2-byte length, 202 in all.
		/// </summary>
		public static int GetBytesSize(byte[] value) { return CodedOutputStream.ComputeLengthSize(value.Length) + value.Length; }

		public static int GetMessageSize(IProtobufMessage message, object sizeCacheId) {
			var size = message.CalculateSize(sizeCacheId);
			return CodedOutputStream.ComputeLengthSize(size) + size;
		}
	}

	static class ProtobufSerializer {
		public static byte[] Serialize(IProtobufMessage message) {
			// A fresh id makes every message work out its size again.
			var sizeCacheId = new object();
			var bytes = new byte[message.CalculateSize(sizeCacheId)];
			var output = new CodedOutputStream(bytes);
			message.Serialize(new ProtobufWriter(output), sizeCacheId);
			// Throws unless Serialize filled exactly the calculated number of bytes.
			output.CheckNoSpaceLeft();
			return bytes;
		}

		public static T Deserialize<T>(Stream stream) where T : IProtobufMessage, new() {
			var message = new T();
			message.Deserialize(new ProtobufReader(new CodedInputStream(stream)));
			return message;
		}
	}
}
