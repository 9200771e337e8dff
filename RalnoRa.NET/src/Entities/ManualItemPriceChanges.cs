/*
 * Records one manual price change for an item and attribute code: the net price and price before
 * and after, the price line, the user and terminal, and when the change happened. The object is
 * built either by the full constructor or by setting properties after the empty one; nothing is
 * derived or checked.
 */
using System;

namespace RalnoRa.Entities
{
    public class ManualItemPriceChanges 
    {
        private string _itemKeyId;
        private string _attributeCode;
        private decimal _previousNetPrice;
        private decimal _previousPrice;
        private decimal _netPrice;
        private decimal _price;
        /// <summary>
        /// A plain number; no range is enforced here.
        /// </summary>
        private int _priceLine;
        private int _userId;
        private int _terminalId;
        private DateTime _changeDate;

        public ManualItemPriceChanges()
        {
        }

        /// <summary>
        /// The parameter order is previous net, previous price, net, price, which differs from the
        /// property order, where Price is declared before NetPrice. Callers passing values by
        /// position must follow this parameter list.
        /// </summary>
        public ManualItemPriceChanges(string itemKeyId, string attributeCode, decimal previousNetPrice, decimal previousPrice, decimal netPrice, decimal price, int priceLine, int userId, int terminalId, DateTime changeDate)
        {
            this._itemKeyId = itemKeyId;
            this._attributeCode = attributeCode;
            this._previousNetPrice = previousNetPrice;
            this._previousPrice = previousPrice;
            this._netPrice = netPrice;
            this._price = price;
            this._priceLine = priceLine;
            this._userId = userId;
            this._terminalId = terminalId;
            this._changeDate = changeDate;
        }

        public string ItemKeyId
        {
            get { return _itemKeyId; }
            set { _itemKeyId = value; }
        }

        public string AttributeCode
        {
            get { return _attributeCode; }
            set { _attributeCode = value; }
        }

        public decimal PreviousNetPrice
        {
            get { return _previousNetPrice; }
            set { _previousNetPrice = value; }
        }
        public decimal PreviousPrice
        {
            get { return _previousPrice; }
            set { _previousPrice = value; }
        }

        public decimal Price
        {
            get { return _price; }
            set { _price = value; }
        }

        public decimal NetPrice
        {
            get { return _netPrice; }
            set { _netPrice = value; }
        }

        public int PriceLine
        {
            get { return _priceLine; }
            set { _priceLine = value; }
        }

        public int UserId
        {
            get { return _userId; }
            set { _userId = value; }
        }

        public int TerminalId
        {
            get { return _terminalId; }
            set { _terminalId = value; }
        }

        public DateTime ChangeDate
        {
            get { return _changeDate; }
            set { _changeDate = value; }
        }
    }
}
