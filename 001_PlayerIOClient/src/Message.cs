/*
 * Defines the public shape of a multiplayer message: a type string plus an ordered list of typed
 * parameters, read by zero-based uint index and appended with the Add overloads. Create is the
 * construction path here, and it hands the type and parameters to the internal Message
 * implementation. The socket code serializes that implementation once, caches the bytes on the
 * message, and frames them per protocol when sending.
 */
using System;

namespace PlayerIOClient
{
    /// <summary>
    /// Represents a multiplayer message send to another client or recieved from another client
    /// </summary>
    public abstract class Message
    {
        /// <summary>
        /// Name of the message kind, as given in the first argument of Create.
        /// </summary>
        public abstract string Type { get; }

        /// <summary>
        /// Count of numbers of parameters.
        /// </summary>
        public abstract uint Count { get; }

        /// <summary>
        /// Returns the parameter at the specified index
        /// </summary>
        /// <param name="index">Index of parameter (base 0)</param>
        /// <returns>Parameter value</returns>
        public abstract object this[uint index] { get; }

        /// <summary>
        /// Returns string value of the parameter at the specified index
        /// </summary>
        public abstract string GetString(uint index);

        /// <summary>
        /// Returns Array of Bytes for the parameter at the specified index
        /// </summary>
        public abstract byte[] GetByteArray(uint index);

        /// <summary>
        /// Returns Boolean value of the parameter at the specified index
        /// </summary>
        public abstract bool GetBoolean(uint index);

        /// <summary>
        /// Returns Float of the parameter at the specified index
        /// </summary>
        public abstract float GetFloat(uint index);

        /// <summary>
        /// Returns Integer value of the parameter at the specified index
        /// </summary>
        public abstract int GetInt(uint index);

        /// <summary>
        /// Adds a string parameter to the message
        /// </summary>
        public abstract void Add(string value);

        /// <summary>
        /// Adds a int parameter to the message
        /// </summary>
        public abstract void Add(int value);

        /// <summary>
        /// Adds a uint parameter to the message
        /// </summary>
        public abstract void Add(uint value);

        /// <summary>
        /// Adds a long parameter to the message
        /// </summary>
        public abstract void Add(long value);

        /// <summary>
        /// Adds an unsinged long parameter to the message
        /// </summary>
        public abstract void Add(ulong value);

        /// <summary>
        /// Adds a byte[] parameter to the message
        /// </summary>
        public abstract void Add(byte[] value);

        /// <summary>
        /// Adds a float parameter to the message
        /// </summary>
        public abstract void Add(float value);

        /// <summary>
        /// Adds a double parameter to the message
        /// </summary>
        public abstract void Add(double value);

        /// <summary>
        /// Adds a boolean value parameter to the message
        /// </summary>
        public abstract void Add(bool value);

        /// <summary>
        /// Enables you to add an array of parameters of any supported value to the message
        /// </summary>
        public abstract void Add(params object[] parameters);

        /// <summary>
        /// Creates a new message with the given type and parameters
        /// </summary>
        /// <param name="type">Type of new message</param>
        /// <param name="parameters">Parameters to add to new message. Currently supported types:
        /// boolean,int,uint,long,ulong,float,double,string,byte[]
        /// </param>
        public static Message Create(string type, params object[] parameters)
        {
            // The parameters array goes straight to the internal constructor. A call with no extra
            // arguments passes an empty array, not null, because params always builds an array.
            return new Internal.Message(type, parameters);
        }
    }
}
