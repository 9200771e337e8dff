/*
 * Defines row types for service order reports. Each ServiceOrderData carries its equipment and
 * interventions as lists of ServiceOrderEquipmentData and ServiceOrderInterventionData. Property
 * attributes configure the grid: DisplayNameLocalized gives the header through a translation id,
 * ColumnWidth sets the width, EntityType and EntityLinkCellTemplate tie a cell to the entity it
 * names, and Browsable(false) hides a property from browsing. The classes hold no logic, so
 * whatever code fills them sets every value.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using RalnoRa.Entities;
using RalnoRa.Utils;
using RalnoRa.Utils.Localization;

namespace RalnoRa.GC.Reports
{
    [RalnoRa.Utils.ClassTranslation(37411)]
    public class ServiceOrderData
    {
        /// <summary>
        /// Hidden from browsing but kept so the record can still be identified.
        /// </summary>
        [Browsable(false)]
        public Guid Guid { get; set; }
        [DisplayNameLocalized(33987)]
        [ColumnWidth(60)]
        public int Serie { get; set; }
        /// <summary>
        /// The link passes "Serie" and "Number" as the fields that name the ServiceOrder to open,
        /// so both values feed the link.
        /// </summary>
        [DisplayNameLocalized(33988)]
        [ColumnWidth(60)]
        [EntityLinkCellTemplate(typeof(ServiceOrder), DocTypeField.No, "Serie", "Number")]
        public int Number { get; set; }
        /// <summary>
        /// Uses the same Serie and Number link as Number, so clicking the designation opens the
        /// same order.
        /// </summary>
        [DisplayNameLocalized(37479)]
        [ColumnWidth(180)]
        [EntityLinkCellTemplate(typeof(ServiceOrder), DocTypeField.No, "Serie", "Number")]
        public string Designation { get; set; }
        [DisplayNameLocalized(37499)]
        [ColumnWidth(80)]
        public string Status { get; set; }
        /// <summary>
        /// The id column links to UserBE through UserId; the readable name is carried separately in
        /// UserName.
        /// </summary>
        [DisplayNameLocalized(37519)]
        [ColumnWidth(70)]
        [EntityType(typeof(UserBE), "UserId")]
        [EntityLinkCellTemplate(typeof(UserBE))]
        public int UserId { get; set; }
        [DisplayNameLocalized(37520)]
        [ColumnWidth(150)]
        public string UserName { get; set; }
        /// <summary>
        /// Stored as a string key. It links to Entity and sorts with the NameByEntityKeyId mode
        /// rather than by the raw key text.
        /// </summary>
        [DisplayNameLocalized(31253)]
        [ColumnWidth(80)]
        [EntityType(typeof(Entity), "EntityKeyId")]
        [EntityLinkCellTemplate(typeof(Entity))]
        [ColumnCustomSort(RalnoRa.Utils.ColumnCustomSort.ColumnCustomSortMode.NameByEntityKeyId)]
        public string EntityKeyId { get; set; }
        [DisplayNameLocalized(37485)]
        [ColumnWidth(150)]
        public string EntityName { get; set; }
        [DisplayNameLocalized(37456)]
        [ColumnWidth(120)]
        public string EquipmentDescription { get; set; }
        [DisplayNameLocalized(37528)]
        [ColumnWidth(100)]
        public DateTime EmissionDate { get; set; }
        /// <summary>
        /// Non-nullable DateTime, so an unset value stays DateTime.MinValue.
        /// </summary>
        [DisplayNameLocalized(37529)]
        [ColumnWidth(110)]
        public DateTime ForseenDate { get; set; }
        [DisplayNameLocalized(37530)]
        [ColumnWidth(50)]
        public bool Closed { get; set; }
        [DisplayNameLocalized(37531)]
        [ColumnWidth(50)]
        public bool Deleted { get; set; }

        /// <summary>
        /// Neither list has an initializer, so each is null until assigned and must be checked
        /// before enumerating.
        /// </summary>
        public List<ServiceOrderEquipmentData> Equipment { get; set; }
        public List<ServiceOrderInterventionData> Interventions { get; set; }
    }

    /// <summary>
    /// One equipment row; Id links to the Equipment entity.
    /// </summary>
    public class ServiceOrderEquipmentData
    {
        [DisplayNameLocalized(37478)]
        [ColumnWidth(50)]
        [EntityLinkCellTemplate(typeof(Equipment))]
        public int Id { get; set; }
        [DisplayNameLocalized(37479)]
        [ColumnWidth(180)]
        public string Description { get; set; }
        /// <summary>
        /// Uses the same Entity link and NameByEntityKeyId sort as the order's EntityKeyId.
        /// </summary>
        [DisplayNameLocalized(31253)]
        [ColumnWidth(80)]
        [EntityType(typeof(Entity), "EntityKeyId")]
        [EntityLinkCellTemplate(typeof(Entity))]
        [ColumnCustomSort(RalnoRa.Utils.ColumnCustomSort.ColumnCustomSortMode.NameByEntityKeyId)]
        public string EntityKeyId { get; set; }
        [DisplayNameLocalized(37485)]
        [ColumnWidth(200)]
        public string EntityName { get; set; }
        [DisplayNameLocalized(37480)]
        [ColumnWidth(120)]
        public string Type { get; set; }
        [DisplayNameLocalized(37481)]
        [ColumnWidth(120)]
        public string Make { get; set; }
        [DisplayNameLocalized(37482)]
        [ColumnWidth(120)]
        public string Model { get; set; }
        [DisplayNameLocalized(37483)]
        [ColumnWidth(120)]
        public string SerialNumber { get; set; }
        [DisplayNameLocalized(37484)]
        [ColumnWidth(140)]
        public string IMEI { get; set; }
    }

    public class ServiceOrderInterventionData
    {
        /// <summary>
        /// Hidden from browsing, but Id's link names "Guid", so this value must be set for that
        /// link.
        /// </summary>
        [Browsable(false)]
        public Guid Guid { get; set; }
        /// <summary>
        /// Links to the Intervention entity, passing the "Guid" field with it.
        /// </summary>
        [DisplayNameLocalized(37029)]
        [ColumnWidth(60)]
        [EntityLinkCellTemplate(typeof(Intervention), "Guid")]
        public int Id { get; set; }
        [DisplayNameLocalized(37479)]
        [ColumnWidth(180)]
        public string Description { get; set; }
        /// <summary>
        /// Links to UserBE through UserId, like the order-level user column.
        /// </summary>
        [DisplayNameLocalized(37526)]
        [ColumnWidth(70)]
        [EntityType(typeof(UserBE), "UserId")]
        [EntityLinkCellTemplate(typeof(UserBE))]
        public int UserId { get; set; }
        [DisplayNameLocalized(37527)]
        [ColumnWidth(250)]
        public string UserName { get; set; }
        [DisplayNameLocalized(31253)]
        [ColumnWidth(80)]
        [EntityType(typeof(Entity), "EntityKeyId")]
        [EntityLinkCellTemplate(typeof(Entity))]
        [ColumnCustomSort(RalnoRa.Utils.ColumnCustomSort.ColumnCustomSortMode.NameByEntityKeyId)]
        public string EntityKeyId { get; set; }
        [DisplayNameLocalized(37485)]
        [ColumnWidth(150)]
        public string EntityName { get; set; }
        [DisplayNameLocalized(37521)]
        [ColumnWidth(150)]
        public string Problem { get; set; }
        [DisplayNameLocalized(37522)]
        [ColumnWidth(150)]
        public string Solution { get; set; }
        [DisplayNameLocalized(37523)]
        [ColumnWidth(80)]
        public DateTime OpeningTime { get; set; }
        /// <summary>
        /// Non-nullable, so an intervention without a closure keeps DateTime.MinValue unless the
        /// filler sets a value.
        /// </summary>
        [DisplayNameLocalized(37524)]
        [ColumnWidth(80)]
        public DateTime ClosureTime { get; set; }
        [DisplayNameLocalized(37525)]
        [ColumnWidth(50)]
        public bool Concluded { get; set; }
    }


}
