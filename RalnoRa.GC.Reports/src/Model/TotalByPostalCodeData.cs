using System;
using RalnoRa.Utils;
using RalnoRa.Entities;
using RalnoRa.Utils.Localization;

namespace RalnoRa.GC.Reports.Model
{
    /// <summary>
    /// This is the row shape for the sales-by-postal-code report. Each property becomes a column
    /// whose header text comes from a translation id.
    /// </summary>
    [ClassTranslation(37275)]
    public class TotalByPostalCodeData
    {
        /// <summary>
        /// Código Postal
        /// </summary>
        [DisplayNameLocalized(37276)]
        public string PostalCode { get; set; }

        /// <summary>
        /// Quantidade.
        /// </summary>
        [DisplayNameLocalized(35147)]
        [QuantityCellTemplate]
        public decimal Qnt { get; set; }

        /// <summary>
        /// Total de Descontos.
        /// </summary>
        [DisplayNameLocalized(35148)]
        [AmountCellTemplate()]
        public decimal TotalDiscounts { get; set; }

        /// <summary>
        /// Total de Outros Descontos.
        /// </summary>
        [DisplayNameLocalized(30400)]
        [AmountCellTemplate()]
        public decimal TotalCredit { get; set; }

        /// <summary>
        /// Total de Juros Financeiro.
        /// </summary>
        [DisplayNameLocalized(40617)]
        [AmountCellTemplate()]
        public decimal TotalDebit { get; set; }

        /// <summary>
        /// Total.
        /// </summary>
        [DisplayNameLocalized(35149)]
        [AmountCellTemplate()]
        public decimal Total { get; set; }

        /// <summary>
        /// Custo.
        /// </summary>
        [DisplayNameLocalized(35261)]
        [AmountCellTemplate()]
        public decimal Cost { get; set; }

        /// <summary>
        /// Lucro.
        /// </summary>
        [DisplayNameLocalized(35262)]
        [AmountCellTemplate()]
        public decimal Profit { get; set; }

        /// <summary>
        /// Margem de Custo.
        /// </summary>
        [DisplayNameLocalized(35263)]
        [PercentageCellTemplate()]
        public decimal CostMargin { get; set; }

        /// <summary>
        /// Margem de Lucro.
        /// </summary>
        [DisplayNameLocalized(35264)]
        [PercentageCellTemplate()]
        public decimal SalesMargin { get; set; }

        /// <summary>
        /// Moeda.
        /// </summary>
        [DisplayNameLocalized(35042)]
        [ColumnWidth(60)]
        [CurrencyNameCellTemplate()]
        public Int32 CurrencyId { get; set; }


        /// <summary>
        /// Terminal.
        /// </summary>
        [DisplayNameLocalized(35048)]
        [ColumnWidth(60)]
        [EntityLinkCellTemplateAttribute(typeof(TerminalBE))]
        public Int32 Terminal { get; set; }
    }
}
