using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Diagnostics;
using System.Xml.Serialization;
using System.Collections.Generic;

namespace UBL_jallaNor
{
    [GeneratedCode("XmlSchemaClassGenerator", "1.0.0.0")]
    [Serializable]
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    [XmlType("TransportationServiceType", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
    [XmlRoot("AdditionalTransportationService", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
    [XmlInclude(typeof(FinalDeliveryTransportationService))]
    [XmlInclude(typeof(MainTransportationService))]
    [XmlInclude(typeof(OriginalDespatchTransportationService))]
    [XmlInclude(typeof(TransportationService))]
    public class TransportationServiceType
    {
        [Required]
        [XmlElement("TransportServiceCode", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public CodeType TransportServiceCode { get; set; }

        [XmlElement("TariffClassCode", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public CodeType TariffClassCode { get; set; }

        [XmlElement("Priority", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public TextType Priority { get; set; }

        [XmlElement("FreightRateClassCode", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public CodeType FreightRateClassCode { get; set; }

        [XmlElement("TransportationServiceDescription", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public List<TextType> TransportationServiceDescription
        {
            get
            {
                return _transportationServiceDescription;
            }
            private set
            {
                _transportationServiceDescription = value;
            }
        }

        [XmlIgnore]
        public bool TransportationServiceDescriptionSpecified
        {
            get
            {
                return (TransportationServiceDescription.Count != 0);
            }
        }
        [XmlIgnore]
        private List<TextType> _transportationServiceDescription;

        public TransportationServiceType()
        {
            _transportationServiceDescription = new List<TextType>();
            _transportEquipment = new List<TransportEquipmentType>();
            _supportedTransportEquipment = new List<TransportEquipmentType>();
            _unsupportedTransportEquipment = new List<TransportEquipmentType>();
            _commodityClassification = new List<CommodityClassificationType>();
            _supportedCommodityClassification = new List<CommodityClassificationType>();
            _unsupportedCommodityClassification = new List<CommodityClassificationType>();
            _shipmentStage = new List<ShipmentStageType>();
            _transportEvent = new List<TransportEventType>();
            _environmentalEmission = new List<EnvironmentalEmissionType>();
            _scheduledServiceFrequency = new List<ServiceFrequencyType>();
        }

        [XmlElement("TransportationServiceDetailsURI", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public IdentifierType TransportationServiceDetailsURI { get; set; }

        [XmlElement("NominationDate", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public DateType NominationDate { get; set; }

        [XmlElement("NominationTime", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public TimeType NominationTime { get; set; }

        [XmlElement("Name", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public TextType Name { get; set; }

        [XmlElement("SequenceNumeric", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public NumericType SequenceNumeric { get; set; }

        [XmlElement("TransportEquipment")]
        public List<TransportEquipmentType> TransportEquipment
        {
            get
            {
                return _transportEquipment;
            }
            private set
            {
                _transportEquipment = value;
            }
        }

        [XmlIgnore]
        public bool TransportEquipmentSpecified
        {
            get
            {
                return (this.TransportEquipment.Count != 0);
            }
        }
        [XmlIgnore]
        private List<TransportEquipmentType> _transportEquipment;

        [XmlElement("SupportedTransportEquipment")]
        public List<TransportEquipmentType> SupportedTransportEquipment
        {
            get
            {
                return _supportedTransportEquipment;
            }
            private set
            {
                _supportedTransportEquipment = value;
            }
        }

        [XmlIgnore]
        public bool SupportedTransportEquipmentSpecified
        {
            get
            {
                return (this.SupportedTransportEquipment.Count != 0);
            }
        }
        [XmlIgnore]
        private List<TransportEquipmentType> _supportedTransportEquipment;

        [XmlElement("UnsupportedTransportEquipment")]
        public List<TransportEquipmentType> UnsupportedTransportEquipment
        {
            get
            {
                return _unsupportedTransportEquipment;
            }
            private set
            {
                _unsupportedTransportEquipment = value;
            }
        }

        [XmlIgnore]
        public bool UnsupportedTransportEquipmentSpecified
        {
            get
            {
                return (this.UnsupportedTransportEquipment.Count != 0);
            }
        }
        [XmlIgnore]
        private List<TransportEquipmentType> _unsupportedTransportEquipment;

        [XmlElement("CommodityClassification")]
        public List<CommodityClassificationType> CommodityClassification
        {
            get
            {
                return _commodityClassification;
            }
            private set
            {
                _commodityClassification = value;
            }
        }

        [XmlIgnore]
        public bool CommodityClassificationSpecified
        {
            get
            {
                return (this.CommodityClassification.Count != 0);
            }
        }
        [XmlIgnore]
        private List<CommodityClassificationType> _commodityClassification;

        [XmlElement("SupportedCommodityClassification")]
        public List<CommodityClassificationType> SupportedCommodityClassification
        {
            get
            {
                return _supportedCommodityClassification;
            }
            private set
            {
                _supportedCommodityClassification = value;
            }
        }

        [XmlIgnore]
        public bool SupportedCommodityClassificationSpecified
        {
            get
            {
                return (this.SupportedCommodityClassification.Count != 0);
            }
        }
        [XmlIgnore]
        private List<CommodityClassificationType> _supportedCommodityClassification;

        [XmlElement("UnsupportedCommodityClassification")]
        public List<CommodityClassificationType> UnsupportedCommodityClassification
        {
            get
            {
                return _unsupportedCommodityClassification;
            }
            private set
            {
                _unsupportedCommodityClassification = value;
            }
        }

        [XmlIgnore]
        public bool UnsupportedCommodityClassificationSpecified
        {
            get
            {
                return (this.UnsupportedCommodityClassification.Count != 0);
            }
        }
        [XmlIgnore]
        private List<CommodityClassificationType> _unsupportedCommodityClassification;

        [XmlElement("TotalCapacityDimension")]
        public DimensionType TotalCapacityDimension { get; set; }

        [XmlElement("ShipmentStage")]
        public List<ShipmentStageType> ShipmentStage
        {
            get
            {
                return _shipmentStage;
            }
            private set
            {
                _shipmentStage = value;
            }
        }

        [XmlIgnore]
        public bool ShipmentStageSpecified
        {
            get
            {
                return (this.ShipmentStage.Count != 0);
            }
        }
        [XmlIgnore]
        private List<ShipmentStageType> _shipmentStage;

        [XmlElement("TransportEvent")]
        public List<TransportEventType> TransportEvent
        {
            get
            {
                return _transportEvent;
            }
            private set
            {
                _transportEvent = value;
            }
        }

        [XmlIgnore]
        public bool TransportEventSpecified
        {
            get
            {
                return (this.TransportEvent.Count != 0);
            }
        }
        [XmlIgnore]
        private List<TransportEventType> _transportEvent;

        [XmlElement("ResponsibleTransportServiceProviderParty")]
        public PartyType ResponsibleTransportServiceProviderParty { get; set; }

        [XmlElement("EnvironmentalEmission")]
        public List<EnvironmentalEmissionType> EnvironmentalEmission
        {
            get
            {
                return _environmentalEmission;
            }
            private set
            {
                _environmentalEmission = value;
            }
        }

        [XmlIgnore]
        public bool EnvironmentalEmissionSpecified
        {
            get
            {
                return (EnvironmentalEmission.Count != 0);
            }
        }
        [XmlIgnore]
        private List<EnvironmentalEmissionType> _environmentalEmission;

        [XmlElement("EstimatedDurationPeriod")]
        public PeriodType EstimatedDurationPeriod { get; set; }

        [XmlElement("ScheduledServiceFrequency")]
        public List<ServiceFrequencyType> ScheduledServiceFrequency
        {
            get
            {
                return _scheduledServiceFrequency;
            }
            private set
            {
                _scheduledServiceFrequency = value;
            }
        }

        [XmlIgnore]
        public bool ScheduledServiceFrequencySpecified
        {
            get
            {
                return (ScheduledServiceFrequency.Count != 0);
            }
        }
        [XmlIgnore]
        private List<ServiceFrequencyType> _scheduledServiceFrequency;
    }
}
