/*
 * Implementers expose one read-only Guid, SyncGuid, and nothing else is required.
 */
using System;
using RalnoRa.Entities;

namespace RalnoRa.CloudSync
{
    public interface ICloudSyncEntity
    {
        Guid SyncGuid { get; }
    }
}
