/*
 * Reports that the server version is not supported and carries the minimum supported version for
 * callers to show or compare.
 */
using System;
using System.Runtime.Serialization;

namespace ManicTime.Client.ServerCommunication.V3
{
    [Serializable]
    public class ServerVersionNotSupportedException : Exception
    {
        public ServerVersionNotSupportedException(string message, Version minSupportedVersion) :
            this(message, minSupportedVersion, null)
        {
        }

        public ServerVersionNotSupportedException(
            string message,
            Version minSupportedVersion,
            Exception inner) : base(message, inner)
        {
            MinSupportedVersion = minSupportedVersion;
        }

        /// <summary>
        /// Lets the [Serializable] exception be rebuilt from serialized data; only base exception
        /// fields are restored here.
        /// </summary>
        protected ServerVersionNotSupportedException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        public Version MinSupportedVersion { get; }
    }
}
