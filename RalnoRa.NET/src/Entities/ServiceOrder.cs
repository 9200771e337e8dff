/*
 * Holds one service order as plain settable properties: its entity and equipment, its lines,
 * interventions, RMA entries and accessories, its current state with a state-history record, its
 * dates and its users. Nothing runs when a property is set, so the values are kept only as
 * consistent as the code that fills them.
 */
namespace RalnoRa.Entities
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;

    using RalnoRa.Entities.CommonStructures;
    using RalnoRa.Utils;

    public class ServiceOrder : ExtendableObject
    {
        /// <summary>
        /// None of the collections is created here, so Accessories, Details, Interventions, RmaList
        /// and References stay null until they are assigned. ObservableCollection raises change
        /// events when items are added or removed.
        /// </summary>
        public ObservableCollection<Accessory> Accessories { get; set; }
        public string AdditionalObs { get; set; }
        public AssistanceType AssistanceType { get; set; }
        public bool BackupEquipment { get; set; }
        public string BreakdownDescription { get; set; }
        public BreakdownResponsible BreakdownResponsible { get; set; }
        public bool Closed { get; set; }
        public DateTime CreationDate { get; set; }
        public bool Deleted { get; set; }
        public DateTime DeletedDate { get; set; }
        public DateTime DeliveryForecast { get; set; }
        public string Designation { get; set; }
        public ObservableCollection<ServiceOrderDetail> Details { get; set; }
        /// <summary>
        /// Entity and EntityKeyId are separate properties, and setting one does not update the
        /// other.
        /// </summary>
        public Entity Entity { get; set; }
        public int EntityContractId { get; set; }
        public string EntityKeyId { get; set; }
        public Equipment Equipment { get; set; }
        public bool FormatEquipment { get; set; }
        public Guid Guid { get; set; }
        public ObservableCollection<Intervention> Interventions { get; set; }
        public int Number { get; set; }
        public string OriginalStatus { get; set; }
        public ServiceOrderPriority Priority { get; set; }
        public List<DocumentReferenceBE> References { get; set; }
        public ObservableCollection<RMA> RmaList { get; set; }
        public int SerieId { get; set; }
        public ServiceOrderStateHistory StateHistory { get; set; }
        /// <summary>
        /// Status holds the whole state object, so its ClosePendingQuotes flag travels with the
        /// order. StateHistory holds one history record whose states are plain strings.
        /// </summary>
        public ServiceOrderState Status { get; set; }
        public string TechnicalReport { get; set; }
        public UserBE User { get; set; }
        public UserBE UserResponsible { get; set; }
    }
}
