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
    [XmlType("TenderResultType", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
    [XmlRoot("TenderResult", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
    public class TenderResultType
    {
        [XmlElement("TenderResultCode", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public CodeType TenderResultCode { get; set; }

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

        public TenderResultType()
        {
            _description = new List<TextType>();
            _subcontractTerms = new List<SubcontractTermsType>();
            _winningParty = new List<WinningPartyType>();
        }

        [XmlIgnore]
        private List<TextType> _description;

        [XmlElement("AdvertisementAmount", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public AmountType AdvertisementAmount { get; set; }

        [Required]
        [XmlElement("AwardDate", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public DateType AwardDate { get; set; }

        [XmlElement("AwardTime", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public TimeType AwardTime { get; set; }

        [XmlElement("ReceivedTenderQuantity", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public QuantityType ReceivedTenderQuantity { get; set; }

        [XmlElement("LowerTenderAmount", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public AmountType LowerTenderAmount { get; set; }

        [XmlElement("HigherTenderAmount", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public AmountType HigherTenderAmount { get; set; }

        [XmlElement("StartDate", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public DateType StartDate { get; set; }

        [XmlElement("ReceivedElectronicTenderQuantity", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public QuantityType ReceivedElectronicTenderQuantity { get; set; }

        [XmlElement("ReceivedForeignTenderQuantity", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public QuantityType ReceivedForeignTenderQuantity { get; set; }

        [XmlElement("Contract")]
        public ContractType Contract { get; set; }

        [XmlElement("AwardedTenderedProject")]
        public TenderedProjectType AwardedTenderedProject { get; set; }

        [XmlElement("ContractFormalizationPeriod")]
        public PeriodType ContractFormalizationPeriod { get; set; }

        [XmlElement("SubcontractTerms")]
        public List<SubcontractTermsType> SubcontractTerms
        {
            get
            {
                return _subcontractTerms;
            }
            private set
            {
                _subcontractTerms = value;
            }
        }

        [XmlIgnore]
        public bool SubcontractTermsSpecified
        {
            get
            {
                return (this.SubcontractTerms.Count != 0);
            }
        }
        [XmlIgnore]
        private List<SubcontractTermsType> _subcontractTerms;

        [XmlElement("WinningParty")]
        public List<WinningPartyType> WinningParty
        {
            get
            {
                return _winningParty;
            }
            private set
            {
                _winningParty = value;
            }
        }

        [XmlIgnore]
        public bool WinningPartySpecified
        {
            get
            {
                return (WinningParty.Count != 0);
            }
        }
        [XmlIgnore]
        private List<WinningPartyType> _winningParty;
    }
}
