/*
 * Plain record of a license number with a numeric type, a date and a reason.
 */
using System;

namespace RalnoRa.Entities
{
    public class Blacklist
    {
        #region Properties
        public string LicenseNumber { get; set; }
        public int BlacklistType { get; set; }
        public DateTime Date { get; set; }
        public string Reason { get; set; }
        #endregion
    }
}
