/*
 * Plain record of one audited operation: user, terminal, machine, object, operation type and time
 * stamp, with no checks on any value.
 */
namespace RalnoRa.Entities
{
    using System;

    public class RecordAudit
    {
        public int TerminalId { get; set; }

        public int UserId { get; set; }

        public string ObjectId { get; set; }

        public string ObjectType { get; set; }

        public string OperationType { get; set; }

        public string MachineId { get; set; }

        public string MachineIp { get; set; }

        public DateTime TimeStamp { get; set; }

    }
}
