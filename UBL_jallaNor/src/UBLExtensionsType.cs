using System.ComponentModel.DataAnnotations;

#pragma warning disable 1591

namespace UBL_jallaNor {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("XmlSchemaClassGenerator", "1.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.ComponentModel.DescriptionAttribute("A container for all extensions present in the document.")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonExtensionComponents-2")]
    [System.Xml.Serialization.XmlRootAttribute("UBLExtensions", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonExtensionComponents-2")]
    public class UBLExtensionsType {
        [System.Xml.Serialization.XmlIgnore()]
        private System.Collections.Generic.List<UBLExtensionType> uBLExtensionField;

        [System.ComponentModel.DescriptionAttribute("A single extension for private use.")]
        [System.ComponentModel.DataAnnotations.Required()]
        [System.Xml.Serialization.XmlElementAttribute("UBLExtension")]
        public System.Collections.Generic.List<UBLExtensionType> UBLExtension {
            get {
                return this.uBLExtensionField;
            }
            private set {
                this.uBLExtensionField = value;
            }
        }

        public UBLExtensionsType() {
            this.uBLExtensionField = new System.Collections.Generic.List<UBLExtensionType>();
        }
    }
    
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonExtensionComponents-2")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("XmlSchemaClassGenerator", "1.0.0.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.ComponentModel.DescriptionAttribute("A single extension for private use.")]
    [System.Xml.Serialization.XmlRootAttribute("UBLExtension", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonExtensionComponents-2")]
    public class UBLExtensionType {

        private IdentifierType iDField;

        private TextType nameField;

        private IdentifierType extensionAgencyIDField;

        private TextType extensionAgencyNameField;

        private IdentifierType extensionVersionIDField;

        private IdentifierType extensionAgencyURIField;

        private IdentifierType extensionURIField;

        private CodeType extensionReasonCodeField;

        private TextType extensionReasonField;

        private ExtensionContentType extensionContentField;

        [System.ComponentModel.DescriptionAttribute("An identifier for the Extension assigned by the creator of the extension.")]
        [System.Xml.Serialization.XmlElementAttribute("ID", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public IdentifierType ID {
            get {
                return this.iDField;
            }
            set {
                this.iDField = value;
            }
        }
        
        [System.ComponentModel.DescriptionAttribute("A name for the Extension assigned by the creator of the extension.")]
        [System.Xml.Serialization.XmlElementAttribute("Name", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public TextType Name {
            get {
                return this.nameField;
            }
            set {
                this.nameField = value;
            }
        }
        
        [System.ComponentModel.DescriptionAttribute("An agency that maintains one or more Extensions.")]
        [System.Xml.Serialization.XmlElementAttribute("ExtensionAgencyID")]
        public IdentifierType ExtensionAgencyID {
            get {
                return this.extensionAgencyIDField;
            }
            set {
                this.extensionAgencyIDField = value;
            }
        }
        
        [System.ComponentModel.DescriptionAttribute("The name of the agency that maintains the Extension.")]
        [System.Xml.Serialization.XmlElementAttribute("ExtensionAgencyName")]
        public TextType ExtensionAgencyName {
            get {
                return this.extensionAgencyNameField;
            }
            set {
                this.extensionAgencyNameField = value;
            }
        }
        
        [System.ComponentModel.DescriptionAttribute("The version of the Extension.")]
        [System.Xml.Serialization.XmlElementAttribute("ExtensionVersionID")]
        public IdentifierType ExtensionVersionID {
            get {
                return this.extensionVersionIDField;
            }
            set {
                this.extensionVersionIDField = value;
            }
        }
        
        [System.ComponentModel.DescriptionAttribute("A URI for the Agency that maintains the Extension.")]
        [System.Xml.Serialization.XmlElementAttribute("ExtensionAgencyURI")]
        public IdentifierType ExtensionAgencyURI {
            get {
                return this.extensionAgencyURIField;
            }
            set {
                this.extensionAgencyURIField = value;
            }
        }
        
        [System.ComponentModel.DescriptionAttribute("A URI for the Extension.")]
        [System.Xml.Serialization.XmlElementAttribute("ExtensionURI")]
        public IdentifierType ExtensionURI {
            get {
                return this.extensionURIField;
            }
            set {
                this.extensionURIField = value;
            }
        }
        
        [System.ComponentModel.DescriptionAttribute("A code for reason the Extension is being included.")]
        [System.Xml.Serialization.XmlElementAttribute("ExtensionReasonCode")]
        public CodeType ExtensionReasonCode {
            get {
                return this.extensionReasonCodeField;
            }
            set {
                this.extensionReasonCodeField = value;
            }
        }
        
        [System.ComponentModel.DescriptionAttribute("A description of the reason for the Extension.")]
        [System.Xml.Serialization.XmlElementAttribute("ExtensionReason")]
        public TextType ExtensionReason {
            get {
                return this.extensionReasonField;
            }
            set {
                this.extensionReasonField = value;
            }
        }
        
        [System.ComponentModel.DescriptionAttribute("The definition of the extension content.")]
        [System.ComponentModel.DataAnnotations.Required()]
        [System.Xml.Serialization.XmlElementAttribute("ExtensionContent")]
        public ExtensionContentType ExtensionContent {
            get {
                return this.extensionContentField;
            }
            set {
                this.extensionContentField = value;
            }
        }
    }
}
#pragma warning restore 1591
