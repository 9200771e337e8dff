/*
 * Plain property bag describing one intervention row; all behaviour is declared through
 * attributes, with ExportOnly flags on the visible fields and Browsable(false) on the keys used
 * only to build links.
 */
using System;
using System.ComponentModel;
using RalnoRa.Data;
using RalnoRa.Entities;
using RalnoRa.GC.Reports.Model;
using RalnoRa.Utils;
using RalnoRa.Utils.Localization;
using RalnoRa.Framework;
using RalnoRa.GC.Reports.Data;

namespace RalnoRa.GC.Reports
{
    [ClassTranslation(38033)]
    public class InterventionWidgetData
    {
        [Browsable(false)]
        public Guid Guid { get; set; }

        /// <summary>
        /// The "Guid" argument names the Guid property above, so renaming either side breaks the
        /// link between them.
        /// </summary>
        [BrowsableFlags(BrowsableFlagTypes.ExportOnly)]
        [EntityLinkCellTemplate(typeof(Intervention), "Guid")]
        public int Id { get; set; }

        /// <summary>
        /// The link is built from ServiceOrderSerie and ServiceOrderNumber, named here as strings,
        /// so those hidden properties must keep their names.
        /// </summary>
        [BrowsableFlags(BrowsableFlagTypes.ExportOnly)]
        [DisplayNameLocalized(37498)]
        [EntityLinkCellTemplate(typeof(ServiceOrder), DocTypeField.String, "ServiceOrderSerie", "ServiceOrderNumber")]
        public string ServiceOrder { get; set; }

        [BrowsableFlags(BrowsableFlagTypes.ExportOnly)]
        [DisplayNameLocalized(37567)]
        public string Type { get; set; }

        [BrowsableFlags(BrowsableFlagTypes.ExportOnly)]
        [DisplayNameLocalized(37499)]
        public string State { get; set; }

        [BrowsableFlags(BrowsableFlagTypes.ExportOnly)]
        [DisplayNameLocalized(37500)]
        public string Description { get; set; }

        /// <summary>
        /// UserId is tied to UserBE twice: as an entity type keyed by the "UserId" name and as a
        /// link cell.
        /// </summary>
        [BrowsableFlags(BrowsableFlagTypes.ExportOnly)]
        [DisplayNameLocalized(37501)]
        [EntityType(typeof(UserBE), "UserId", true)]
        [EntityLinkCellTemplate(typeof(UserBE))]
        public int UserId { get; set; }

        [BrowsableFlags(BrowsableFlagTypes.ExportOnly)]
        [DisplayNameLocalized(37506)]
        public DateTime ClosureTime { get; set; }

        [BrowsableFlags(BrowsableFlagTypes.ExportOnly)]
        [DisplayNameLocalized(37509)]
        public string Problem { get; set; }

        [BrowsableFlags(BrowsableFlagTypes.ExportOnly)]
        [DisplayNameLocalized(37510)]
        public string Solution { get; set; }

        [BrowsableFlags(BrowsableFlagTypes.ExportOnly)]
        [DisplayNameLocalized(37507)]
        public decimal SpentHours { get; set; }

        [BrowsableFlags(BrowsableFlagTypes.ExportOnly)]
        [DisplayNameLocalized(37508)]
        public decimal Kms { get; set; }

        [BrowsableFlags(BrowsableFlagTypes.ExportOnly)]
        [DisplayNameLocalized(37512)]
        public bool Concluded { get; set; }

        /// <summary>
        /// Hidden from browsing and kept only as inputs for the ServiceOrder link.
        /// </summary>
        [Browsable(false)]
        public int ServiceOrderSerie { get; set; }

        [Browsable(false)]
        public int ServiceOrderNumber { get; set; }
    }
}
