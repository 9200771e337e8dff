/*
 * Holds the settings of a configurable pizza item (counts, prices, free items and ingredients,
 * tablet terminals, observation group and description change) and its list of configurable items,
 * with change tracking by hash. The constructor hashes all fields while they still hold defaults.
 * HasChanges compares a fresh hash against that baseline, so values set afterwards that differ
 * from the defaults, including values loaded into a new object, normally show as changes. Clone
 * copies the fields shallowly, including the stored baseline.
 */
using System.Collections.Generic;
using RalnoRa.Utils;

namespace RalnoRa.Entities
{
    public class PizzaConfigBE
    {
        /// <summary>
        /// Set only in the constructor; no member here resets it, so the baseline can't be moved
        /// after the object is filled.
        /// </summary>
        private int _initialHashCode;
        private int _id;
        private string _itemKeyId;
        private int _numberItems;
        private decimal _minimumPrice;
        private int _maximumItems;
        private int _sellingRules;
        private bool _payBorder;
        private int _numberFreeItems;
        private bool _free;
        private bool _isTablet;
        private string _tabletTerminals;
        private bool _closeAfterFlavor;
        private int _numberFreeIngredients;
        private int _groupIdForObservations;
        private int _pvpForObservations;
        private bool _changeDescription;

        /// <summary>
        /// Null until set; it is part of the hashed state.
        /// </summary>
        private List<PizzaConfigItemBE> _listConfigItems;

        public PizzaConfigBE()
        {
            // At this point every field is 0, null or false, so the baseline is the hash of an
            // empty configuration.
            _initialHashCode = ComputeStateHash();
        }

       
        public int Id
        {
            get { return _id; }
            set { _id = value; }
        }

        public string ItemKeyId
        {
            get { return _itemKeyId; }
            set { _itemKeyId = value; }
        }

        public int NumberItems
        {
            get { return _numberItems; }
            set { _numberItems = value; }
        }

        public decimal MinimumPrice
        {
            get { return _minimumPrice; }
            set { _minimumPrice = value; }
        }

        public int MaximumItems
        {
            get { return _maximumItems; }
            set { _maximumItems = value; }
        }

        public int SellingRules
        {
            get { return _sellingRules; }
            set { _sellingRules = value; }
        }

        public bool PayBorder
        {
            get { return _payBorder; }
            set { _payBorder = value; }
        }

        public int NumberFreeItems
        {
            get { return _numberFreeItems; }
            set { _numberFreeItems = value; }
        }

        public bool Free
        {
            get { return _free; }
            set { _free = value; }
        }

        public bool IsTablet
        {
            get { return _isTablet; }
            set { _isTablet = value; }
        }

        public string TabletTerminals
        {
            get { return _tabletTerminals; }
            set { _tabletTerminals = value; }
        }

        public bool CloseAfterFlavor
        {
            get { return _closeAfterFlavor; }
            set { _closeAfterFlavor = value; }
        }

        public int NumberFreeIngredients
        {
            get { return _numberFreeIngredients; }
            set { _numberFreeIngredients = value; }
        }

        public int GroupIdForObservations
        {
            get { return _groupIdForObservations; }
            set { _groupIdForObservations = value; }
        }

        public int PvpForObservations
        {
            get { return _pvpForObservations; }
            set { _pvpForObservations = value; }
        }

        public bool ChangeDescription
        {
            get { return _changeDescription; }
            set { _changeDescription = value; }
        }

        public List<PizzaConfigItemBE> ListConfigItems
        {
            get { return _listConfigItems; }
            set { _listConfigItems = value; }
        }
        
        /// <summary>
        /// Shallow copy; the list of configurable items is shared with the original.
        /// </summary>
        public PizzaConfigBE Clone()
        {
            // The copy keeps the original's _initialHashCode, so its HasChanges measures against
            // the original's construction baseline, not against the state at cloning time.
            return (PizzaConfigBE)MemberwiseClone();
        }

        /// <summary>
        /// The hash of the field values is taken in the constructor.
        /// </summary>
        public bool HasChanges()
        {
            // Equal hashes are read as "no change".
            if (_initialHashCode != ComputeStateHash())
                return true;

            return false;
        }

        private int ComputeStateHash()
        {
            // Every field except _initialHashCode goes into this hash; a field added to the class
            // must be added here too, or HasChanges will not notice changes to it.
            return Hash.OfValues(_id, _itemKeyId, _numberItems, _minimumPrice, _maximumItems, _sellingRules, _payBorder,
                _numberFreeItems, _free, _isTablet, _tabletTerminals, _closeAfterFlavor,
                _numberFreeIngredients, _groupIdForObservations, _pvpForObservations, _changeDescription,
                _listConfigItems);
        }

    }
}
