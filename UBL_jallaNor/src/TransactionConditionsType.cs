using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Xml.Serialization;
using System.Collections.Generic;

namespace UBL_jallaNor
{
    [GeneratedCode("XmlSchemaClassGenerator", "1.0.0.0")]
    [Serializable]
    [DebuggerStepThrough]
    [DesignerCategory("code")]
    [XmlType("TransactionConditionsType", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
    [XmlRoot("TransactionConditions", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
    public class TransactionConditionsType
    {
        [XmlElement("ID", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public IdentifierType ID { get; set; }

        [XmlElement("ActionCode", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public CodeType ActionCode { get; set; }

        [XmlElement("Description", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public List<TextType> Description
        {
            get
            {
                return _description;
            }
            private set
            {
                _description = value;
            }
        }

        [XmlIgnore]
        public bool DescriptionSpecified
        {
            get
            {
                return (Description.Count != 0);
            }
        }
        [XmlIgnore]
        private List<TextType> _description;

        public TransactionConditionsType()
        {
            _description = new List<TextType>();
            _documentReference = new List<DocumentReferenceType>();
        }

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
    }
}
