/*
 * Holds one day's summary of paid and unpaid bar cards, item totals, average and table counts,
 * filled by BarCardResumeReport from three query results; the two caption properties return
 * translated text each time they are read.
 */
using System;
using RalnoRa.Utils.Localization;

namespace RalnoRa.GC.Widgets
{
    public class BarCardResumeData
    {
        public string paid_caption
        {
            get
            {
                return Language.Translate(15016);
            }
        }
        public string unpaid_caption
        {
            get
            {
                return Language.Translate(15017);
            }
        }
        public int paid_cards { get; set; }
        public int unpaid_cards { get; set; }

        public decimal paid_cards_value { get; set; }
        public decimal unpaid_cards_value { get; set; }
        public decimal card_average { get; set; }
        public double total_items { get; set; }
        public int closed_tables { get; set; }
        public int open_tables { get; set; }
    }
}
