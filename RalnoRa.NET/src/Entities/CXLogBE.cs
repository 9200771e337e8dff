/*
 * Logs a cashier closing for a terminal and cashier session: sales, cashier movements, the
 * declared amount, the difference and the closing user.
 */
namespace RalnoRa.Entities
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using RalnoRa.Entities.CommonStructures;
    using RalnoRa.Utils;

    public class CXLogBE
    {
        /// <summary>
        /// Amounts here are double rather than decimal, and Time below is a string beside the
        /// DateTime Date.
        /// </summary>
        public double CXMovs { get; set; }
        public int CashierAccountSessionId { get; set; }
        public int CloseUser { get; set; }
        public DateTime Date { get; set; }
        public double Declared { get; set; }
        public double Difference { get; set; }
        public int MovTerminal { get; set; }
        public double Sales { get; set; }
        public string Time { get; set; }
    }
}
