/*
 * Plain data holder with an id, a name, a total and a month text. Attributes set localized
 * captions and cell templates for Id, Name and Total, while Month has none.
 */
using System;
using RalnoRa.Utils;

namespace RalnoRa.GC.Reports.Model
{
    public class HeadingChartData
    {
        [AccountHeadingCellTemplate]
        [DisplayNameLocalized(31456)]
        public Int32 Id { get; set; }

        [DisplayNameLocalized(31236)]
        public String Name { get; set; }

        [AmountCellTemplateAttribute]
        [DisplayNameLocalized(14467)]
        public Decimal Total { get; set; }

        public String Month { get; set; }

        public HeadingChartData()
        {
        }
    }
}
