/*
 * Records that a licence used a module, with the usage time held as a 64-bit number.
 */
using System;

namespace RalnoRa.Entities
{
    public class UtilizationLog
    {
        public string LicenseId { get; set; }
        public string ModuleId { get; set; }
        public Int64 UsedOn { get; set; }
    }
}
