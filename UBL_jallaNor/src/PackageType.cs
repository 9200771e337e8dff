namespace UBL_jallaNor {
    using System.Xml.Serialization;
    using System;
    using System.Diagnostics;
    using System.ComponentModel;
    using System.CodeDom.Compiler;

    /// <summary>
    ///Detailed information about a Package.
    ///</summary>
    [SerializableAttribute()]
    [GeneratedCodeAttribute("XmlSchemaClassGenerator", "1.0.0.0")]
    [XmlTypeAttribute("PackageType", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlRootAttribute("ActualPackage", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
    [XmlIncludeAttribute(typeof(ContainedPackage))]
    [XmlIncludeAttribute(typeof(ContainingPackage))]
    [XmlIncludeAttribute(typeof(Package))]
    [XmlIncludeAttribute(typeof(ReferencedPackage))]
    public class PackageType {
        
        [XmlIgnore()]
        private System.Collections.Generic.List<TextType> _packingMaterial;
        
        [XmlIgnore()]
        private System.Collections.Generic.List<PackageType> _containedPackage;
        
        [XmlIgnore()]
        private System.Collections.Generic.List<GoodsItemType> _goodsItem;
        
        [XmlIgnore()]
        private System.Collections.Generic.List<DimensionType> _measurementDimension;
        
        [XmlIgnore()]
        private System.Collections.Generic.List<DeliveryUnitType> _deliveryUnit;

        /// <summary>
        ///An identifier for this package.
        ///</summary>
        [XmlElementAttribute("ID", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public IdentifierType ID {
            get; set;
        }

        /// <summary>
        ///The quantity of each of these packages.
        ///</summary>
        [XmlElementAttribute("Quantity", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public QuantityType Quantity {
            get; set;
        }

        /// <summary>
        ///An indicator that this package is a return item. True if this is a return item, false if it is not.
        ///</summary>
        [XmlElementAttribute("ReturnableMaterialIndicator", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public IndicatorType ReturnableMaterialIndicator {
            get; set;
        }

        /// <summary>
        ///A code representing the Package Level.
        ///</summary>
        [XmlElementAttribute("PackageLevelCode", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public CodeType PackageLevelCode {
            get; set;
        }

        /// <summary>
        ///A coded indication of the kind of packaging. (e.g. Bag, Crate, Container, etc.).
        ///</summary>
        [XmlElementAttribute("PackagingTypeCode", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public CodeType PackagingTypeCode {
            get; set;
        }

        /// <summary>
        ///A free-text description of the packaging materials.
        ///</summary>
        [XmlElementAttribute("PackingMaterial", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public System.Collections.Generic.List<TextType> PackingMaterial {
            get {
                return _packingMaterial;
            }
            private set {
                _packingMaterial = value;
            }
        }
        
        [XmlIgnore()]
        public bool PackingMaterialSpecified {
            get {
                return this.PackingMaterial.Count != 0;
            }
        }

        public PackageType() {
            this._packingMaterial = new System.Collections.Generic.List<TextType>();
            this._containedPackage = new System.Collections.Generic.List<PackageType>();
            this._goodsItem = new System.Collections.Generic.List<GoodsItemType>();
            this._measurementDimension = new System.Collections.Generic.List<DimensionType>();
            this._deliveryUnit = new System.Collections.Generic.List<DeliveryUnitType>();
        }

        /// <summary>
        ///A group of business terms providing information about trace identifying codes.
        ///</summary>
        [XmlElementAttribute("TraceID", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public IdentifierType TraceID {
            get; set;
        }

        /// <summary>
        ///Information about a package contained in this Package.
        ///</summary>
        [XmlElementAttribute("ContainedPackage")]
        public System.Collections.Generic.List<PackageType> ContainedPackage {
            get {
                return _containedPackage;
            }
            private set {
                _containedPackage = value;
            }
        }
        
        [XmlIgnore()]
        public bool ContainedPackageSpecified {
            get {
                return this.ContainedPackage.Count != 0;
            }
        }

        /// <summary>
        ///A group of business terms providing information about a transport unit containing the Consignment.
        ///</summary>
        [XmlElementAttribute("ContainingTransportEquipment")]
        public TransportEquipmentType ContainingTransportEquipment {
            get; set;
        }

        /// <summary>
        ///A good being contained in this Package.
        ///</summary>
        [XmlElementAttribute("GoodsItem")]
        public System.Collections.Generic.List<GoodsItemType> GoodsItem {
            get {
                return _goodsItem;
            }
            private set {
                _goodsItem = value;
            }
        }
        
        [XmlIgnore()]
        public bool GoodsItemSpecified {
            get {
                return this.GoodsItem.Count != 0;
            }
        }

        /// <summary>
        ///Measurement dimensions of this package.
        ///</summary>
        [XmlElementAttribute("MeasurementDimension")]
        public System.Collections.Generic.List<DimensionType> MeasurementDimension {
            get {
                return _measurementDimension;
            }
            private set {
                _measurementDimension = value;
            }
        }
        
        [XmlIgnore()]
        public bool MeasurementDimensionSpecified {
            get {
                return this.MeasurementDimension.Count != 0;
            }
        }

        /// <summary>
        ///Information about delivery units contained in this Package.
        ///</summary>
        [XmlElementAttribute("DeliveryUnit")]
        public System.Collections.Generic.List<DeliveryUnitType> DeliveryUnit {
            get {
                return _deliveryUnit;
            }
            private set {
                _deliveryUnit = value;
            }
        }
        
        [XmlIgnore()]
        public bool DeliveryUnitSpecified {
            get {
                return this.DeliveryUnit.Count != 0;
            }
        }

        /// <summary>
        ///A group of business terms providing information about an estimated arrival of a consignment at its respective destination point.
        ///</summary>
        [XmlElementAttribute("Delivery")]
        public DeliveryType Delivery {
            get; set;
        }

        /// <summary>
        ///A group of business terms providing information about a Pickup action.
        ///</summary>
        [XmlElementAttribute("Pickup")]
        public PickupType Pickup {
            get; set;
        }

        /// <summary>
        ///A group of business terms providing information about a despatch.
        ///</summary>
        [XmlElementAttribute("Despatch")]
        public DespatchType Despatch {
            get; set;
        }
    }
}
