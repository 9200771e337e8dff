/*
 * Event data that pairs a status flag with the network response that was received.
 */
using System;

namespace RalnoRa.Entities
{
    public class ResponseReceivedEventArgs : EventArgs
    {
        public Boolean Status { get; set; }
        public INetworkMessageResponse ResponseMessage { get; set; }

        public ResponseReceivedEventArgs() : base()
        {

        }
    }
}
