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
    [XmlType("TradeFinancingType", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
    [XmlRoot("TradeFinancing", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
    public class TradeFinancingType
    {
        [XmlElement("ID", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public IdentifierType ID { get; set; }

        [XmlElement("FinancingInstrumentCode", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public CodeType FinancingInstrumentCode { get; set; }

        [XmlElement("ContractDocumentReference")]
        public DocumentReferenceType ContractDocumentReference { get; set; }

        [XmlElement("DocumentReference")]
        public List<DocumentReferenceType> DocumentReference
        {
            get
            {
                return _documentReference;
            }
            private set
            {
                _documentReference = value;
            }
        }

        [XmlIgnore]
        public bool DocumentReferenceSpecified
        {
            get
            {
                return (this.DocumentReference.Count != 0);
            }
        }
        [XmlIgnore]
        private List<DocumentReferenceType> _documentReference;

        public TradeFinancingType()
        {
            _documentReference = new List<DocumentReferenceType>();
            _clause = new List<ClauseType>();
        }

        [Required]
        [XmlElement("FinancingParty")]
        public PartyType FinancingParty { get; set; }

        [XmlElement("FinancingFinancialAccount")]
        public FinancialAccountType FinancingFinancialAccount { get; set; }

        [XmlElement("Clause")]
        public List<ClauseType> Clause
        {
            get
            {
                return _clause;
            }
            private set
            {
                _clause = value;
            }
        }

        [XmlIgnore]
        public bool ClauseSpecified
        {
            get
            {
                return (Clause.Count != 0);
            }
        }
        [XmlIgnore]
        private List<ClauseType> _clause;
    }
}
