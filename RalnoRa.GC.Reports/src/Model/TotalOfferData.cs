/*
 * Unannotated row for the offers report, filled by column position: terminal, item key and
 * description, signed summed quantity, and offer-method label.
 */
using RalnoRa.Utils;

namespace RalnoRa.GC.Reports.Model
{
    [ClassTranslation(31520)]
    public class TotalOfferData
    {
        public int Terminal { get; set; }

        public string ItemKeyId { get; set; }

        public string ItemDescription { get; set; }

        public decimal Quantity { get; set; }

        public string OfferMethod { get; set; }
    }
}
