/*
 * Records a CRM task history entry for a customer, carrying task, priority, state and the user in
 * charge each as an id beside its display text, and the user who recorded it.
 */
namespace RalnoRa.Entities
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using RalnoRa.Entities.CommonStructures;
    using RalnoRa.Utils;

    public class CRM_HistoryBE : ExtendableObject
    {
        public string CustomerKeyId { get; set; }
        public string CustomerName { get; set; }
        /// <summary>
        /// Date and Time are separate DateTime fields, as are EndDate and EndTime; nothing in the
        /// class combines them.
        /// </summary>
        public DateTime Date { get; set; }
        public DateTime EndDate { get; set; }
        public DateTime EndTime { get; set; }
        public int Id { get; set; }
        public int InChargeUserId { get; set; }
        public string InChargeUserName { get; set; }
        public string Obs { get; set; }
        public string PriorityDescription { get; set; }
        public int PriorityId { get; set; }
        public string StateDescription { get; set; }
        public int StateId { get; set; }
        public string TaskDescription { get; set; }
        public int Task_Id { get; set; }
        public DateTime Time { get; set; }
        public int User { get; set; }
        public string UserName { get; set; }
    }
}
