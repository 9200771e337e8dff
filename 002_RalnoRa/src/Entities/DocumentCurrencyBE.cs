namespace RalnoRa.Entities
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using RalnoRa.Entities.CommonStructures;
    using RalnoRa.Utils;

    public class DocumentCurrencyBE : ExtendableObject
    {
        public DateTime Date { get; set; }
        public int DecimalItemPlaces { get; set; }
        public int DecimalPlaces { get; set; }
        public string Description { get; set; }
        public decimal EuroConvertionRate { get; set; }
        public int Id { get; set; }
        public string KeyId { get; set; }
        public string Symbol { get; set; }
        public int SymbolPosition { get; set; }
        public DateTime SyncStamp { get; set; }
    }
}
