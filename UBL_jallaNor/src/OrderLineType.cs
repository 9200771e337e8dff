namespace UBL_jallaNor {
    using System.Xml.Serialization;
    using System;
    using System.Diagnostics;
    using System.ComponentModel;
    using System.CodeDom.Compiler;
    
    
    /// <summary>
    ///Contained information about an individual line of an Order.
    ///</summary>
    [SerializableAttribute()]
    [GeneratedCodeAttribute("XmlSchemaClassGenerator", "1.0.0.0")]
    [XmlTypeAttribute("OrderLineType", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
    [DebuggerStepThroughAttribute()]
    [DesignerCategoryAttribute("code")]
    [XmlRootAttribute("OrderLine", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2")]
    public class OrderLineType {
        
        [XmlIgnore()]
        private System.Collections.Generic.List<TextType> _note;
        
        [XmlIgnore()]
        private System.Collections.Generic.List<LineItemType> _sellerProposedSubstituteLineItem;
        
        [XmlIgnore()]
        private System.Collections.Generic.List<LineItemType> _sellerSubstitutedLineItem;
        
        [XmlIgnore()]
        private System.Collections.Generic.List<LineItemType> _buyerProposedSubstituteLineItem;
        
        [XmlIgnore()]
        private System.Collections.Generic.List<OrderLineReferenceType> _orderLineReference;
        
        [XmlIgnore()]
        private System.Collections.Generic.List<DocumentReferenceType> _documentReference;

        /// <summary>
        ///An indication of the status of the substitution of the ordered Item. The Buyer uses the code to inform the Seller whether substitution is acceptable for a certain Item.
        ///</summary>
        [XmlElementAttribute("SubstitutionStatusCode", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public CodeType SubstitutionStatusCode {
            get; set;
        }

        /// <summary>
        ///Free-form text applying to the Order Line. This element may contain notes or any other similar information that is not contained explicitly in another structure.
        ///</summary>
        [XmlElementAttribute("Note", Namespace="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2")]
        public System.Collections.Generic.List<TextType> Note {
            get {
                return _note;
            }
            private set {
                _note = value;
            }
        }
        
        [XmlIgnore()]
        public bool NoteSpecified {
            get {
                return this.Note.Count != 0;
            }
        }

        public OrderLineType() {
            this._note = new System.Collections.Generic.List<TextType>();
            this._sellerProposedSubstituteLineItem = new System.Collections.Generic.List<LineItemType>();
            this._sellerSubstitutedLineItem = new System.Collections.Generic.List<LineItemType>();
            this._buyerProposedSubstituteLineItem = new System.Collections.Generic.List<LineItemType>();
            this._orderLineReference = new System.Collections.Generic.List<OrderLineReferenceType>();
            this._documentReference = new System.Collections.Generic.List<DocumentReferenceType>();
        }

        /// <summary>
        ///A group of business terms providing information about the quantity and the Item.
        ///</summary>
        [System.ComponentModel.DataAnnotations.Required()]
        [XmlElementAttribute("LineItem")]
        public LineItemType LineItem {
            get; set;
        }

        /// <summary>
        ///A group of business terms providing information about an item proposed by the Supplier to replace the originally specified Item.
        ///</summary>
        [XmlElementAttribute("SellerProposedSubstituteLineItem")]
        public System.Collections.Generic.List<LineItemType> SellerProposedSubstituteLineItem {
            get {
                return _sellerProposedSubstituteLineItem;
            }
            private set {
                _sellerProposedSubstituteLineItem = value;
            }
        }
        
        [XmlIgnore()]
        public bool SellerProposedSubstituteLineItemSpecified {
            get {
                return this.SellerProposedSubstituteLineItem.Count != 0;
            }
        }

        /// <summary>
        ///A group of business terms providing information about an Item that has been substituted as proposed by a Supplier.
        ///</summary>
        [XmlElementAttribute("SellerSubstitutedLineItem")]
        public System.Collections.Generic.List<LineItemType> SellerSubstitutedLineItem {
            get {
                return _sellerSubstitutedLineItem;
            }
            private set {
                _sellerSubstitutedLineItem = value;
            }
        }
        
        [XmlIgnore()]
        public bool SellerSubstitutedLineItemSpecified {
            get {
                return this.SellerSubstitutedLineItem.Count != 0;
            }
        }

        /// <summary>
        ///A group of business terms providing information about a proposed substitution item. The proposed line item is not acceptable until it is confirmed.
        ///</summary>
        [XmlElementAttribute("BuyerProposedSubstituteLineItem")]
        public System.Collections.Generic.List<LineItemType> BuyerProposedSubstituteLineItem {
            get {
                return _buyerProposedSubstituteLineItem;
            }
            private set {
                _buyerProposedSubstituteLineItem = value;
            }
        }
        
        [XmlIgnore()]
        public bool BuyerProposedSubstituteLineItemSpecified {
            get {
                return this.BuyerProposedSubstituteLineItem.Count != 0;
            }
        }

        /// <summary>
        ///A group of business terms providing information about the commerce catalogue line that relates to this Line.
        ///</summary>
        [XmlElementAttribute("CatalogueLineReference")]
        public LineReferenceType CatalogueLineReference {
            get; set;
        }

        /// <summary>
        ///A group of business terms providing information about the quotation line that relates to this Line.
        ///</summary>
        [XmlElementAttribute("QuotationLineReference")]
        public LineReferenceType QuotationLineReference {
            get; set;
        }

        /// <summary>
        ///A group of business terms providing information about the order line that relates to this order line.
        ///</summary>
        [XmlElementAttribute("OrderLineReference")]
        public System.Collections.Generic.List<OrderLineReferenceType> OrderLineReference {
            get {
                return _orderLineReference;
            }
            private set {
                _orderLineReference = value;
            }
        }
        
        [XmlIgnore()]
        public bool OrderLineReferenceSpecified {
            get {
                return this.OrderLineReference.Count != 0;
            }
        }

        /// <summary>
        ///A group of business terms providing information about a document that is referenced by each Order Line, e.g. a reference to a project or an account.
        ///</summary>
        [XmlElementAttribute("DocumentReference")]
        public System.Collections.Generic.List<DocumentReferenceType> DocumentReference {
            get {
                return _documentReference;
            }
            private set {
                _documentReference = value;
            }
        }
        
        [XmlIgnore()]
        public bool DocumentReferenceSpecified {
            get {
                return this.DocumentReference.Count != 0;
            }
        }
    }
}
