/*
 * Holds one row of a pivot-style table: three descriptive strings, an amount for each calendar
 * month plus a Total, and two identifiers. Every property is a plain get/set with no logic, so
 * whoever builds the rows fills in the months and the Total.
 */
using System.ComponentModel;
using RalnoRa.Entities;
using RalnoRa.Utils;

namespace RalnoRa.GC.Reports.Reports
{
    public class ReceptorPivotData
    {
        public string EntityDescription { get; set; }
        public string Description { get; set; }
        public string UserName { get; set; }

        /// <summary>
        /// Each amount, Total included, carries this attribute with the same string "CurrencyId",
        /// so all thirteen amounts are tagged the same way.
        /// </summary>
        [AmountWithCurrencyFieldCellTemplate("CurrencyId")]
        public decimal January { get; set; }
        
        [AmountWithCurrencyFieldCellTemplate("CurrencyId")]
        public decimal February { get; set; }
        
        [AmountWithCurrencyFieldCellTemplate("CurrencyId")]
        public decimal March { get; set; }
        
        [AmountWithCurrencyFieldCellTemplate("CurrencyId")]
        public decimal April { get; set; }
        
        [AmountWithCurrencyFieldCellTemplate("CurrencyId")]
        public decimal May { get; set; }
        
        [AmountWithCurrencyFieldCellTemplate("CurrencyId")]
        public decimal June { get; set; }
        
        [AmountWithCurrencyFieldCellTemplate("CurrencyId")]
        public decimal July { get; set; }
        
        [AmountWithCurrencyFieldCellTemplate("CurrencyId")]
        public decimal August { get; set; }
        
        [AmountWithCurrencyFieldCellTemplate("CurrencyId")]
        public decimal September { get; set; }

        [AmountWithCurrencyFieldCellTemplate("CurrencyId")]
        public decimal October { get; set; }
        
        [AmountWithCurrencyFieldCellTemplate("CurrencyId")]
        public decimal November { get; set; }
        
        [AmountWithCurrencyFieldCellTemplate("CurrencyId")]
        public decimal December { get; set; }

        /// <summary>
        /// Total is not summed from the months here; it keeps whatever value is assigned to it.
        /// </summary>
        [AmountWithCurrencyFieldCellTemplate("CurrencyId")]
        public decimal Total { get; set; }

        /// <summary>
        /// Browsable(false) keeps the two identifiers out of views that honor BrowsableAttribute,
        /// such as property grids, while code can still read and set them.
        /// </summary>
        [Browsable(false)]
        public string EntityId { get; set; }

        [Browsable(false)]
        public int UsersId { get; set; }
    }
}
