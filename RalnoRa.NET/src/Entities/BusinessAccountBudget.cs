/*
 * Holds one budget row for an entity in a year, identified by Id, BudgetId and SecundaryId, with
 * twelve numbered decimal values M1 to M12 and twelve numbered int values T1 to T12.
 */
namespace RalnoRa.Entities
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using RalnoRa.Entities.CommonStructures;
    using RalnoRa.Utils;

    public class BusinessAccountBudget
    {
        public int BudgetId { get; set; }
        public string EntityDescription { get; set; }
        public int EntityId { get; set; }
        public int Id { get; set; }
        /// <summary>
        /// The numbered properties are declared in text order (M1, M10, M11, M12, M2 and so on);
        /// the suffix, not the position in the class, tells which one a value is.
        /// </summary>
        public decimal M1 { get; set; }
        public decimal M10 { get; set; }
        public decimal M11 { get; set; }
        public decimal M12 { get; set; }
        public decimal M2 { get; set; }
        public decimal M3 { get; set; }
        public decimal M4 { get; set; }
        public decimal M5 { get; set; }
        public decimal M6 { get; set; }
        public decimal M7 { get; set; }
        public decimal M8 { get; set; }
        public decimal M9 { get; set; }
        public string SecundaryId { get; set; }
        public int T1 { get; set; }
        public int T10 { get; set; }
        public int T11 { get; set; }
        public int T12 { get; set; }
        public int T2 { get; set; }
        public int T3 { get; set; }
        public int T4 { get; set; }
        public int T5 { get; set; }
        public int T6 { get; set; }
        public int T7 { get; set; }
        public int T8 { get; set; }
        public int T9 { get; set; }
        public int Year { get; set; }
    }
}
