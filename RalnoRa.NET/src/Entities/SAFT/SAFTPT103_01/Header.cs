/*
 * Lets XmlSerializer read and write the Header element of the PT_1.03_01 audit file, one property
 * per child element. Each property is a plain get/set over its private field with no checks, so
 * whatever a caller sets is written unchanged. The order in which the properties are declared is
 * the order of the elements in the written file, so moving a property moves its element. Null
 * string properties are left out of the output. The enum and the three DateTime properties are
 * value types with no Specified companions, so they are always written, set or not.
 */
using System;
using System.Xml;
using System.Xml.Serialization;

namespace RalnoRa.Entities.SAFT.SAFTPT103_01
{
    /// <summary>
    /// The Header block of the audit file: the company, the period and the program that wrote the file. The company address is kept as the element read.
    /// </summary>
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "urn:OECD:StandardAuditFile-Tax:PT_1.03_01")]
    public class Header
    {
        private string auditFileVersionField;

        private string companyIDField;

        private string taxRegistrationNumberField;

        /// <summary>
        /// This field is a value-type enum with no companion Specified member, so an unset header
        /// is still written with the enum's zero value.
        /// </summary>
        private TaxAccountingBasis taxAccountingBasisField;

        private string companyNameField;

        private string businessNameField;

        private XmlElement companyAddressField;

        private string fiscalYearField;

        private DateTime startDateField;

        private DateTime endDateField;

        private string currencyCodeField;

        private DateTime dateCreatedField;

        private string taxEntityField;

        private string productCompanyTaxIDField;

        private string softwareCertificateNumberField;

        private string productIDField;

        private string productVersionField;

        private string headerCommentField;

        private string telephoneField;

        private string faxField;

        private string emailField;

        private string websiteField;

        public string AuditFileVersion
        {
            get
            {
                return this.auditFileVersionField;
            }
            set
            {
                this.auditFileVersionField = value;
            }
        }

        public string CompanyID
        {
            get
            {
                return this.companyIDField;
            }
            set
            {
                this.companyIDField = value;
            }
        }

        /// <summary>
        /// Kept as a string, so the number is written exactly as set, with any leading zeros
        /// preserved.
        /// </summary>
        public string TaxRegistrationNumber
        {
            get
            {
                return this.taxRegistrationNumberField;
            }
            set
            {
                this.taxRegistrationNumberField = value;
            }
        }

        public TaxAccountingBasis TaxAccountingBasis
        {
            get
            {
                return this.taxAccountingBasisField;
            }
            set
            {
                this.taxAccountingBasisField = value;
            }
        }

        public string CompanyName
        {
            get
            {
                return this.companyNameField;
            }
            set
            {
                this.companyNameField = value;
            }
        }

        public string BusinessName
        {
            get
            {
                return this.businessNameField;
            }
            set
            {
                this.businessNameField = value;
            }
        }

        /// <summary>
        /// XmlAnyElement binds this to the CompanyAddress element of this namespace and keeps it
        /// whole as an XmlElement instead of mapping its children. A read and save therefore keeps
        /// the address exactly as found. Code that builds a new header must create the element
        /// itself, named CompanyAddress in this namespace.
        /// </summary>
        [XmlAnyElement("CompanyAddress", Namespace = "urn:OECD:StandardAuditFile-Tax:PT_1.03_01")]
        public XmlElement CompanyAddress
        {
            get
            {
                return this.companyAddressField;
            }
            set
            {
                this.companyAddressField = value;
            }
        }

        /// <summary>
        /// Held as a string but declared xs:integer, so the text is written as set and must be an
        /// integer numeral with no decimals or spaces.
        /// </summary>
        [XmlElement(DataType = "integer")]
        public string FiscalYear
        {
            get
            {
                return this.fiscalYearField;
            }
            set
            {
                this.fiscalYearField = value;
            }
        }

        /// <summary>
        /// DataType "date" writes only the calendar day as yyyy-MM-dd. The time of day is dropped
        /// on write and comes back as midnight on read, so comparisons against the period should
        /// use the date part only.
        /// </summary>
        [XmlElement(DataType = "date")]
        public DateTime StartDate
        {
            get
            {
                return this.startDateField;
            }
            set
            {
                this.startDateField = value;
            }
        }

        /// <summary>
        /// Uses the same date-only mapping as StartDate. An unset value is still written, as the
        /// day of DateTime.MinValue.
        /// </summary>
        [XmlElement(DataType = "date")]
        public DateTime EndDate
        {
            get
            {
                return this.endDateField;
            }
            set
            {
                this.endDateField = value;
            }
        }

        public string CurrencyCode
        {
            get
            {
                return this.currencyCodeField;
            }
            set
            {
                this.currencyCodeField = value;
            }
        }

        /// <summary>
        /// Also date-only, so the moment of creation is cut to its day when the file is written.
        /// </summary>
        [XmlElement(DataType = "date")]
        public DateTime DateCreated
        {
            get
            {
                return this.dateCreatedField;
            }
            set
            {
                this.dateCreatedField = value;
            }
        }

        public string TaxEntity
        {
            get
            {
                return this.taxEntityField;
            }
            set
            {
                this.taxEntityField = value;
            }
        }

        public string ProductCompanyTaxID
        {
            get
            {
                return this.productCompanyTaxIDField;
            }
            set
            {
                this.productCompanyTaxIDField = value;
            }
        }

        /// <summary>
        /// A string declared xs:nonNegativeInteger: its text should be digits with no minus sign,
        /// and a null value leaves the element out.
        /// </summary>
        [XmlElement(DataType = "nonNegativeInteger")]
        public string SoftwareCertificateNumber
        {
            get
            {
                return this.softwareCertificateNumberField;
            }
            set
            {
                this.softwareCertificateNumberField = value;
            }
        }

        public string ProductID
        {
            get
            {
                return this.productIDField;
            }
            set
            {
                this.productIDField = value;
            }
        }

        public string ProductVersion
        {
            get
            {
                return this.productVersionField;
            }
            set
            {
                this.productVersionField = value;
            }
        }

        public string HeaderComment
        {
            get
            {
                return this.headerCommentField;
            }
            set
            {
                this.headerCommentField = value;
            }
        }

        /// <summary>
        /// Telephone and the contact strings after it are optional in the output; each one is
        /// written only when it is not null.
        /// </summary>
        public string Telephone
        {
            get
            {
                return this.telephoneField;
            }
            set
            {
                this.telephoneField = value;
            }
        }

        public string Fax
        {
            get
            {
                return this.faxField;
            }
            set
            {
                this.faxField = value;
            }
        }

        public string Email
        {
            get
            {
                return this.emailField;
            }
            set
            {
                this.emailField = value;
            }
        }

        public string Website
        {
            get
            {
                return this.websiteField;
            }
            set
            {
                this.websiteField = value;
            }
        }
    }
}
