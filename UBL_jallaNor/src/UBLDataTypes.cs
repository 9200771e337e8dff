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
    [XmlType("TextType", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:UnqualifiedDataTypes-2")]
    public class TextType {
        [XmlText]
        public string Value { get; set; }

        [XmlAttribute("languageID")]
        public string LanguageID { get; set; }

        [XmlAttribute("languageLocaleID")]
        public string LanguageLocaleID { get; set; }
    }

    [Serializable()]
    [GeneratedCode("XmlSchemaClassGenerator", "1.0.0.0")]
    [DebuggerStepThrough()]
    [DesignerCategory("code")]
    [XmlType("IdentifierType", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:UnqualifiedDataTypes-2")]
    public class IdentifierType {
        [XmlText]
        public string Value { get; set; }

        [XmlAttribute("schemeID")]
        public string SchemeID { get; set; }

        [XmlAttribute("schemeName")]
        public string SchemeName { get; set; }

        [XmlAttribute("schemeAgencyID")]
        public string SchemeAgencyID { get; set; }

        [XmlAttribute("schemeAgencyName")]
        public string SchemeAgencyName { get; set; }

        [XmlAttribute("schemeVersionID")]
        public string SchemeVersionID { get; set; }

        [XmlAttribute("schemeDataURI")]
        public string SchemeDataURI { get; set; }

        [XmlAttribute("schemeURI")]
        public string SchemeURI { get; set; }
    }

    [Serializable()]
    [GeneratedCode("XmlSchemaClassGenerator", "1.0.0.0")]
    [DebuggerStepThrough()]
    [DesignerCategory("code")]
    [XmlType("CodeType", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:UnqualifiedDataTypes-2")]
    public class CodeType {
        [XmlText]
        public string Value { get; set; }

        [XmlAttribute("listID")]
        public string ListID { get; set; }

        [XmlAttribute("listAgencyID")]
        public string ListAgencyID { get; set; }

        [XmlAttribute("listAgencyName")]
        public string ListAgencyName { get; set; }

        [XmlAttribute("listName")]
        public string ListName { get; set; }

        [XmlAttribute("listVersionID")]
        public string ListVersionID { get; set; }

        [XmlAttribute("name")]
        public string Name { get; set; }

        [XmlAttribute("languageID")]
        public string LanguageID { get; set; }

        [XmlAttribute("listURI")]
        public string ListURI { get; set; }

        [XmlAttribute("listSchemeURI")]
        public string ListSchemeURI { get; set; }
    }

    [Serializable()]
    [GeneratedCode("XmlSchemaClassGenerator", "1.0.0.0")]
    [DebuggerStepThrough()]
    [DesignerCategory("code")]
    [XmlType("AmountType", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:UnqualifiedDataTypes-2")]
    public class AmountType {
        [XmlText]
        public decimal Value { get; set; }

        [XmlAttribute("currencyID")]
        public string CurrencyID { get; set; }

        [XmlAttribute("currencyCodeListVersionID")]
        public string CurrencyCodeListVersionID { get; set; }
    }

    [Serializable()]
    [GeneratedCode("XmlSchemaClassGenerator", "1.0.0.0")]
    [DebuggerStepThrough()]
    [DesignerCategory("code")]
    [XmlType("QuantityType", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:UnqualifiedDataTypes-2")]
    public class QuantityType {
        [XmlText]
        public decimal Value { get; set; }

        [XmlAttribute("unitCode")]
        public string UnitCode { get; set; }

        [XmlAttribute("unitCodeListID")]
        public string UnitCodeListID { get; set; }

        [XmlAttribute("unitCodeListAgencyID")]
        public string UnitCodeListAgencyID { get; set; }

        [XmlAttribute("unitCodeListAgencyName")]
        public string UnitCodeListAgencyName { get; set; }
    }

    [Serializable()]
    [GeneratedCode("XmlSchemaClassGenerator", "1.0.0.0")]
    [DebuggerStepThrough()]
    [DesignerCategory("code")]
    [XmlType("MeasureType", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:UnqualifiedDataTypes-2")]
    [XmlInclude(typeof(LatitudeDegreesMeasureType))]
    [XmlInclude(typeof(LatitudeMinutesMeasureType))]
    [XmlInclude(typeof(LeadTimeMeasureType))]
    [XmlInclude(typeof(MeasureType_3))]
    [XmlInclude(typeof(MinimumMeasureType))]
    [XmlInclude(typeof(NetNetWeightMeasureType))]
    [XmlInclude(typeof(NetTonnageMeasureType))]
    [XmlInclude(typeof(NetVolumeMeasureType))]
    [XmlInclude(typeof(NetWeightMeasureType))]
    [XmlInclude(typeof(PostEventNotificationDurationMeasureType))]
    [XmlInclude(typeof(PreEventNotificationDurationMeasureType))]
    public class MeasureType_2 {
        [XmlText]
        public decimal Value { get; set; }

        [XmlAttribute("unitCode")]
        public string UnitCode { get; set; }

        [XmlAttribute("unitCodeListVersionID")]
        public string UnitCodeListVersionID { get; set; }
    }

    [Serializable()]
    [GeneratedCode("XmlSchemaClassGenerator", "1.0.0.0")]
    [DebuggerStepThrough()]
    [DesignerCategory("code")]
    [XmlType("NumericType", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:UnqualifiedDataTypes-2")]
    public class NumericType {
        [XmlText]
        public decimal Value { get; set; }

        [XmlAttribute("format")]
        public string Format { get; set; }
    }

    [Serializable()]
    [GeneratedCode("XmlSchemaClassGenerator", "1.0.0.0")]
    [DebuggerStepThrough()]
    [DesignerCategory("code")]
    [XmlType("PercentType", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:UnqualifiedDataTypes-2")]
    public class PercentType {
        [XmlText]
        public decimal Value { get; set; }

        [XmlAttribute("format")]
        public string Format { get; set; }
    }

    [Serializable()]
    [GeneratedCode("XmlSchemaClassGenerator", "1.0.0.0")]
    [DebuggerStepThrough()]
    [DesignerCategory("code")]
    [XmlType("IndicatorType", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:UnqualifiedDataTypes-2")]
    public class IndicatorType {
        [XmlText]
        public bool Value { get; set; }
    }

    [Serializable()]
    [GeneratedCode("XmlSchemaClassGenerator", "1.0.0.0")]
    [DebuggerStepThrough()]
    [DesignerCategory("code")]
    [XmlType("DateType", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:UnqualifiedDataTypes-2")]
    public class DateType {
        [XmlText(DataType = "date")]
        public DateTime Value { get; set; }
    }

    [Serializable()]
    [GeneratedCode("XmlSchemaClassGenerator", "1.0.0.0")]
    [DebuggerStepThrough()]
    [DesignerCategory("code")]
    [XmlType("TimeType", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:UnqualifiedDataTypes-2")]
    public class TimeType {
        [XmlText(DataType = "time")]
        public DateTime Value { get; set; }
    }

    [Serializable()]
    [GeneratedCode("XmlSchemaClassGenerator", "1.0.0.0")]
    [DebuggerStepThrough()]
    [DesignerCategory("code")]
    [XmlType("MeasureType", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
    [XmlRoot("Measure", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
    public class MeasureType_3 : MeasureType_2 {
    }

    [Serializable()]
    [GeneratedCode("XmlSchemaClassGenerator", "1.0.0.0")]
    [DebuggerStepThrough()]
    [DesignerCategory("code")]
    [XmlType("PostEventNotificationDurationMeasureType", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
    [XmlRoot("PostEventNotificationDurationMeasure", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
    public class PostEventNotificationDurationMeasureType : MeasureType_2 {
    }

    [Serializable()]
    [GeneratedCode("XmlSchemaClassGenerator", "1.0.0.0")]
    [DebuggerStepThrough()]
    [DesignerCategory("code")]
    [XmlType("PreEventNotificationDurationMeasureType", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
    [XmlRoot("PreEventNotificationDurationMeasure", Namespace = "urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
    public class PreEventNotificationDurationMeasureType : MeasureType_2 {
    }
}
