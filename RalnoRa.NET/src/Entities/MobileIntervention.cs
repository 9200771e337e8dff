/*
 * A plain data holder with settable properties and no logic. The service order it belongs to is
 * named both by a guid text and by its number and series.
 */
using System;
using System.Collections.Generic;

namespace RalnoRa.Entities
{
    /// <summary>
    /// An intervention of a service order as the handheld sees it; dates are Unix seconds.
    /// </summary>
    public class MobileIntervention
    {
        public int Id { get; set; }
        /// <summary>
        /// Guid is kept as a string, not System.Guid, so nothing here checks that it is well formed
        /// or non-empty.
        /// </summary>
        public string Guid { get; set; }
        public string ServiceOrderGuid { get; set; }
        public int ServiceOrderNumber { get; set; }
        public int ServiceOrderSerie { get; set; }
        public bool Urgent { get; set; }
        public int UserId { get; set; }
        public string EntityKeyId { get; set; }
        public int EquipmentId { get; set; }
        public string Type { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// The three time stamps are long, not DateTime. A zero value stays zero and is not treated
        /// as unset by this class.
        /// </summary>
        public long EstimatedConclusion { get; set; }
        public long OpeningTime { get; set; }
        public long ClosureTime { get; set; }
        public decimal DiscountTime { get; set; }
        public bool Concluded { get; set; }
        public bool External { get; set; }
        public string Problem { get; set; }
        public string Status { get; set; }
    }
}
