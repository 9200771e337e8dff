/*
 * Holds default values for documents of type DocId: series, payment type, price line, salesman,
 * warehouse and observations, plus a terminal id and a Guid of its own.
 */
namespace RalnoRa.Entities
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using RalnoRa.Entities.CommonStructures;
    using RalnoRa.Utils;

    public class DocDefaultsConfig
    {
        public int DocId { get; set; }
        public Guid Guid { get; set; }
        public string Observations { get; set; }
        public int PaymentTypeId { get; set; }
        public int PriceLine { get; set; }
        public int SalesmanId { get; set; }
        public int SerieId { get; set; }
        public int TerminalId { get; set; }
        public int WarehouseId { get; set; }
    }
}
