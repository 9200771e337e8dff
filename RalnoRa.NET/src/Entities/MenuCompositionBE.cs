/*
 * Describes one line of a menu composition: the menu it belongs to, its header text, level and
 * position, and the item placed there with its prices, order and complements. The parameterless
 * constructor records a hash of every field value as a baseline. HasChanges recomputes that hash
 * and compares it with the baseline to tell whether the state differs from construction time.
 * Properties are plain field accessors with no checks, so any write shows up only through that
 * comparison.
 */
using System.Collections.Generic;
using RalnoRa.Framework;
using RalnoRa.Utils;

namespace RalnoRa.Entities
{
    public class MenuCompositionBE
    {
        /// <summary>
        /// Baseline for HasChanges. It stays 0 when either parameterized constructor is used, since
        /// only the parameterless one calls ComputeStateHash.
        /// </summary>
        private int _initialHashCode = 0;

        #region Atributos

        // Menu
        private string _menuId;
        private string _menuImage;
        private int _menuQuantity;

        // Header Menu
        private string _lineHeader;

        // Linha do item
        private int _lineLevel;
        private int _linePosition;
        private int _lineItems;

        // Item
        private string _itemId;
        private string _itemDescription;
        private decimal _itemPrice;
        private bool _itemRequired;
        private string _itemImage;
        private int _itemOrder;
        private bool _isFamiN;
        private bool _isFamiNZeroPrice;
        private decimal _realItemPrice;
        private List<ItemBE> _complementsList;

        #endregion

        #region Methods

        /// <summary>
        /// Snapshots the state while every field is still at its default, so later property writes
        /// register in HasChanges.
        /// </summary>
        public MenuCompositionBE() {
            _initialHashCode = ComputeStateHash();
        }

        /// <summary>
        /// Fields not passed here keep their defaults, such as a zero price and a null complements
        /// list.
        /// </summary>
        public MenuCompositionBE(string menuId, string itemId, int lineLevel, int linePosition, bool isFamiNZeroPrice)
        {
            _menuId = menuId;
            _itemId = itemId;
            _lineLevel = lineLevel;
            _linePosition = linePosition;
            _isFamiNZeroPrice = isFamiNZeroPrice;
        }

        public MenuCompositionBE(string menuId, string itemId, int lineLevel, int linePosition)
        {
            _menuId = menuId;
            _itemId = itemId;
            _lineLevel = lineLevel;
            _linePosition = linePosition;
        }
        #endregion

        #region Properties

        public string MenuId
        {
            get { return _menuId; }
            set { _menuId = value; }
        }

        public string MenuImage
        {
            get { return _menuImage; }
            set { _menuImage = value; }
        }

        public int MenuQuantity
        {
            get { return _menuQuantity; }
            set { _menuQuantity = value; }
        }

        public string LineHeader {
            get { return _lineHeader; }
            set { _lineHeader = value; }
        }

        public int LineLevel
        {
            get { return _lineLevel; }
            set { _lineLevel = value; }
        }

        public int LinePosition
        {
            get { return _linePosition; }
            set { _linePosition = value; }
        }

        public string ItemId
        {
            get { return _itemId; }
            set { _itemId = value; }
        }

        public string ItemDescription
        {
            get { return _itemDescription; }
            set { _itemDescription = value; }
        }

        public decimal ItemPrice
        {
            get { return _itemPrice; }
            set { _itemPrice = value; }
        }

        public bool ItemRequired
        {
            get { return _itemRequired; }
            set { _itemRequired = value; }
        }

        public string ItemImage
        {
            get { return _itemImage; }
            set { _itemImage = value; }
        }

        public int ItemOrder
        {
            get { return _itemOrder; }
            set { _itemOrder = value; }
        }

        public int LineItems
        {
            get { return _lineItems; }
            set { _lineItems = value; }
        }

        public bool IsFamiN
        {
            get { return _isFamiN; }
            set { _isFamiN = value; }
        }

        public bool IsFamiNZeroPrice
        {
            get { return _isFamiNZeroPrice; }
            set { _isFamiNZeroPrice = value; }
        }

        public decimal RealItemPrice
        {
            get { return _realItemPrice; }
            set { _realItemPrice = value; }
        }

        public decimal OriginalRetailPrice { get; set; }

        /// <summary>
        /// Se a linha será cabeçalho do menu.
        /// </summary>
        public bool IsMenuHeader
        {
            get
            {
                // Uses ordinal string comparison; a null or empty MenuId never makes the line a
                // header, even if ItemId is also empty.
                if (!string.IsNullOrEmpty(MenuId) && MenuId.Equals(ItemId))
                    return true;
                else
                    return false;
            }
        }

        public List<ItemBE> ComplementsList
        {
            get
            {
                return _complementsList;
            }
            set
            {
                _complementsList = value;
            }
        }

        #endregion

        /// <summary>
        /// Shallow copy: the clone shares the same ComplementsList instance and keeps the source's
        /// baseline hash.
        /// </summary>
        public MenuCompositionBE Clone() {
            return (MenuCompositionBE)this.MemberwiseClone();
        }

        /// <summary>
        /// Compares hashes rather than field values, so setting a field back to its earlier value
        /// makes this false again.
        /// </summary>
        public bool HasChanges()
        {
            if (_initialHashCode != ComputeStateHash())
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Hashes every field except the baseline itself, plus OriginalRetailPrice, eighteen values
        /// in a fixed order. A new field must be added here to count toward HasChanges.
        /// </summary>
        private int ComputeStateHash()
        {
            object[] values = { _menuId, _menuImage, _menuQuantity, _lineHeader, _lineLevel, _linePosition,
                _lineItems, _itemId, _itemDescription, _itemPrice, _itemRequired, _itemImage, _itemOrder,
                _isFamiN, _isFamiNZeroPrice, _realItemPrice, _complementsList, OriginalRetailPrice };
            return Hash.OfValues(values);
        }
    }
}
