namespace RalnoRa.Entities
{
    using System;

    /// <summary>
    /// A price table in a priority list (terminal or company settings): the price line it
    /// selects and the period it is valid in.
    /// </summary>
    public class PriceTablePriorities
    {
        public int PriceLineId { get; set; }
        public string DescriptionHolder { get; set; }
        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
    }
}
