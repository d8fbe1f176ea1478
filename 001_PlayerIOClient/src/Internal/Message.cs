/*
 * Holds a message type and its ordered values for the binary protocol. Every Add goes through the
 * params overload. That overload checks each value against SupportedTypes before storing any and
 * clears the cached serialized bytes. Getters cast the stored object, so a value must be read back
 * as the type it was added with: 5u added as a uint makes GetInt throw.
 */
using System;
using System.Collections.Generic;

namespace PlayerIOClient.Internal
{
    class Message : PlayerIOClient.Message
    {
        /// <summary>
        /// The types a message can hold, in the order of their codes on the wire.
        /// </summary>
        internal static readonly Type[] SupportedTypes = { typeof(string), typeof(int), typeof(uint), typeof(long), typeof(ulong), typeof(byte[]), typeof(float), typeof(double), typeof(bool) };

        private string type;
        private List<object> values = new List<object>();

        /// <summary>
        /// The message as sent in the binary protocol; adding a value drops it.
        /// </summary>
        internal Serialized SerializedCache_Binary;

        public Message(string type, params object[] parameters)
        {
            this.type = type;
            Add(parameters);
        }

        public override string Type { get { return type; } }

        public override uint Count { get { return (uint)values.Count; } }

        /// <summary>
        /// A uint above int.MaxValue turns negative in the cast, so it throws just as an index at
        /// or past Count does.
        /// </summary>
        public override object this[uint index] { get { return values[(int)index]; } }

        public override string GetString(uint index) { return (string)this[index]; }

        public override byte[] GetByteArray(uint index) { return (byte[])this[index]; }

        public override bool GetBoolean(uint index) { return (bool)this[index]; }

        public override float GetFloat(uint index) { return (float)this[index]; }

        public override int GetInt(uint index) { return (int)this[index]; }

        /// <summary>
        /// Wrapping in an object[] sends the value to the checking overload; Add(value) alone would
        /// call this same method again.
        /// </summary>
        public override void Add(string value) { Add(new object[] { value }); }

        public override void Add(int value) { Add(new object[] { value }); }

        public override void Add(uint value) { Add(new object[] { value }); }

        public override void Add(long value) { Add(new object[] { value }); }

        public override void Add(ulong value) { Add(new object[] { value }); }

        public override void Add(byte[] value) { Add(new object[] { value }); }

        public override void Add(float value) { Add(new object[] { value }); }

        public override void Add(double value) { Add(new object[] { value }); }

        public override void Add(bool value) { Add(new object[] { value }); }

        public override void Add(params object[] parameters)
        {
            foreach (var value in parameters)
            {
                // Every value is checked before any is added, so one null or unsupported value
                // leaves the message unchanged.
                if (value == null || Array.IndexOf(SupportedTypes, value.GetType()) < 0)
                    throw new ArgumentException("The message can't hold a value of type " + (value == null ? "null" : value.GetType().Name));
            }
            values.AddRange(parameters);
            SerializedCache_Binary = null;
        }

        public class Serialized
        {
            public byte[] Array;
            public int Start;
            public int Count;

            /// <summary>
            /// Start and Count let a Serialized name a slice, which Frame honours; this constructor
            /// covers the whole array.
            /// </summary>
            public Serialized(byte[] bytes)
            {
                Array = bytes;
                Start = 0;
                Count = bytes.Length;
            }
        }
    }
}
