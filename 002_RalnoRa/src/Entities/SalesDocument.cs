namespace RalnoRa.Entities
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using RalnoRa.Entities.CommonStructures;
    using RalnoRa.Utils;

    public class SalesDocument : ItemTransactionDocument
    {
        public Account Account { get; set; }
        public DateTime DueDate { get; set; }
        public decimal DueValue { get; set; }
        public int EntityAddressId { get; set; }
        public string ExtraDocReference { get; set; }
        public SalesDocumentExtraInfo ExtraInfo { get; set; }

        public decimal HoldingTaxAmount { get; set; }
        public MBReference MBReference { get; set; }
        public List<TaxValue> Taxes { get; set; }
    }
}
