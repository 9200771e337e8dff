/*
 * Holds one tax's rate, amounts and rounding values, with a secondary tax beside the main one, as
 * plain settable properties.
 */
namespace RalnoRa.Entities
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using RalnoRa.Entities.CommonStructures;
    using RalnoRa.Utils;

    public class TaxValue
    {
        public string Description { get; set; }
        public string DocumentDescription { get; set; }
        public string ExemptionKeyId { get; set; }
        public int Id { get; set; }
        public decimal NetRoundValue { get; set; }
        public int SecondaryId { get; set; }
        public decimal SecondaryTax { get; set; }
        public decimal SecondaryTaxAmount { get; set; }
        public decimal Tax { get; set; }
        public decimal TaxAmount { get; set; }
        public string TaxCode { get; set; }
        public decimal TaxIncidenceAmount { get; set; }
        public decimal TaxTotalAmount { get; set; }
        public string TaxType { get; set; }
        public decimal TotalRoundValue { get; set; }

        /// <summary>
        /// MemberwiseClone copies every field. Because all of them are strings, ints or decimals,
        /// changing the copy never changes the original.
        /// </summary>
        public TaxValue Clone()
        {
            return (TaxValue)this.MemberwiseClone();
        }
    }
}
