/*
 * Defines the row shapes for a bank-related grid. MasterData holds one row's linked key, its user,
 * twelve monthly amounts, other payments and a list of BankData lines. Each BankData line carries
 * a bank, a description and an amount. Attributes on each property set how it is shown: whether it
 * is bound in the advanced grid, its localized caption, its cell template and its width. Only
 * Total is computed, from the nested lines; every other value is a plain stored property.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using RalnoRa.Framework;
using RalnoRa.GC.Reports.Data;
using RalnoRa.Utils;
using RalnoRa.Utils.Localization;
using RalnoRa.Entities;

namespace RalnoRa.GC.Reports.Model
{
    /// <summary>
    /// One grid row. Its Total depends on Document, so Document has to be set before Total is read.
    /// </summary>
    public class MasterData
    {
        /// <summary>
        /// EntityKeyId is rendered as a link to the ReceiptHeaderBE with this id.
        /// </summary>
        [BrowsableFlags(BrowsableFlagTypes.AdvancedGridView | BrowsableFlagTypes.AdvancedGridBoundColumn)]
        [DisplayNameLocalized(44635)]//"Id Vto."
        [EntityLinkCellTemplate(typeof(ReceiptHeaderBE))]
        public String EntityKeyId { get; set; }

        /// <summary>
        /// Browsable(false) keeps ConcatKeys out of ordinary property views, while the flags still
        /// bind it in the advanced grid.
        /// </summary>
        [BrowsableFlags(BrowsableFlagTypes.AdvancedGridView | BrowsableFlagTypes.AdvancedGridBoundColumn)]
        [Browsable(false)]
        [DisplayNameLocalized(44636)]
        public Int32 ConcatKeys { get; set; }


        /// <summary>
        /// EntityDescription uses the same localized caption id as ConcatKeys. Only
        /// EntityDescription is visible outside the advanced grid, because ConcatKeys is also
        /// marked Browsable(false).
        /// </summary>
        [BrowsableFlags(BrowsableFlagTypes.AdvancedGridView | BrowsableFlagTypes.AdvancedGridBoundColumn)]
        [DisplayNameLocalized(44636)]//"Vencimiento"
        public String EntityDescription { get; set; }

        /// <summary>
        /// The numeric user id is hidden, and UserName is the column shown for it.
        /// </summary>
        [BrowsableFlags(BrowsableFlagTypes.Hidden)]
        [DisplayNameLocalized(32044)]//"Usuario"
        public int User { get; set; }

        /// <summary>
        /// UserName is the visible counterpart of User. Nothing here derives one from the other, so
        /// whoever fills the row must set both.
        /// </summary>
        [BrowsableFlags(BrowsableFlagTypes.AdvancedGridView | BrowsableFlagTypes.AdvancedGridBoundColumn)]
        [DisplayNameLocalized(32044)]//"Usuario"
        public string UserName { get; set; }
        
        /// <summary>
        /// January is the first of twelve month amounts, and each one is a separate stored value.
        /// None of the twelve feeds Total.
        /// </summary>
        [BrowsableFlags(BrowsableFlagTypes.AdvancedGridView | BrowsableFlagTypes.AdvancedGridBoundColumn)]
        [DisplayNameLocalized(10356)] //"Enero"
        [AmountCellTemplate()]
        public decimal January { set; get; }

        [BrowsableFlags(BrowsableFlagTypes.AdvancedGridView | BrowsableFlagTypes.AdvancedGridBoundColumn)]
        [DisplayNameLocalized(10357)]//"Febrero"
        [AmountCellTemplate()]
        public decimal February { set; get; }

        [BrowsableFlags(BrowsableFlagTypes.AdvancedGridView | BrowsableFlagTypes.AdvancedGridBoundColumn)]
        [DisplayNameLocalized(10358)] //"Marzo"
        [AmountCellTemplate()]
        public decimal March { set; get; }

        [BrowsableFlags(BrowsableFlagTypes.AdvancedGridView | BrowsableFlagTypes.AdvancedGridBoundColumn)]
        [DisplayNameLocalized(10359)] //"Abril"
        [AmountCellTemplate()]
        public decimal April { set; get; }

        [BrowsableFlags(BrowsableFlagTypes.AdvancedGridView | BrowsableFlagTypes.AdvancedGridBoundColumn)]
        [DisplayNameLocalized(10360)] //"Mayo"
        [AmountCellTemplate()]
        public decimal May { set; get; }

        [BrowsableFlags(BrowsableFlagTypes.AdvancedGridView | BrowsableFlagTypes.AdvancedGridBoundColumn)]
        [DisplayNameLocalized(10361)] //"Junio"
        [AmountCellTemplate()]
        public decimal June { set; get; }
        
        [BrowsableFlags(BrowsableFlagTypes.AdvancedGridView | BrowsableFlagTypes.AdvancedGridBoundColumn)]
        [DisplayNameLocalized(10362)] //"Julio"
        [AmountCellTemplate()]
        public decimal July { set; get; }
        
        [BrowsableFlags(BrowsableFlagTypes.AdvancedGridView | BrowsableFlagTypes.AdvancedGridBoundColumn)]
        [DisplayNameLocalized(10363)] //"Agosto"
        [AmountCellTemplate()]
        public decimal August { set; get; }
        
        [BrowsableFlags(BrowsableFlagTypes.AdvancedGridView | BrowsableFlagTypes.AdvancedGridBoundColumn)]
        [DisplayNameLocalized(10364)] //"Septiembre"
        [AmountCellTemplate()]
        public decimal September { set; get; }
        
        [BrowsableFlags(BrowsableFlagTypes.AdvancedGridView | BrowsableFlagTypes.AdvancedGridBoundColumn)]
        [DisplayNameLocalized(10365)] //"Octubre"
        [AmountCellTemplate()]
        public decimal October { set; get; }
        
        [BrowsableFlags(BrowsableFlagTypes.AdvancedGridView | BrowsableFlagTypes.AdvancedGridBoundColumn)]
        [DisplayNameLocalized(10366)] //"Noviembre"
        [AmountCellTemplate()]
        public decimal November { set; get; }
        
        [BrowsableFlags(BrowsableFlagTypes.AdvancedGridView | BrowsableFlagTypes.AdvancedGridBoundColumn)]
        [DisplayNameLocalized(10367)] //"Diciembre"
        [AmountCellTemplate()]
        public decimal December { set; get; }

        /// <summary>
        /// Total is recalculated on every read by summing TotalBank over Document. For example,
        /// lines of 100.00 and 250.50 give 350.50, and an empty list gives 0. It is read-only, and
        /// it ignores the month fields and OtherPayments.
        /// </summary>
        [BrowsableFlags(BrowsableFlagTypes.AdvancedGridView | BrowsableFlagTypes.AdvancedGridBoundColumn)]
        [DisplayNameLocalized(10752)] //"Total"
        [AmountCellTemplate()]
        public decimal Total { get { return Document.Sum(x => x.TotalBank); } }

        /// <summary>
        /// OtherPayments is stored on its own and is not part of Total.
        /// </summary>
        [BrowsableFlags(BrowsableFlagTypes.AdvancedGridView | BrowsableFlagTypes.AdvancedGridBoundColumn)]
        [DisplayNameLocalized(45837)] //"Otros pagos"
        [AmountCellTemplate()]
        public decimal OtherPayments { set; get; }

        /// <summary>
        /// Each BankData entry contributes its TotalBank to Total.
        /// </summary>
        [DisplayNameLocalized(30090)] //"Documentos"
        public List<BankData> Document { set; get; }
    }

    /// <summary>
    /// One document line under a MasterData row. Its TotalBank is what MasterData.Total adds up.
    /// </summary>
    public class BankData
    {
        [DisplayNameLocalized(33994)] //"Banco"
        public string Bank { set; get; }

        /// <summary>
        /// Description and TotalBank set fixed widths (650 and 125). Bank sets no width.
        /// </summary>
        [DisplayNameLocalized(33903)] // "Descripción"
        [ColumnWidth(650)]
        public String Description { set; get; }

        /// <summary>
        /// TotalBank is the only value taken from a line when the parent's Total is computed.
        /// </summary>
        [DisplayNameLocalized(10752)] //"Total"
        [ColumnWidth(125)]
        [AmountCellTemplate()]
        public decimal TotalBank { set; get; }
    }
}
