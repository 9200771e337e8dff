/*
 * Holds one row of a monthly comparison: a month label, amounts for five years from Year_n4 to
 * Year_n, the variation between each pair of consecutive years, and a currency id. It computes
 * nothing; callers set every value, and the attributes only control how the grid formats and sizes
 * each column.
 */
using System;
using RalnoRa.Entities;
using RalnoRa.Framework;
using RalnoRa.GC.Reports.Data;
using RalnoRa.GC.Reports.Model;
using RalnoRa.Utils;
using RalnoRa.Utils.Localization;

namespace RalnoRa.GC.Reports.Reports
{
    #region Classe

    [ClassTranslation ( 39389 )]  // Resumos Vendas Por Total Mensal por entidade
    public class TotalMonthlyByEntityReportData
    {
        #region Campos

        /// <summary>
        /// Each field backs exactly one property, and the accessors read and write it with no
        /// checks or conversion.
        /// </summary>
        private string _month;
        private decimal _year_n;
        private decimal _year_n1;
        private decimal _year_n2;
        private decimal _year_n3;
        private decimal _year_n4;
        private decimal _variation_n4_n3;
        private decimal _variation_n3_n2;
        private decimal _variation_n2_n1;
        private decimal _variation_n1_n;
        private int _currencyId;

        #endregion

        #region Propriedades

        [DisplayNameLocalized ( 39393 )] // Mês 
        public string Month
        {
            get { return _month; }
            set { _month = value; }
        }

        [AmountCellTemplate]
        public decimal Year_n4
        {
            get { return _year_n4; }
            set { _year_n4 = value; }
        }

        /// <summary>
        /// Shown as a percentage in a 150-wide column. Nothing in this class derives it from
        /// Year_n4 and Year_n3, so it stays 0 unless the caller sets it.
        /// </summary>
        [PercentageCellTemplate]
        [ColumnWidth ( 150 )]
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

        [PercentageCellTemplate]
        [ColumnWidth ( 150 )]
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

        [PercentageCellTemplate]
        [ColumnWidth ( 150 )]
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

        [PercentageCellTemplate]
        [ColumnWidth ( 150 )]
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
        /// Stored as an int id but displayed as a currency name by its cell template, in a 60-wide
        /// column, with BrowsableFlags set to Print.
        /// </summary>
        [DisplayNameLocalized ( 35042 )]
        [CurrencyNameCellTemplate]
        [ColumnWidth ( 60 )]
        // Moeda
        [BrowsableFlags ( BrowsableFlagTypes.Print )]
        public int CurrencyId
        {
            get { return _currencyId; }
            set { _currencyId = value; }
        }

        #endregion
    }
    #endregion
}
