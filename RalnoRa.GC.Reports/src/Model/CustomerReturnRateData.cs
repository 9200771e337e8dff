using System;
using RalnoRa.Utils;
using RalnoRa.Utils.Localization;
using RalnoRa.Entities;

namespace RalnoRa.GC.Reports.Model
{
    /// <summary>
    /// Classe que contem os dados de relatorio simples.
    /// </summary>
    public class CustomerReturnRateData
    {
        /// <summary>
        /// The code is sorted as a code rather than as plain text, and it links to the entity it
        /// identifies.
        /// </summary>
        [ColumnCustomSort(ColumnCustomSort.ColumnCustomSortMode.Code)]
        [DisplayNameLocalized(35167)]
        [EntityLinkCellTemplate(typeof(Entity))]
        [EntityType(typeof(Entity), "KeyId", true)]
        public String KeyId { get; set; }

        [DisplayNameLocalized(35168)]
        public String Name { get; set; }

        /// <summary>
        /// This value is shown as a percentage. No localized display name is set for it here.
        /// </summary>
        [PercentageCellTemplate] 
        public Decimal PercentOfTotalIncome { get; set; }

        [DisplayNameLocalized(31606)]
        public Decimal TotalAmount { get; set; }

        [DisplayNameLocalized(31167)]
        public DateTime LastPurchase { get; set; }
    }
}
