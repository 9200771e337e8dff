/*
 * A plain data holder with settable properties and no logic. Status, Priority and AssistanceType
 * are free text rather than enums, so no set of allowed values is checked here.
 */
using System;
using System.Collections.Generic;

namespace RalnoRa.Entities
{
    /// <summary>
    /// A service order as the handheld sees it; dates are Unix seconds.
    /// </summary>
    public class MobileServiceOrder
    {
        /// <summary>
        /// Guid is a string, so nothing here checks that it is a well-formed GUID or non-empty.
        /// </summary>
        public string Guid { get; set; }
        public int Number { get; set; }
        public int SerieId { get; set; }
        public string Designation { get; set; }
        public string Status { get; set; }
        public long CreationDate { get; set; }
        public int UserId { get; set; }
        public string EntityKeyId { get; set; }
        public int EquipmentId { get; set; }
        public string EquipmentDescription { get; set; }
        /// <summary>
        /// Like every property here, the flags and ids start at their type defaults (false, 0 or
        /// null) when the object is constructed.
        /// </summary>
        public bool FormatEquipment { get; set; }
        public bool BackupEquipment { get; set; }
        public int UserResponsibleId { get; set; }
        public string Priority { get; set; }
        public long DeliveryForecast { get; set; }
        public string BreakdownDescription { get; set; }
        public string TechnicalReport { get; set; }
        public string AdditionalObs { get; set; }
        public string AssistanceType { get; set; }
        public bool Deleted { get; set; }
    }
}
