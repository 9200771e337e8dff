using System;
using MessagePack;
using MessagePack.Resolvers;
using RalnoRa.Entities;

namespace RalnoRa.Utils.CloudSync
{
    /// <summary>
    /// One message of the cloud WebSocket, in either direction. SessionId ties a request to its
    /// answers; Data holds the MessagePack payload of the kind (a tuple of the entity kind and its
    /// data for entity requests and answers).
    /// </summary>
    public class CloudMessage
    {
        /// <summary>
        /// Messages and payloads are written without attributes, members keyed by name.
        /// </summary>
        public static readonly MessagePackSerializerOptions CloudMessageSerializerOptions = ContractlessStandardResolver.Options;

        public CloudMessageKind MessageKind { get; set; }
        public Guid SessionId { get; set; }
        public byte[] Data { get; set; }
    }

    /// <summary>
    /// Payload of a SyncError message sent by the cloud.
    /// </summary>
    public class CloudSyncError
    {
        public int ErrorKind { get; set; }
        public string Description { get; set; }
    }
}
