/*
 * Identifies a running server instance by its database, host, licence, process and user data. Copy
 * takes every value from another instance.
 */
namespace RalnoRa.Entities
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using RalnoRa.Entities.CommonStructures;
    using RalnoRa.Utils;

    public class ServerIdentifier
    {
        public void Copy(ServerIdentifier source)
        {
            // Reflection copies every public property that can be read and written, so properties
            // added later are copied with no change here. A null source throws.
            foreach (var property in typeof(ServerIdentifier).GetProperties())
            {
                if (property.CanRead && property.CanWrite)
                    property.SetValue(this, property.GetValue(source));
            }
        }
        public Guid DatabaseIdentifier { get; set; }
        public string DatabaseName { get; set; }
        public string DatabaseServer { get; set; }
        public string DeviceType { get; set; }
        public string IP { get; set; }
        public string LicenseIdentification { get; set; }
        public string LicenseVAT { get; set; }
        public int Pid { get; set; }
        public int Port { get; set; }
        public int TerminalId { get; set; }
        public string User { get; set; }
        public int UserId { get; set; }
    }
}
