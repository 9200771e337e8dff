/*
 * Plain holder for one line read from tmpdocumentstables, filled by SaleZoneAreaDetailReport and
 * shown by the SaleZoneAreaDetail widget.
 */
namespace RalnoRa.GC.Widgets
{
    public class SaleZoneAreaDetailData
    {
        public string Description { get; set; }
        public decimal Quantity { get; set; }
        public decimal Price { get; set; }
        public decimal Taxes { get; set; }
        public decimal Net { get; set; }
        public decimal Discount { get; set; }
        public decimal Total { get; set; }
    }
}
