using System;
using System.Net.Sockets;

namespace RalnoRa.Business
{
    /// <summary>
    /// The handlers a sync server calls with what it receives.
    /// </summary>
    public static class ServerHandlers
    {
        /// <summary>
        /// A message from another terminal, with the message type its header names.
        /// </summary>
        public delegate void MessageReceivedHandler(Type messageType, string message);

        /// <summary>
        /// A mobile message (data list or inventory), with the stream to answer on.
        /// </summary>
        public delegate void MobileMessageReceivedHandler(Type messageType, string message, NetworkStream stream);

        /// <summary>
        /// A listener outside the program for the other mobile messages; returns true when it
        /// took the message, so no other listener gets it.
        /// </summary>
        public delegate bool MobileMessageReceivedExternalHandler(string message, NetworkStream stream);
    }
}
