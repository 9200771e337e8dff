/*
 * Defines a recurring agreement entity and the objects around it. The agreement holds a customer
 * key, document type and series, periodicity, start, end and next dates, pricing flags,
 * direct-debit data and a list of line items. A second class bundles an agreement with a sales
 * document manager and four dates. Most properties only wrap private fields, and their attributes
 * set list, search and report visibility, column widths and localized names. A few members compute
 * values: item descriptions gain an attribute line, the periodicity value is blanked for weekly
 * agreements, the customer entity is looked up in a global dictionary, and NextDate remembers its
 * first assigned value. Both Clone methods make shallow copies.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using RalnoRa.Utils;
using System.ComponentModel;

namespace RalnoRa.Entities
{
	/// <summary>
	/// One line of an agreement: item key, description, quantity, unit, net and tax-included
	/// prices, discount and an optional attributes key.
	/// </summary>
	public class CovenantAgreementItem
    {
        Guid _id;
        string _itemKeyId;
        string _description;
        decimal _quantity;
        decimal _unitPrice;
        decimal _netPrice;
        decimal _taxIncludedPrice;
        decimal _discount;
        string _attributesKey;

        public Guid Id { get { return _id; } set { _id = value; } }
        public string ItemKeyId { get { return _itemKeyId; } set { _itemKeyId = value; } }
        public string Description { get { return _description; } set { _description = value; } }
        public decimal Quantity { get { return _quantity; } set { _quantity = value; } }
        public decimal NetPrice { get { return _netPrice; } set { _netPrice = value; } }
        public decimal TaxIncludedPrice { get { return _taxIncludedPrice; } set { _taxIncludedPrice = value; } }
        public decimal UnitPrice { get { return _unitPrice; } set { _unitPrice = value; } }
        public decimal Discount { get { return _discount; } set { _discount = value; } }
        public string AttributesKey { get { return _attributesKey; } set { _attributesKey = value; } }

        /// <summary>
        /// True only when the attributes key is neither null nor empty; a key made only of spaces
        /// still counts as present.
        /// </summary>
        public bool HasAttributes()
        {
            if (!string.IsNullOrEmpty(_attributesKey))
                return true;

            return false;
        }

        /// <summary>
        /// Adds the attribute text on a second line only when HasAttributes holds. For example,
        /// description "Shirt" with a key gives "Shirt", a newline, then AttributesHolder's text.
        /// Without a key it returns Description unchanged, including null.
        /// </summary>
        public string DescriptionHolder
        {
            get
            {
                if (HasAttributes())
                {
                    return Description + "\n" + AttributesHolder;
                }

                return Description;
            }
        }

        /// <summary>
        /// Rebuilt from the key through ItemAttributeElement on every read and never cached;
        /// DescriptionHolder reads it only after HasAttributes returns true.
        /// </summary>
        public string AttributesHolder
        {
            get
            {
                return ItemAttributeElement.FromKey(_attributesKey).GetDescription(true);
            }
        }

        /// <summary>
        /// MemberwiseClone copies every field. The fields are value types or immutable strings, so
        /// editing the copy leaves the original untouched.
        /// </summary>
        public CovenantAgreementItem Clone()
        {
            return (CovenantAgreementItem)this.MemberwiseClone();
        }
    }


    /// <summary>
    /// UniqueKeyId names CustomerCovenantAgreementId as the key property; that property carries
    /// DBField("Id"), while the separate Id property wraps its own _id field.
    /// </summary>
    [ClassTranslation(31835)]
    [UniqueKeyId(new string[] { "CustomerCovenantAgreementId" }, null)]
    public class CovenantsAgreement : ExtendableObject
    {
        Guid _id;
        string _name;
        string _description;
        bool _descriptionInDocument;
        int _documentSerie;
        int _documentType;
		int _documentTypeToConvert;
        int _periodicityType;
        int _periodicityValue;
        int _paymentMode;
        DateTime _initialDate;
        DateTime _finalDate;
        DateTime _nextDate;
        CovenantAgreementPrices _priceType;
        bool _withTax;
        bool _ignoreCustomerDiscount;
        bool _inactive;
        string _extraReference;
        string _extraReference2;
        bool _isGlobal;
        string _entityKeyId;
        string _entityName;
        int _address;
        Guid _customerCovenantAgreementId;
        // Not initialized, so ItemList is null until something assigns a list.
        List<CovenantAgreementItem> _itemList;

        DateTime _lastProcessDate;
        bool _issueDirectDebit;
        string _debitDirectAccount;
        // MinValue here means the original next date has not been captured yet; NextDate's setter
        // tests for exactly this value.
        DateTime _nextDateOriginal = DateTime.MinValue;
        // Starts true, so a new agreement counts as valid until IsValid is set to false.
        bool _isValid = true;

        [BrowsableFlags(BrowsableFlagTypes.IgnoreInList)]
        public bool IsChecked { get; set; }

        [BrowsableFlags(BrowsableFlagTypes.IgnoreInList)]
        public bool IsValid { get { return _isValid; } set { _isValid = value; } }

        [BrowsableFlags(BrowsableFlagTypes.IgnoreInList)]
        public string Validate { get; set; }

        [BrowsableFlags(BrowsableFlagTypes.IgnoreInList)]
        public Guid Id { get { return _id; } set { _id = value; } }

        [BrowsableFlags(BrowsableFlagTypes.IgnoreInList)]
        [DBField("Id")]
        public Guid CustomerCovenantAgreementId
        {
            get { return _customerCovenantAgreementId; }
            set { _customerCovenantAgreementId = value; }
        }

        [BrowsableFlags(BrowsableFlagTypes.InLists | BrowsableFlagTypes.InQuicksearches | BrowsableFlagTypes.InReports)]
        [ColumnWidth(150)]
        [DisplayNameLocalized(31836)]
        public string Name { get { return _name; } set { _name = value; } }

        [BrowsableFlags(BrowsableFlagTypes.InLists | BrowsableFlagTypes.InQuicksearches | BrowsableFlagTypes.InReports)]
        [ColumnWidth(250)]
        [DisplayNameLocalized(31837)]
        public string Description
        {
            get { return _description; }
            set { _description = value; }
        }

        [BrowsableFlags(BrowsableFlagTypes.IgnoreInList)]
        public bool DescriptionInDocument { get { return _descriptionInDocument; } set { _descriptionInDocument = value; } }

        [BrowsableFlags(BrowsableFlagTypes.IgnoreInList)]
        [ColumnWidth(100)]
        [DisplayNameLocalized(31845)]
        public string EntityKeyId
        {
            get { return _entityKeyId; }
            set { _entityKeyId = value; }
        }

        [BrowsableFlags(BrowsableFlagTypes.IgnoreInList)]
        [ColumnWidth(100)]
        [DisplayNameLocalized(31846)]
        public string EntityName
        {
            get { return _entityName; }
            set { _entityName = value; }
        }

        [BrowsableFlags(BrowsableFlagTypes.InLists | BrowsableFlagTypes.InQuicksearches | BrowsableFlagTypes.InReports)]
        [ColumnWidth(150)]
        [DisplayNameLocalized(31839)]
        [DocumentTypesCellTemplate]
        public int DocumentType { get { return _documentType; } set { _documentType = value; } }

        [BrowsableFlags(BrowsableFlagTypes.InLists | BrowsableFlagTypes.InQuicksearches | BrowsableFlagTypes.InReports)]
        [ColumnWidth(150)]
        [DisplayNameLocalized(31838)]
        [DocumentSeriesCellTemplate]
        public int DocumentSerie { get { return _documentSerie; } set { _documentSerie = value; } }

		[BrowsableFlags(BrowsableFlagTypes.InLists | BrowsableFlagTypes.InQuicksearches | BrowsableFlagTypes.InReports)]
		[ColumnWidth(200)]
		[DisplayNameLocalized(31839)]
        [DocumentTypesCellTemplate]
        public int DocumentTypeToConvert { get { return _documentTypeToConvert; } set { _documentTypeToConvert = value; } }

        // Stored as an int. The enum cell template shows it as a PeriodicityType name, and
        // PeriodicityValueHolder compares it with PeriodicityType.Weekly.
        [BrowsableFlags(BrowsableFlagTypes.InLists | BrowsableFlagTypes.InQuicksearches | BrowsableFlagTypes.InReports)]
        [ColumnWidth(150)]
        [DisplayNameLocalized(31840)]
        [EnumCellTemplate(typeof(PeriodicityType), false, true)]
        public int PeriodicityType { get { return _periodicityType; } set { _periodicityType = value; } }

        [BrowsableFlags(BrowsableFlagTypes.IgnoreInList)]
        public int PeriodicityValue { get { return _periodicityValue; } set { _periodicityValue = value; } }

        // Display text derived from two fields on each read. For weekly periodicity it is empty
        // whatever number is stored. For any other type the number is shown as text, so a
        // PeriodicityValue of 15 gives "15".
        [BrowsableFlags(BrowsableFlagTypes.IgnoreInList)]
        public string PeriodicityValueHolder
        {
            get
            {
                if(_periodicityType == (int)RalnoRa.Utils.PeriodicityType.Weekly)
                {
                    return "";
                }

                return _periodicityValue.ToString();
            }
        }

        [BrowsableFlags(BrowsableFlagTypes.IgnoreInList)]
        [ColumnWidth(130)]
        [DisplayNameLocalized(31841)]
        [CustomCellTemplate("cell_paymentModes")]
        public int PaymentMode { get { return _paymentMode; } set { _paymentMode = value; } }

        [BrowsableFlags(BrowsableFlagTypes.DefaultNotVisible)]
        [ColumnWidth(100)]
        [DisplayNameLocalized(31842)]
        public DateTime InitialDate { get { return _initialDate; } set { _initialDate = value; } }

        [BrowsableFlags(BrowsableFlagTypes.DefaultNotVisible)]
        [ColumnWidth(100)]
        [DisplayNameLocalized(31843)]
        public DateTime FinalDate { get { return _finalDate; } set { _finalDate = value; } }

        [BrowsableFlags(BrowsableFlagTypes.DefaultNotVisible)]
        [ColumnWidth(130)]
        [DisplayNameLocalized(31844)]
        public DateTime NextDate 
        { 
            get { return _nextDate; } 
            set 
            {
                _nextDate = value;

                // Only the first assignment that finds the original still at MinValue is recorded.
                // Setting D1 and then D2 leaves NextDateOriginal at D1 and NextDate at D2. If
                // MinValue itself is assigned first, capture stays armed for the next assignment.
                if (_nextDateOriginal == DateTime.MinValue)
                {
                    _nextDateOriginal = _nextDate;
                }
            } 
        }

        // Writable on its own. Resetting it to MinValue lets the next NextDate assignment capture
        // a new original. Setting a non-MinValue date before NextDate keeps NextDate's setter from
        // overwriting it.
        [Browsable(false)]
        public DateTime NextDateOriginal
        {
            get { return _nextDateOriginal; }
            set { _nextDateOriginal = value; }
        }

        [BrowsableFlags(BrowsableFlagTypes.IgnoreInList)]
        public CovenantAgreementPrices PriceType
        {
            get
            {
                return _priceType;
            }

            set
            {
                _priceType = value;
            }
        }

        [BrowsableFlags(BrowsableFlagTypes.IgnoreInList)]
        public bool WithTax { get { return _withTax; } set { _withTax = value; } }

        [BrowsableFlags(BrowsableFlagTypes.IgnoreInList)]
        public bool IgnoreCustomerDiscount { get { return _ignoreCustomerDiscount; } set { _ignoreCustomerDiscount = value; } }

        [BrowsableFlags(BrowsableFlagTypes.InLists | BrowsableFlagTypes.InQuicksearches | BrowsableFlagTypes.InReports)]
        [DisplayNameLocalized(38845)]
        public bool Inactive {
            get
            {
                return _inactive;
            }
            set
            {
                _inactive = value;
            }
        }

        [BrowsableFlags(BrowsableFlagTypes.InLists | BrowsableFlagTypes.InQuicksearches | BrowsableFlagTypes.InReports)]
        [DisplayNameLocalized(33977)]
        public string ExtraReference
        {
            get
            {
                return _extraReference;
            }
            set
            {
                _extraReference = value;
            }
        }
        
        [BrowsableFlags(BrowsableFlagTypes.InLists | BrowsableFlagTypes.InQuicksearches | BrowsableFlagTypes.InReports)]
        [DisplayNameLocalized(39354)]
        public string ExtraReference2
        {
            get
            {
                return _extraReference2;
            }
            set
            {
                _extraReference2 = value;
            }
        }
        
        [BrowsableFlags(BrowsableFlagTypes.IgnoreInList)]
        public bool IsGlobal
        {
            get
            {
                return _isGlobal;
            }

            set
            {
                _isGlobal = value;
            }
        }

        [BrowsableFlags(BrowsableFlagTypes.IgnoreInList)]
        public int Address
        {
            get       
            {
                return _address;
            }
            set
            {
                _address = value;
            }
        }

		[BrowsableFlags(BrowsableFlagTypes.IgnoreInList)]
        [Browsable(false)]
		public List<CovenantAgreementItem> ItemList
		{
			get
			{
				return _itemList;
			}
			set
			{
				_itemList = value;
			}
		}

		[BrowsableFlags(BrowsableFlagTypes.IgnoreInList)]
        public DateTime LastProcessDate
        {
            get
            {
                return _lastProcessDate;
            }

            set
            {
                _lastProcessDate = value;
            }
        }

        [BrowsableFlags(BrowsableFlagTypes.IgnoreInList)]
        [Browsable(false)]
        public ItemTransactionDocument Document { get; set; }

        [BrowsableFlags(BrowsableFlagTypes.InLists | BrowsableFlagTypes.InQuicksearches | BrowsableFlagTypes.InReports)]
        [ColumnWidth(200)]
        [DisplayNameLocalized(38417)]
        public bool IssueDirectDebit
        {
            get
            {
                return _issueDirectDebit;
            }

            set
            {
                _issueDirectDebit = value;
            }
        }

        [BrowsableFlags(BrowsableFlagTypes.IgnoreInList)]
        public string DebitDirectAccount
        {
            get
            {
                return _debitDirectAccount;
            }

            set
            {
                _debitDirectAccount = value;
            }
        }

        // Looked up in GlobalVars.GlobalDictionaryEntities on each read and excluded from JSON, so
        // it is never stored with the agreement. The null check keeps a null key from reaching
        // ContainsKey. A null or unknown key yields null, and renaming EntityKeyId changes the
        // result immediately.
        [BrowsableFlags(BrowsableFlagTypes.IgnoreInList)]
		[JsonIgnore]
		public Entity Entity
        {
            get
            {
                if (_entityKeyId != null && GlobalVars.GlobalDictionaryEntities.ContainsKey(_entityKeyId))
                {
                    return GlobalVars.GlobalDictionaryEntities[_entityKeyId];
                }

                return null;
            }
        }
        
        // Shallow copy: value fields and strings are duplicated, but ItemList, Document and any
        // reference fields of ExtendableObject are shared. Adding an item to the clone's list
        // therefore also adds it to the original's. NextDateOriginal is copied as is, so the
        // clone's NextDate setter will not recapture it unless it is MinValue.
        public CovenantsAgreement Clone()
        {
            return (CovenantsAgreement)this.MemberwiseClone();
        }
    }

	/// <summary>
	/// Carries a sales document manager, one agreement and creation, shipment, process and
	/// last-process dates as a single object. It only holds references and has no behavior of its
	/// own.
	/// </summary>
	public class DocumentGenerationSettings
	{
		public Business.SalesDocumentManager Manager { get; set; }
        public CovenantsAgreement Agreement { get; set; }

		public DateTime CreationDate { get; set; }
		public DateTime ShipmentDate { get; set; }
		public DateTime ProcessDate { get; set; }
		public DateTime LastProcessDate { get; set; }
	}
}
