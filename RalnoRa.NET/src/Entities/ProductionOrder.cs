namespace RalnoRa.Entities
{
    using System;

    using RalnoRa.Utils;

    /// <summary>
    /// An order to produce a composite item (table ProductionOrder): how much of which item, from
    /// the materials of one warehouse into another, and its state.
    /// </summary>
    public class ProductionOrder : ExtendableObject
    {
        public Guid Guid { get; set; }
        public int Number { get; set; }
        public int SerieId { get; set; }
        public string ItemKeyId { get; set; }
        public string AttributeKey { get; set; }
        public CompositeType CompositeType { get; set; }
        public DateTime CreationDate { get; set; }
        public DateTime ProductionDate { get; set; }
        public DateTime FinalDate { get; set; }
        public decimal ProductionQuantity { get; set; }
        /// <summary>How much more (or, negative, less) was produced than ProductionQuantity.</summary>
        public decimal ProductionDeviation { get; set; }
        public ProductionState ProductionState { get; set; }
        public int MaterialsWarehouseId { get; set; }
        public int ProductionWarehouseId { get; set; }
        public int FinalWarehouseId { get; set; }
        public int UserId { get; set; }
        public string Observations { get; set; }
        public bool IsDeleted { get; set; }
    }
}
