/*
 * One result row of TopTableReport: a table id and its signed total.
 */
using System;

namespace RalnoRa.GC.Reports.Model
{
    public class TopTableData
    {
        public int TableId { get; set; }
        public decimal Total { get; set; }
    }
}
