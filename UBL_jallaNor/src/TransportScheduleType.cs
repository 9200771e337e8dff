using System.ComponentModel.DataAnnotations;

#pragma warning disable 1591

namespace UBL_jallaNor {
    
    
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("XmlSchemaClassGenerator", "1.0.0.0")]
    [System.Xml.Serialization.XmlRootAttribute("TransportSchedule", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class TransportScheduleType {

        private NumericType sequenceNumericField;

        private DateType referenceDateField;

        private TimeType referenceTimeField;

        private PercentType reliabilityPercentField;

        [System.Xml.Serialization.XmlIgnore()]
        private System.Collections.Generic.List<TextType> remarksField;

        private LocationType statusLocationField;

        private TransportEventType actualArrivalTransportEventField;

        private TransportEventType actualDepartureTransportEventField;

        private TransportEventType estimatedDepartureTransportEventField;

        private TransportEventType estimatedArrivalTransportEventField;

        private TransportEventType plannedDepartureTransportEventField;

        private TransportEventType plannedArrivalTransportEventField;

        [System.ComponentModel.DataAnnotations.Required()]
        [System.Xml.Serialization.XmlElementAttribute("SequenceNumeric", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public NumericType SequenceNumeric {
            get {
                return this.sequenceNumericField;
            }
            set {
                this.sequenceNumericField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("ReferenceDate", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public DateType ReferenceDate {
            get {
                return this.referenceDateField;
            }
            set {
                this.referenceDateField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("ReferenceTime", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public TimeType ReferenceTime {
            get {
                return this.referenceTimeField;
            }
            set {
                this.referenceTimeField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("ReliabilityPercent", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public PercentType ReliabilityPercent {
            get {
                return this.reliabilityPercentField;
            }
            set {
                this.reliabilityPercentField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("Remarks", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public System.Collections.Generic.List<TextType> Remarks {
            get {
                return this.remarksField;
            }
            private set {
                this.remarksField = value;
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool RemarksSpecified {
            get {
                return (this.Remarks.Count != 0);
            }
        }

        public TransportScheduleType() {
            this.remarksField = new System.Collections.Generic.List<TextType>();
        }

        [System.ComponentModel.DataAnnotations.Required()]
        [System.Xml.Serialization.XmlElementAttribute("StatusLocation")]
        public LocationType StatusLocation {
            get {
                return this.statusLocationField;
            }
            set {
                this.statusLocationField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("ActualArrivalTransportEvent")]
        public TransportEventType ActualArrivalTransportEvent {
            get {
                return this.actualArrivalTransportEventField;
            }
            set {
                this.actualArrivalTransportEventField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("ActualDepartureTransportEvent")]
        public TransportEventType ActualDepartureTransportEvent {
            get {
                return this.actualDepartureTransportEventField;
            }
            set {
                this.actualDepartureTransportEventField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("EstimatedDepartureTransportEvent")]
        public TransportEventType EstimatedDepartureTransportEvent {
            get {
                return this.estimatedDepartureTransportEventField;
            }
            set {
                this.estimatedDepartureTransportEventField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("EstimatedArrivalTransportEvent")]
        public TransportEventType EstimatedArrivalTransportEvent {
            get {
                return this.estimatedArrivalTransportEventField;
            }
            set {
                this.estimatedArrivalTransportEventField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("PlannedDepartureTransportEvent")]
        public TransportEventType PlannedDepartureTransportEvent {
            get {
                return this.plannedDepartureTransportEventField;
            }
            set {
                this.plannedDepartureTransportEventField = value;
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute("PlannedArrivalTransportEvent")]
        public TransportEventType PlannedArrivalTransportEvent {
            get {
                return this.plannedArrivalTransportEventField;
            }
            set {
                this.plannedArrivalTransportEventField = value;
            }
        }
    }
}
#pragma warning restore 1591
