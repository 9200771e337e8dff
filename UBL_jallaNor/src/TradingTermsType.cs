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
    [XmlType("TradingTermsType", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
    [XmlRoot("HaulageTradingTerms", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
    [XmlInclude(typeof(TradingTerms))]
    public class TradingTermsType
    {
        [XmlElement("Information", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public List<TextType> Information
        {
            get
            {
                return _information;
            }
            private set
            {
                _information = value;
            }
        }

        [XmlIgnore]
        public bool InformationSpecified
        {
            get
            {
                return (Information.Count != 0);
            }
        }

        public TradingTermsType()
        {
            _information = new List<TextType>();
        }

        [XmlIgnore]
        private List<TextType> _information;

        [XmlElement("Reference", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public TextType Reference { get; set; }

        [XmlElement("ApplicableAddress")]
        public AddressType ApplicableAddress { get; set; }
    }
}
