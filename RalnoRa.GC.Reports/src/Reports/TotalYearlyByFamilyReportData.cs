/*
 * Holds one row of a five-year report grouped by item group: the group's id, description and
 * cached object, five yearly amounts from the current year back four years, the four percentage
 * changes between consecutive years, a currency and a parent group id. It is a plain property bag
 * with no logic of its own, so every value is set from outside, and all amounts and variations
 * start at 0.
 */
using System;
using RalnoRa.Framework;
using RalnoRa.Utils;
using RalnoRa.Utils.Localization;

namespace RalnoRa.GC.Reports.Reports
{
    [ClassTranslation(39395)]
    public class TotalYearlyByFamilyReportData
    {
        private int _itemGroupId;
        private string _itemGroupDescription;
        private decimal _year_n =0 ;
        private decimal _year_n1 = 0;
        private decimal _year_n2 = 0;
        private decimal _year_n3 = 0;
        private decimal _year_n4 = 0;
        /// <summary>
        /// Variation_a_b pairs year a with the next later year b; nothing here computes them, so
        /// they stay 0 unless a caller sets them.
        /// </summary>
        private decimal _variation_n4_n3 = 0;
        private decimal _variation_n3_n2 = 0;
        private decimal _variation_n2_n1 = 0;
        private decimal _variation_n1_n= 0;
        /// <summary>
        /// Parent group id; like the ItemGroup object and CurrencyId it carries the AvoidExcel
        /// flag.
        /// </summary>
        private int _parentId;
        private int _currencyId;
        private Entities.ItemGroupBE _itemGroup;

        /// <summary>
        /// The id doubles as the entity link key and sorts with the CustomInteger mode.
        /// </summary>
        [DisplayNameLocalized(39396)]
        [EntityLinkCellTemplate(typeof(Entities.ItemGroupBE)), EntityType(typeof(Entities.ItemGroupBE), "ItemGroupId", true)]
        [ColumnCustomSort(ColumnCustomSort.ColumnCustomSortMode.CustomInteger)]
        public int ItemGroupId
        {
            get { return _itemGroupId; }
            set { _itemGroupId = value; }
        }

        [DisplayNameLocalized(39397)]
        [ColumnWidth(250)]
        public string ItemGroupDescription
        {
            get { return _itemGroupDescription; }
            set { _itemGroupDescription = value; }
        }

        [BrowsableFlags(BrowsableFlagTypes.AvoidExcel)]
        [DisplayNameLocalized(39398)]
        public Entities.ItemGroupBE ItemGroup
        {
            get { return _itemGroup; }
            set { _itemGroup = value; }
        }

        /// <summary>
        /// Properties alternate amount and variation from the oldest year to the current one, the
        /// same row layout as the per-entity report.
        /// </summary>
        [AmountCellTemplate]
        public decimal Year_n4
        {
            get { return _year_n4; }
            set { _year_n4 = value; }
        }

        [PercentageCellTemplate, ColumnWidth(150)]
        public decimal Variation_n4_n3
        {
            get { return _variation_n4_n3; }
            set { _variation_n4_n3 = value; }
        }

        [AmountCellTemplate]
        public decimal Year_n3
        {
            get { return _year_n3; }
            set { _year_n3 = value; }
        }

        [PercentageCellTemplate, ColumnWidth(150)]
        public decimal Variation_n3_n2
        {
            get { return _variation_n3_n2; }
            set { _variation_n3_n2 = value; }
        }

        [AmountCellTemplate]
        public decimal Year_n2
        {
            get { return _year_n2; }
            set { _year_n2 = value; }
        }

        [PercentageCellTemplate, ColumnWidth(150)]
        public decimal Variation_n2_n1
        {
            get { return _variation_n2_n1; }
            set { _variation_n2_n1 = value; }
        }

        [AmountCellTemplate]
        public decimal Year_n1
        {
            get { return _year_n1; }
            set { _year_n1 = value; }
        }

        [PercentageCellTemplate, ColumnWidth(150)]
        public decimal Variation_n1_n
        {
            get { return _variation_n1_n; }
            set { _variation_n1_n = value; }
        }

        [AmountCellTemplate]
        public decimal Year_n
        {
            get { return _year_n; }
            set { _year_n = value; }
        }

        /// <summary>
        /// Currency of the amounts, shown through the currency-name template in a narrow column.
        /// </summary>
        [ColumnWidth(60), DisplayNameLocalized(35042), BrowsableFlags(BrowsableFlagTypes.AvoidExcel)]
        [CurrencyNameCellTemplate]
        public int CurrencyId
        {
            get { return _currencyId; }
            set { _currencyId = value; }
        }

        [BrowsableFlags(BrowsableFlagTypes.AvoidExcel)]
        [DisplayNameLocalized(39399)]
        public int ParentId
        {
            get { return _parentId; }
            set { _parentId = value; }
        }
    }

}
