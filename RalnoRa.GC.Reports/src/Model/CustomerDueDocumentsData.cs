/*
 * Holds the rows of a customer due-documents report. One CustomerDueDocumentsData carries a
 * customer, three amounts and a list of DueDocumentsData rows, one per document. It also carries
 * the customer range, date range and other report parameters. There is no logic here, only
 * settable properties. Their attributes give each property a numeric display-name key, a column
 * width, an amount cell template, and flags for the forms, menus, filters and reports it appears
 * in.
 */
using System;
using System.Collections.Generic;
using RalnoRa.Entities;
using RalnoRa.Utils;

namespace RalnoRa.GC.Reports.Model
{
    /// <summary>
    /// ClassTranslation takes a numeric key, like the DisplayNameLocalized keys on the properties
    /// below.
    /// </summary>
    [ClassTranslation(31508)]
    public class CustomerDueDocumentsData
    {
        [BrowsableFlags(BrowsableFlagTypes.AllForms | BrowsableFlagTypes.ContextMenuItem | BrowsableFlagTypes.DialogFilterAdvanced | BrowsableFlagTypes.Editor)]
       [DisplayNameLocalized(30007)]
        public Entity Customer { get; set; }

        /// <summary>
        /// Unlike the parameter properties further down, the amount properties carry the Editor and
        /// DialogFilterAdvanced flags rather than Report.
        /// </summary>
        [BrowsableFlags(BrowsableFlagTypes.AllForms | BrowsableFlagTypes.ContextMenuItem | BrowsableFlagTypes.DialogFilterAdvanced | BrowsableFlagTypes.Editor)]
        [DisplayNameLocalized(31607)]
        [ColumnWidth(125)]
        [AmountCellTemplate]
        public decimal LessThen30Amount { get; set; }

        [BrowsableFlags(BrowsableFlagTypes.AllForms | BrowsableFlagTypes.ContextMenuItem | BrowsableFlagTypes.DialogFilterAdvanced | BrowsableFlagTypes.Editor)]
        [DisplayNameLocalized(31608)]
        [ColumnWidth(125)]
        [AmountCellTemplate]
        public decimal MoreThen30Amount { get; set; }

        /// <summary>
        /// Nothing here derives TotalAmount from the other two amounts, so the code that fills the
        /// object decides what it holds.
        /// </summary>
        [BrowsableFlags(BrowsableFlagTypes.AllForms | BrowsableFlagTypes.ContextMenuItem | BrowsableFlagTypes.DialogFilterAdvanced | BrowsableFlagTypes.Editor)]
        [DisplayNameLocalized(31606)]
        [ColumnWidth(125)]
        [AmountCellTemplate]
        public decimal TotalAmount { get; set; }

        /// <summary>
        /// No initializer, so this list is null until assigned, and code reading it must allow for
        /// that.
        /// </summary>
        [DisplayNameLocalized(30090)]
        public List<DueDocumentsData> DueDocuments { get; set; }

        /// <summary>
        /// From here to the end of the class, each property carries the Report flag instead of the
        /// Editor and filter flags.
        /// </summary>
        [BrowsableFlags(BrowsableFlagTypes.AllForms | BrowsableFlagTypes.ContextMenuItem | BrowsableFlagTypes.Report)]
        [DisplayNameLocalized(30612)]
        public string InitialCustomer { get; set; }

        [BrowsableFlags(BrowsableFlagTypes.AllForms | BrowsableFlagTypes.ContextMenuItem | BrowsableFlagTypes.Report)]
        [DisplayNameLocalized(30614)]
        public string FinalCustomer { get; set; }

        [BrowsableFlags(BrowsableFlagTypes.AllForms | BrowsableFlagTypes.ContextMenuItem | BrowsableFlagTypes.Report)]
        [DisplayNameLocalized(34272)]
        public DateTime InitialDate { get; set; }

        [BrowsableFlags(BrowsableFlagTypes.AllForms | BrowsableFlagTypes.ContextMenuItem | BrowsableFlagTypes.Report)]
        [DisplayNameLocalized(36921)]
        public DateTime FinalDate { get; set; }

        /// <summary>
        /// A plain int with no range checked here, so zero or negative values pass through
        /// unchanged.
        /// </summary>
        [BrowsableFlags(BrowsableFlagTypes.AllForms | BrowsableFlagTypes.ContextMenuItem | BrowsableFlagTypes.Report)]
        [DisplayNameLocalized(46024)]
        public int DueDayNumber { get; set; }

        [BrowsableFlags(BrowsableFlagTypes.AllForms | BrowsableFlagTypes.ContextMenuItem | BrowsableFlagTypes.Report)]
        [DisplayNameLocalized(32042)]
        public string EntityType { get; set; }

        [BrowsableFlags(BrowsableFlagTypes.AllForms | BrowsableFlagTypes.ContextMenuItem | BrowsableFlagTypes.Report)]
        [DisplayNameLocalized(40138)]
        public MBReference MBReference { get; set; }
    }
    /// <summary>
    /// Each instance is one entry in a parent's DueDocuments list.
    /// </summary>
    public class DueDocumentsData
    {
        [DisplayNameLocalized(35211)]
        [ColumnWidth(100)]
        public DateTime DocumentDate { get; set; }

        [DisplayNameLocalized(35217)]
        [ColumnWidth(100)]
        public DateTime DocumentDueDate { get; set; }

        /// <summary>
        /// The link template names TypeKeyId and DocumentGuid as strings, so renaming either
        /// property is not caught by the compiler.
        /// </summary>
        [DisplayNameLocalized(35003)]
        [ColumnWidth(125)]
        [EntityLinkCellTemplateAttribute("TypeKeyId", DocTypeField.DescriptionInternalCode, "DocumentGuid")]
        public string DocumentIdentifier { get; set; }

        [DisplayNameLocalized(35161)]
        [ColumnWidth(125)]
        [AmountCellTemplate]
        public decimal DocumentTotalAmount { get; set; }

        [DisplayNameLocalized(35162)]
        [ColumnWidth(80)]     
        [AmountCellTemplate]
        public decimal DocumentDueValue { get; set; }

        [DisplayNameLocalized(35160)]
        [ColumnWidth(75)]       
        public int Delay { get; set; }

        [DisplayNameLocalized(32071)]
        [ColumnWidth(75)]
        [BrowsableFlags(BrowsableFlagTypes.AllForms | BrowsableFlagTypes.ContextMenuItem | BrowsableFlagTypes.Report)]
        public string ExtraDocReference { get; set; }        

        /// <summary>
        /// Hidden from browsing, but still needed because the link template on DocumentIdentifier
        /// reads it by name.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public Guid DocumentGuid { get; set; }

        [System.ComponentModel.Browsable(false)]
        public string TypeKeyId { get; set; }
    }
}
