using System.Collections.Generic;
using RalnoRa.Entities;
using RalnoRa.Utils;

namespace RalnoRa.GC.Reports.Model
{
    /// <summary>
    /// One customer of UnitSalesByCustomerReport, with one YearData of monthly quantities per
    /// year of the chosen range (shown as the "Data" detail grid).
    /// </summary>
    public class UnitSalesByCustomerData
    {
        private List<YearData> _data = new List<YearData>();

        [DisplayNameLocalized("EntityKeyId")]
        [ColumnWidth(100)]
        [BrowsableFlags(BrowsableFlagTypes.ReportsGenerator)]
        public string EntityKeyId
        {
            get { return Entity != null ? Entity.KeyId : null; }
        }

        [DisplayNameLocalized("EntityName")]
        [ColumnWidth(250)]
        [BrowsableFlags(BrowsableFlagTypes.ReportsGenerator)]
        public string EntityName
        {
            get { return Entity != null ? Entity.Name : null; }
        }

        [BrowsableFlags(BrowsableFlagTypes.Hidden)]
        public Entity Entity { get; set; }

        [BrowsableFlags(BrowsableFlagTypes.Hidden)]
        public List<YearData> Data
        {
            get { return _data; }
        }
    }
}
