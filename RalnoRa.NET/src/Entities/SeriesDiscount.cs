namespace RalnoRa.Entities
{
    using System;

    /// <summary>
    /// A range of cards (StartSerie to EndSerie) that gives a price line (Price) or a discount,
    /// with the consumption limits and the rules of its use (table SeriesDiscount).
    /// </summary>
    public class SeriesDiscount
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public int StartSerie { get; set; }
        public int EndSerie { get; set; }
        public decimal MinConsumption { get; set; }
        public decimal MaxConsumption { get; set; }
        public int Price { get; set; }
        public decimal EntryPrice { get; set; }
        public bool Active { get; set; }
        public bool OpenTablesOnce { get; set; }
        public bool InitializedCardsOnly { get; set; }
        public bool ReservedToTables { get; set; }
        public bool PrepaidCards { get; set; }
        public bool InternalConsumption { get; set; }
        public string Observation { get; set; }
        public string DocumentGuid { get; set; }
        public int SaleZoneAreaObjectId { get; set; }
        public int SerieId { get; set; }
        public DateTime SessionDate { get; set; }
    }
}
