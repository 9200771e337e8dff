/*
 * Defines the row shape of an electronic invoice report. Each row shows a document identifier, a
 * creation date and a download count, and holds hidden document keys plus a list of download
 * records.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using RalnoRa.Entities;
using RalnoRa.Utils;
using RalnoRa.Utils.Localization;

namespace RalnoRa.GC.Reports.Model
{
    [ClassTranslation(40150)]
    public class ElectronicInvoiceData
    {
        [DisplayNameLocalized(35268)]
        [EntityLinkCellTemplate("DocumentTypeId", DocTypeField.Id, "DocumentSerieId", "DocumentNumber")]
        public string DocumentIdentifier { get; set; }

        [DisplayNameLocalized(10151)]
        public DateTime CreationDate { get; set; }

        [Browsable(false)]
        public Guid DocumentGuid { get; set; }

        [Browsable(false)]
        public int DocumentTypeId { get; set; }

        [Browsable(false)]
        public int DocumentSerieId { get; set; }

        [Browsable(false)]
        public int DocumentNumber { get; set; }

        [Browsable(false)]
        public List<ElectronicInvoiceDataInfo> Downloads { get; set; }

        /// <summary>
        /// Null when Downloads was never set; otherwise the number of download records.
        /// </summary>
        [DisplayNameLocalized(43136)]
        public int? NDownloads => Downloads?.Count;
    }

    /// <summary>
    /// One download record, holding only the time it was created.
    /// </summary>
    public class ElectronicInvoiceDataInfo
    {
        [DisplayNameLocalized(43137)]
        public DateTime CreationDate { get; set; }
    }
}
