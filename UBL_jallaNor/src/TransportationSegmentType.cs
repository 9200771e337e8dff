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
    [XmlType("TransportationSegmentType", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
    [XmlRoot("TransportationSegment", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
    public class TransportationSegmentType
    {
        [Required]
        [XmlElement("SequenceNumeric", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public NumericType SequenceNumeric { get; set; }

        [XmlElement("TransportExecutionPlanReferenceID", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public IdentifierType TransportExecutionPlanReferenceID { get; set; }

        [Required]
        [XmlElement("TransportationService")]
        public TransportationServiceType TransportationService { get; set; }

        [Required]
        [XmlElement("TransportServiceProviderParty")]
        public PartyType TransportServiceProviderParty { get; set; }

        [XmlElement("ReferencedConsignment")]
        public ConsignmentType ReferencedConsignment { get; set; }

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

        public TransportationSegmentType()
        {
            _shipmentStage = new List<ShipmentStageType>();
        }
    }
}
