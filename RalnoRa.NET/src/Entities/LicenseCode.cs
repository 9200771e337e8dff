/*
 * Pairs a license number with a 64-bit numeric code.
 */
using System;

namespace RalnoRa.Entities
{
    public class LicenseCode
    {
        public string LicenseNumber { get; set; }
        public Int64 Code { get; set; }
    }
}
