/*
 * A service intervention on a customer's equipment: the problem and solution, its opening, closure
 * and estimated conclusion times, its status and type, and the assigned user. It records the hours
 * and kilometres spent with the item ids they are kept under, and links to its service order by
 * guid, series and number and to an invoice by guid. Details holds the order lines and HoursLog
 * the work periods.
 */
namespace RalnoRa.Entities
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;

    using RalnoRa.Entities.CommonStructures;
    using RalnoRa.Utils;

    public class Intervention : ExtendableObject
    {
        public DateTime ClosureTime { get; set; }
        public bool Concluded { get; set; }
        public Entity Customer { get; set; }
        public bool Deleted { get; set; }
        public string Description { get; set; }
        public ObservableCollection<ServiceOrderDetail> Details { get; set; }
        public int EntityContractId { get; set; }
        public string EntityKeyId { get; set; }
        /// <summary>
        /// Equipment and EquipmentId, like User and UserId and Customer and EntityKeyId, are
        /// separate properties; nothing here keeps them in step.
        /// </summary>
        public Equipment Equipment { get; set; }
        public int EquipmentId { get; set; }
        public DateTime EstimatedConclusion { get; set; }
        public bool External { get; set; }
        public Guid Guid { get; set; }
        /// <summary>
        /// Log entries point to an intervention by InterventionGuid, to be matched against Guid,
        /// not Id.
        /// </summary>
        public ObservableCollection<InterventionHoursLog> HoursLog { get; set; }
        public int Id { get; set; }
        public Guid InvoiceGuid { get; set; }
        public bool IsNew { get; set; }
        public decimal Kms { get; set; }
        public string KmsItemId { get; set; }
        public DateTime OpeningTime { get; set; }
        public string PrivateObs { get; set; }
        public string Problem { get; set; }
        public Guid ServiceOrderGuid { get; set; }
        public int ServiceOrderNumber { get; set; }
        public int ServiceOrderSerie { get; set; }
        public string Solution { get; set; }
        public decimal SpentHours { get; set; }
        public string SpentHoursItemId { get; set; }
        public string Status { get; set; }
        public bool ToScheduler { get; set; }
        public string Type { get; set; }
        public bool Urgent { get; set; }
        public UserBE User { get; set; }
        public int UserId { get; set; }
    }
}
