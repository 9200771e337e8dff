/*
 * Holds one item's pending price change: five net and five retail price lines, each with its own
 * ignore flag, plus a new tax value, a date with a flag for applying the prices on it, a task
 * Guid, and document and detail ids. The display properties are derived from the stored fields on
 * each read rather than kept in fields. ItemDescriptionHolder and ItemAttributeCode both go
 * through HasAttributes, so an item without attributes shows only its key and an empty code.
 * DescriptionHolder looks the item's description up in the global item list by key.
 */
using System;
using System.ComponentModel;
using System.Linq;
using RalnoRa.Utils;

namespace RalnoRa.Entities
{
    public class ItemTempPrices
    {
        private string _itemKeyId;
        /// <summary>
        /// May stay null; every member that reads it checks for null first, either directly or
        /// through HasAttributes.
        /// </summary>
        private ItemDocAttributeInfo _attributeInfo;
        private decimal _netPrice1;
        private decimal _netPrice2;
        private decimal _netPrice3;
        private decimal _netPrice4;
        private decimal _netPrice5;
        private decimal _retailPrice1;
        private decimal _retailPrice2;
        private decimal _retailPrice3;
        private decimal _retailPrice4;
        private decimal _retailPrice5;
        private DateTime _applyPricesDate;
        private bool _applyOnDate;
        private Guid _appTaskGuid;
        private bool _ignorePrice1;
        private bool _ignorePrice2;
        private bool _ignorePrice3;
        private bool _ignorePrice4;
        private bool _ignorePrice5;
        private string _documentGuid;
        private string _detailGuid;
        private int _newTax;
        private string _descriptionHolder;
        
        public string ItemKeyId
        {
            get { return _itemKeyId; }
            set { _itemKeyId = value; }
        }

        [BrowsableFlags(Utils.BrowsableFlagTypes.InLists | Utils.BrowsableFlagTypes.InReports)]
        [DisplayNameLocalized(31311)]
        [ColumnWidth(150)]
        public string ItemDescriptionHolder
        {
            get
            {
                // With attributes, key "A100" and attribute text "Red" give "A100\nRed", a newline
                // and not a space; otherwise the result is the key alone, which is null if
                // ItemKeyId was never set.
                if (this.HasAttributes())
                    return ItemKeyId + "\n" + AttributesHolder;
                else
                    return ItemKeyId;
            }
        }

        [Browsable(false)]
        public string AttributesHolder
        {
            get
            {
                // Gives null rather than an empty string when no attribute info is set. An info
                // object whose list is empty still returns its ToString text here, even though
                // HasAttributes is false for it.
                if (this.AttributesInfo == null)
                    return null;
                return this.AttributesInfo.ToString();
            }
        }

        [Browsable(false)]
        public ItemDocAttributeInfo AttributesInfo
        {
            get { return _attributeInfo; }
            set { _attributeInfo = value; }
        }

        /// <summary>
        /// The three tests run in order and &amp;&amp; skips the later ones once one fails, so
        /// neither a null info nor a null list is dereferenced. Only a non-empty list counts as
        /// having attributes.
        /// </summary>
        public bool HasAttributes()
        {
            if (AttributesInfo != null && 
                AttributesInfo.Attributes != null && 
                AttributesInfo.Attributes.Count > 0)
            {
                return true;
            }

            return false;
        }

        public string ItemAttributeCode
        {
            get
            {
                // Without attributes the code is "" and not null, so callers can compare or
                // concatenate it directly.
                if (this.HasAttributes())
                {
                    // The key is built by ItemAttributeElement.GetKey from the whole attribute
                    // list, not from AttributesInfo.ToString, so it can differ from the text shown
                    // by AttributesHolder.
                    return ItemAttributeElement.GetKey(_attributeInfo.Attributes);
                }
                return "";
            }
        }

        /// <summary>
        /// All five net price properties share caption 31348, and all five retail price properties
        /// share caption 31342.
        /// </summary>
        [BrowsableFlags(Utils.BrowsableFlagTypes.InLists)]
        [AmountCellTemplate(true)]
        [DisplayNameLocalized(31348)]
        public decimal NetPrice1
        {
            get { return _netPrice1; }
            set { _netPrice1 = value; }
        }

        [BrowsableFlags(Utils.BrowsableFlagTypes.InLists)]
        [AmountCellTemplate(true)]
        [DisplayNameLocalized(31348)]
        public decimal NetPrice2
        {
            get { return _netPrice2; }
            set { _netPrice2 = value; }
        }

        [BrowsableFlags(Utils.BrowsableFlagTypes.InLists)]
        [AmountCellTemplate(true)]
        [DisplayNameLocalized(31348)]
        public decimal NetPrice3
        {
            get { return _netPrice3; }
            set { _netPrice3 = value; }
        }

        [BrowsableFlags(Utils.BrowsableFlagTypes.InLists)]
        [AmountCellTemplate(true)]
        [DisplayNameLocalized(31348)]
        public decimal NetPrice4
        {
            get { return _netPrice4; }
            set { _netPrice4 = value; }
        }

        [BrowsableFlags(Utils.BrowsableFlagTypes.InLists)]
        [AmountCellTemplate(true)]
        [DisplayNameLocalized(31348)]
        public decimal NetPrice5
        {
            get { return _netPrice5; }
            set { _netPrice5 = value; }
        }

        [BrowsableFlags(Utils.BrowsableFlagTypes.InLists)]
        [AmountCellTemplate(true)]
        [DisplayNameLocalized(31342)]
        public decimal RetailPrice1
        {
            get { return _retailPrice1; }
            set { _retailPrice1 = value; }
        }

        [BrowsableFlags(Utils.BrowsableFlagTypes.InLists)]
        [AmountCellTemplate(true)]
        [DisplayNameLocalized(31342)]
        public decimal RetailPrice2
        {
            get { return _retailPrice2; }
            set { _retailPrice2 = value; }
        }

        [BrowsableFlags(Utils.BrowsableFlagTypes.InLists)]
        [AmountCellTemplate(true)]
        [DisplayNameLocalized(31342)]
        public decimal RetailPrice3
        {
            get { return _retailPrice3; }
            set { _retailPrice3 = value; }
        }

        [BrowsableFlags(Utils.BrowsableFlagTypes.InLists)]
        [AmountCellTemplate(true)]
        [DisplayNameLocalized(31342)]
        public decimal RetailPrice4
        {
            get { return _retailPrice4; }
            set { _retailPrice4 = value; }
        }

        [BrowsableFlags(Utils.BrowsableFlagTypes.InLists)]
        [AmountCellTemplate(true)]
        [DisplayNameLocalized(31342)]
        public decimal RetailPrice5
        {
            get { return _retailPrice5; }
            set { _retailPrice5 = value; }
        }

        /// <summary>
        /// Defaults to DateTime.MinValue until set; ApplyOnDate is stored separately.
        /// </summary>
        [BrowsableFlags(Utils.BrowsableFlagTypes.InLists | Utils.BrowsableFlagTypes.InReports)]
        [DisplayNameLocalized(32820)]
        [ColumnWidth(150)]
        public DateTime ApplyPricesDate
        {
            get { return _applyPricesDate; }
            set { _applyPricesDate = value; }
        }

        [BrowsableFlags(Utils.BrowsableFlagTypes.IgnoreInList)]
        public bool ApplyOnDate
        {
            get { return _applyOnDate; }
            set { _applyOnDate = value; }
        }

        /// <summary>
        /// Guid.Empty until assigned.
        /// </summary>
        [BrowsableFlags(Utils.BrowsableFlagTypes.IgnoreInList)]
        public Guid AppTaskGuid
        {
            get { return _appTaskGuid; }
            set { _appTaskGuid = value; }
        }

        [BrowsableFlags(Utils.BrowsableFlagTypes.IgnoreInList)]
        public bool IgnorePrice1
        {
            get { return _ignorePrice1; }
            set { _ignorePrice1 = value; }
        }

        [BrowsableFlags(Utils.BrowsableFlagTypes.IgnoreInList)]
        public bool IgnorePrice2
        {
            get { return _ignorePrice2; }
            set { _ignorePrice2 = value; }
        }

        [BrowsableFlags(Utils.BrowsableFlagTypes.IgnoreInList)]
        public bool IgnorePrice3
        {
            get { return _ignorePrice3; }
            set { _ignorePrice3 = value; }
        }

        [BrowsableFlags(Utils.BrowsableFlagTypes.IgnoreInList)]
        public bool IgnorePrice4
        {
            get { return _ignorePrice4; }
            set { _ignorePrice4 = value; }
        }

        [BrowsableFlags(Utils.BrowsableFlagTypes.IgnoreInList)]
        public bool IgnorePrice5
        {
            get { return _ignorePrice5; }
            set { _ignorePrice5 = value; }
        }

        /// <summary>
        /// DocumentGuid and DetailGuid are kept as strings, unlike AppTaskGuid, and stay null until
        /// set.
        /// </summary>
        [BrowsableFlags(Utils.BrowsableFlagTypes.IgnoreInList)]
        public string DocumentGuid
        {
            get { return _documentGuid; }
            set { _documentGuid = value; }
        }

        [BrowsableFlags(Utils.BrowsableFlagTypes.IgnoreInList)]
        public string DetailGuid
        {
            get { return _detailGuid; }
            set { _detailGuid = value; }
        }

        /// <summary>
        /// Holds a plain int, 0 unless set.
        /// </summary>
        [BrowsableFlags(Utils.BrowsableFlagTypes.InLists | Utils.BrowsableFlagTypes.InReports)]
        [TaxCellTemplate]
        public int NewTax
        {
            get { return _newTax; }
            set { _newTax = value; }
        }

        /// <summary>
        /// Each read scans GlobalVars.GlobalListItemBE in order and takes the first exact,
        /// case-sensitive KeyId match. The ?. gives null when no item matches, where
        /// ItemTempTaxCode.DescriptionHolder gives "". FirstOrDefault throws ArgumentNullException
        /// if the global list itself is null.
        /// </summary>
        public string DescriptionHolder { get { return Utils.GlobalVars.GlobalListItemBE.FirstOrDefault(o => o.KeyId == _itemKeyId)?.Description; } }

    }
}
