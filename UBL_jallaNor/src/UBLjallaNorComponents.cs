using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Xml.Serialization;

namespace UBL_jallaNor
{
    [Serializable()]
    [GeneratedCode("XmlSchemaClassGenerator", "1.0.0.0")]
    [DebuggerStepThrough()]
    [DesignerCategory("code")]
    [XmlType("AllowanceChargeSettlingAccountsType", Namespace = "urn:jallanor:names:specification:ubl:schema:xsd:AggregateComponents-2")]
    [XmlRoot("AllowanceChargeSettlingAccounts", Namespace = "urn:jallanor:names:specification:ubl:schema:xsd:AggregateComponents-2")]
    public class AllowanceChargeSettlingAccountsType {
    }

    [Serializable()]
    [GeneratedCode("XmlSchemaClassGenerator", "1.0.0.0")]
    [DebuggerStepThrough()]
    [DesignerCategory("code")]
    [XmlType("CommitmentLineReferenceType", Namespace = "urn:jallanor:names:specification:ubl:schema:xsd:AggregateComponents-2")]
    [XmlRoot("CommitmentLineReference", Namespace = "urn:jallanor:names:specification:ubl:schema:xsd:AggregateComponents-2")]
    public class CommitmentLineReferenceType {
    }

    [Serializable()]
    [GeneratedCode("XmlSchemaClassGenerator", "1.0.0.0")]
    [DebuggerStepThrough()]
    [DesignerCategory("code")]
    [XmlType("DocumentReferenceType", Namespace = "urn:jallanor:names:specification:ubl:schema:xsd:AggregateComponents-2")]
    [XmlInclude(typeof(CreditNoteDocumentReference_2))]
    [XmlRoot("DocumentReference", Namespace = "urn:jallanor:names:specification:ubl:schema:xsd:AggregateComponents-2")]
    public class DocumentReferenceType_2 {
    }

    [Serializable()]
    [GeneratedCode("XmlSchemaClassGenerator", "1.0.0.0")]
    [DebuggerStepThrough()]
    [DesignerCategory("code")]
    [XmlType("GoodsServiceType", Namespace = "urn:jallanor:names:specification:ubl:schema:xsd:AggregateComponents-2")]
    [XmlRoot("GoodsService", Namespace = "urn:jallanor:names:specification:ubl:schema:xsd:AggregateComponents-2")]
    public class GoodsServiceType {
    }

    [Serializable()]
    [GeneratedCode("XmlSchemaClassGenerator", "1.0.0.0")]
    [DebuggerStepThrough()]
    [DesignerCategory("code")]
    [XmlType("ItemPropertyType", Namespace = "urn:jallanor:names:specification:ubl:schema:xsd:AggregateComponents-2")]
    [XmlRoot("AdditionalItemProperty", Namespace = "urn:jallanor:names:specification:ubl:schema:xsd:AggregateComponents-2")]
    public class ItemPropertyType_2 {
    }

    [Serializable()]
    [GeneratedCode("XmlSchemaClassGenerator", "1.0.0.0")]
    [DebuggerStepThrough()]
    [DesignerCategory("code")]
    [XmlType("PeriodType", Namespace = "urn:jallanor:names:specification:ubl:schema:xsd:AggregateComponents-2")]
    [XmlRoot("InvoicePeriod", Namespace = "urn:jallanor:names:specification:ubl:schema:xsd:AggregateComponents-2")]
    public class PeriodType_2 {
    }

    [Serializable()]
    [GeneratedCode("XmlSchemaClassGenerator", "1.0.0.0")]
    [DebuggerStepThrough()]
    [DesignerCategory("code")]
    [XmlType("TaxCategoryType", Namespace = "urn:jallanor:names:specification:ubl:schema:xsd:AggregateComponents-2")]
    [XmlRoot("ClassifiedTaxCategory", Namespace = "urn:jallanor:names:specification:ubl:schema:xsd:AggregateComponents-2")]
    public class TaxCategoryType_2 {
    }

    [Serializable()]
    [GeneratedCode("XmlSchemaClassGenerator", "1.0.0.0")]
    [DebuggerStepThrough()]
    [DesignerCategory("code")]
    [XmlType("TaxSchemeType", Namespace = "urn:jallanor:names:specification:ubl:schema:xsd:AggregateComponents-2")]
    [XmlRoot("TaxScheme", Namespace = "urn:jallanor:names:specification:ubl:schema:xsd:AggregateComponents-2")]
    public class TaxSchemeType_2 {
    }

    [Serializable()]
    [GeneratedCode("XmlSchemaClassGenerator", "1.0.0.0")]
    [DebuggerStepThrough()]
    [DesignerCategory("code")]
    [XmlType("InputType", Namespace = "urn:jallanor:names:specification:ubl:schema:xsd:BasicComponents-2")]
    [XmlRoot("InputType", Namespace = "urn:jallanor:names:specification:ubl:schema:xsd:BasicComponents-2")]
    public class InputType {
    }
}
