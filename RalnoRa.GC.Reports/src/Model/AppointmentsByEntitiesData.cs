/*
 * Holds one row of a report of appointments per entity: entity identity and contact columns, start
 * and end dates, subject, location, label, status and hidden recurrence fields. Properties are
 * plain get/set values. Their attributes carry captions, widths, sort mode, cell templates and
 * visibility for whatever reads the type. Clone returns a separate row object with the same
 * values.
 */
using System;
using System.ComponentModel;
using RalnoRa.Entities;
using RalnoRa.Utils;

namespace RalnoRa.GC.Reports.Model {
    [ClassTranslation(37347)]
    public class AppointmentsByEntitiesData {
        /// <summary>
        /// Every sensitive-data attribute in this class passes "EntityKeyId" as its last argument,
        /// naming this class's own key property, so renaming EntityKeyId touches all of them.
        /// </summary>
        [DisplayNameLocalized(37387)]
        [ColumnCustomSort(ColumnCustomSort.ColumnCustomSortMode.NaturalSort)]
        [SensitiveDataCellTemplate(typeof(Entity), "KeyId", "EntityKeyId")]
        public string EntityKeyId { get; set; }
        [DisplayNameLocalized(37388)]
        [ColumnWidth(400)]
        [SensitiveDataCellTemplate(typeof(Entity), "Name", "EntityKeyId")]
        public string EntityName { get; set; }
        /// <summary>
        /// Browsable(false) keeps Type out of the standard component-model property listing, while
        /// BrowsableFlags marks it for the Calendar flag on its own.
        /// </summary>
        [Browsable(false)]
        [BrowsableFlags(BrowsableFlagTypes.Calendar)]
        public Type Type { get; set; }
        [DisplayNameLocalized(37386)]
        public string DescriptionType { get; set; }
        /// <summary>
        /// Start date and start time are separate DateTime properties with different
        /// DateCellTemplate flags, so they can show as a date column and a time column; EndDate and
        /// EndTime pair the same way.
        /// </summary>
        [DisplayNameLocalized(31632)]
        [DateCellTemplate(isHour: false, isDateTime: false)]
        public DateTime StartDate { get; set; }
        [DisplayNameLocalized(37348)]
        [DateCellTemplate(isHour: true, isDateTime: true)]
        public DateTime StartTime { get; set; }
        [DisplayNameLocalized(31633)]
        [DateCellTemplate(isHour: false, isDateTime: false)]
        public DateTime EndDate { get; set; }
        [DisplayNameLocalized(37349)]
        [DateCellTemplate(isHour: true, isDateTime: true)]
        public DateTime EndTime { get; set; }
        [DisplayNameLocalized(37350)]
        [ColumnWidth(400)]
        public string Subject { get; set; }
        [DisplayNameLocalized(37351)]
        public string Location { get; set; }
        /// <summary>
        ///  Appointment label id
        /// </summary>
        [BrowsableFlags(BrowsableFlagTypes.Calendar)]
        public long LabelId { get; set; }
        /// <summary>
        /// Only the description has a caption; the LabelId above carries just the Calendar flag,
        /// and StatusId and StatusDescr below follow the same split.
        /// </summary>
        [DisplayNameLocalized(37352)]
        public string LabelDescr { get; set; }
        /// <summary>
        /// Appointment status id
        /// </summary>
        [BrowsableFlags(BrowsableFlagTypes.Calendar)]
        public int StatusId { get; set; }
        [DisplayNameLocalized(37353)]
        public string StatusDescr { get; set; }
        [BrowsableFlags(BrowsableFlagTypes.SDG)]
        [DisplayNameLocalized(31272)]
        [PhoneNumber]
        [SensitiveDataCellTemplate(typeof(Entity), "MobilePhone1", "EntityKeyId")]
        public string MobilePhone1 { get; set; }
        [BrowsableFlags(BrowsableFlagTypes.SDG)]
        [DisplayNameLocalized(31273)]
        [PhoneNumber]
        [SensitiveDataCellTemplate(typeof(Entity), "MobilePhone2", "EntityKeyId")]
        public string MobilePhone2 { get; set; }
        [BrowsableFlags(BrowsableFlagTypes.SDG)]
        [MailToCellTemplate]
        [DisplayNameLocalized(31276)]
        [ColumnWidth(200)]
        [EmailAddress]
        [SensitiveDataCellTemplate(typeof(Entity), "Email1", "EntityKeyId")]
        public string Email1 { get; set; }
        [BrowsableFlags(BrowsableFlagTypes.SDG)]
        [MailToCellTemplate]
        [DisplayNameLocalized(31277)]
        [ColumnWidth(200)]
        [EmailAddress]
        [SensitiveDataCellTemplate(typeof(Entity), "Email2", "EntityKeyId")]
        public string Email2 { get; set; }
        [BrowsableFlags(BrowsableFlagTypes.SDG)]
        [MailToCellTemplate]
        [DisplayNameLocalized(31257)]
        [ColumnWidth(200)]
        [EmailAddress]
        [SensitiveDataCellTemplate(typeof(Entity), "ContactEmail", "EntityKeyId")]
        public string ContactEmail { get; set; }
        /// <summary>
        /// These three are hidden from the property listing and keep the raw event kind and
        /// recurrence data next to the displayed columns.
        /// </summary>
        [Browsable(false)]
        public int EventType { get; set; }
        [Browsable(false)]
        public string RecurrenceInfo { get; set; }
        [Browsable(false)]
        public Guid RecurrenceId { get; set; }

        /// <summary>
        /// MemberwiseClone is shallow: value fields are duplicated, and strings and the Type
        /// reference are shared with the source row.
        /// </summary>
        public AppointmentsByEntitiesData Clone() => (AppointmentsByEntitiesData)MemberwiseClone();
    }
}
